// Stand-in for the AnyThink ad SDK's rewarded video (AnyThinkAds.Api.ATRewardedVideo and its listener):
// fills one frame after a load, plays start, end, reward and close over the frames after a show
// (plain replacement for the SDK, not its code).
using System.Collections.Generic;

namespace AnyThinkAds.Api
{
    public interface ATRewardedVideoListener
    {
        void onRewardedVideoAdLoaded(string placementId);
        void onRewardedVideoAdLoadFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayStart(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayEnd(string placementId, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayFail(string placementId, string code, string message);
        void onRewardedVideoAdPlayClosed(string placementId, bool isReward, ATCallbackInfo callbackInfo);
        void onRewardedVideoAdPlayClicked(string placementId, ATCallbackInfo callbackInfo);
        void onReward(string placementId, ATCallbackInfo callbackInfo);
    }

    public class ATRewardedVideo
    {
        public static ATRewardedVideo Instance { get; } = new ATRewardedVideo();

        private readonly AdSlots slots = new AdSlots("rewarded");
        private ATRewardedVideoListener listener;

        public void setListener(ATRewardedVideoListener listener)
        {
            this.listener = listener;
        }

        public void loadVideoAd(string placementId, Dictionary<string, string> pairs)
        {
            string extra = null;
            pairs?.TryGetValue("UserExtraData", out extra);
            slots.Load(placementId, extra,
                () => listener?.onRewardedVideoAdLoaded(placementId),
                (code, message) => listener?.onRewardedVideoAdLoadFail(placementId, code, message));
        }

        public bool hasAdReady(string placementId)
        {
            return slots.IsReady(placementId);
        }

        public void showAd(string placementId)
        {
            // Every show here plays onReward and passes isReward as true to the close callback. In
            // the AnyThink SDK, isReward tells whether the user earned the reward, so it can be
            // false there.
            slots.Show(placementId, "",
                info => listener?.onRewardedVideoAdPlayClicked(placementId, info),
                info => listener?.onRewardedVideoAdPlayStart(placementId, info),
                info => listener?.onRewardedVideoAdPlayEnd(placementId, info),
                info => listener?.onReward(placementId, info),
                info => listener?.onRewardedVideoAdPlayClosed(placementId, true, info));
        }

        // {"isLoading":…,"isReady":…,"adInfo":{…}} for the placement.
        public string checkAdStatus(string placementId)
        {
            return slots.StatusJson(placementId);
        }
    }
}
