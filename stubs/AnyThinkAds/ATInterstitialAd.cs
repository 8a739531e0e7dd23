// Stand-in for the AnyThink ad SDK's interstitial and full-screen video (AnyThinkAds.Api.ATInterstitialAd,
// ATFullVideoAd and their shared listener): fills one frame after a load, Show then Close over the frames
// after a show (plain replacement for the SDK, not its code).
using System.Collections.Generic;

namespace AnyThinkAds.Api
{
    public interface ATInterstitialAdListener
    {
        void onInterstitialAdLoad(string placementId);
        void onInterstitialAdLoadFail(string placementId, string code, string message);
        void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo);
        void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message);
        void onInterstitialAdFailedToShow(string placementId);
    }

    // The common part of the two full-screen kinds.
    public abstract class ATFullScreenAdBase
    {
        private readonly AdSlots slots;
        private ATInterstitialAdListener listener;

        protected ATFullScreenAdBase(string kind)
        {
            slots = new AdSlots(kind);
        }

        public void setListener(ATInterstitialAdListener listener)
        {
            this.listener = listener;
        }

        public bool hasInterstitialAdReady(string placementId)
        {
            return slots.IsReady(placementId);
        }

        protected void Load(string placementId, Dictionary<string, object> extra)
        {
            object userExtra = null;
            extra?.TryGetValue("UserExtraData", out userExtra);
            slots.Load(placementId, userExtra,
                () => listener?.onInterstitialAdLoad(placementId),
                (code, message) => listener?.onInterstitialAdLoadFail(placementId, code, message));
        }

        /// <summary>
        /// With no ad ready this only logs. onInterstitialAdFailedToShow is never called here,
        /// while the SDK reports a failed show through it.
        /// </summary>
        protected void Show(string placementId)
        {
            slots.Show(placementId, "",
                info => listener?.onInterstitialAdClick(placementId, info),
                info => listener?.onInterstitialAdShow(placementId, info),
                info => listener?.onInterstitialAdClose(placementId, info));
        }
    }

    public class ATInterstitialAd : ATFullScreenAdBase
    {
        public static ATInterstitialAd Instance { get; } = new ATInterstitialAd();

        private ATInterstitialAd() : base("interstitial")
        {
        }

        public void loadInterstitialAd(string placementId, Dictionary<string, object> extra)
        {
            Load(placementId, extra);
        }

        public void showInterstitialAd(string placementId)
        {
            Show(placementId);
        }
    }

    public class ATFullVideoAd : ATFullScreenAdBase
    {
        public static ATFullVideoAd Instance { get; } = new ATFullVideoAd();

        private ATFullVideoAd() : base("fullvideo")
        {
        }

        public void loadFullVideoAd(string placementId, Dictionary<string, object> extra)
        {
            Load(placementId, extra);
        }

        public void showFullVideoAd(string placementId)
        {
            Show(placementId);
        }
    }
}
