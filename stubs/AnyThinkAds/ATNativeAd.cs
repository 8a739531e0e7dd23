// Stand-in for the AnyThink ad SDK's native (feed) ad: AnyThinkAds.Api.ATNativeAd, its listener, view,
// layout config and load extras. Fills one frame after a load; rendering a ready ad prints where it sits
// and reports the impression at the next frame (plain replacement for the SDK, not its code).
using System.Collections.Generic;

namespace AnyThinkAds.Api
{
    public interface ATNativeAdListener
    {
        void onAdLoaded(string placementId);
        void onAdLoadFail(string placementId, string code, string message);
        void onAdImpressed(string placementId, ATCallbackInfo callbackInfo);
        void onAdClicked(string placementId, ATCallbackInfo callbackInfo);
        void onAdVideoStart(string placementId);
        void onAdVideoEnd(string placementId);
        void onAdVideoProgress(string placementId, int progress);
        void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo);
    }

    public static class ATNativeAdLoadingExtra
    {
        public const string kATNativeAdLoadingExtraNativeAdSizeStruct = "native_ad_size";
    }

    public class ATSize
    {
        public int width;
        public int height;

        public ATSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // One element's box in screen pixels (x, y from the top left) and its colours.
    public class ATNativeItemProperty
    {
        public int x;
        public int y;
        public int width;
        public int height;
        public string backgroundColor;
        public string textColor;
        public int textSize;
        public bool usesCustomClick;

        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize)
            : this(x, y, width, height, backgroundColor, textColor, textSize, false)
        {
        }

        public ATNativeItemProperty(int x, int y, int width, int height, string backgroundColor, string textColor, int textSize, bool usesCustomClick)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.backgroundColor = backgroundColor;
            this.textColor = textColor;
            this.textSize = textSize;
            this.usesCustomClick = usesCustomClick;
        }
    }

    public class ATNativeConfig
    {
        public ATNativeItemProperty parentProperty;
        public ATNativeItemProperty adLogoProperty;
        public ATNativeItemProperty ctaButtonProperty;
        public ATNativeItemProperty descProperty;
        public ATNativeItemProperty mainImageProperty;
        public ATNativeItemProperty appIconProperty;
        public ATNativeItemProperty titleProperty;
        public ATNativeItemProperty dislikeButtonProperty;
    }

    public class ATNativeAdView
    {
        public readonly ATNativeConfig config;

        public ATNativeAdView(ATNativeConfig config)
        {
            this.config = config;
        }
    }

    public class ATNativeAd
    {
        public static ATNativeAd Instance { get; } = new ATNativeAd();

        private readonly AdSlots slots = new AdSlots("native");
        private readonly Dictionary<string, ATNativeAdView> rendered = new Dictionary<string, ATNativeAdView>();
        private ATNativeAdListener listener;

        public void setListener(ATNativeAdListener listener)
        {
            this.listener = listener;
        }

        public void loadNativeAd(string placementId, Dictionary<string, object> extra)
        {
            object userExtra = null;
            extra?.TryGetValue("UserExtraData", out userExtra);
            slots.Load(placementId, userExtra,
                () => listener?.onAdLoaded(placementId),
                (code, message) => listener?.onAdLoadFail(placementId, code, message));
        }

        public bool hasAdReady(string placementId)
        {
            return slots.IsReady(placementId);
        }

        public void renderAdToScene(string placementId, ATNativeAdView view)
        {
            ATNativeItemProperty box = view?.config?.parentProperty;
            string where = box == null ? "" : " rect=" + box.x + "," + box.y + "," + box.width + "x" + box.height;
            // This only prints and records the view, while the SDK's renderAdToScene puts the ad's
            // views on screen.
            if (slots.Show(placementId, where, info => listener?.onAdClicked(placementId, info), info => listener?.onAdImpressed(placementId, info)))
            {
                rendered[placementId ?? ""] = view;
            }
        }

        public void cleanAdView(string placementId, ATNativeAdView view)
        {
            if (view != null && rendered.TryGetValue(placementId ?? "", out ATNativeAdView shown) && shown == view)
            {
                rendered.Remove(placementId ?? "");
            }
        }

        internal void ClearRendered()
        {
            rendered.Clear();
        }

        // For tests: the view rendered for the placement and not cleaned yet, or null.
        public ATNativeAdView RenderedView(string placementId)
        {
            return rendered.TryGetValue(placementId ?? "", out ATNativeAdView view) ? view : null;
        }
    }
}
