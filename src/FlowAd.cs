/*
 * Loads and shows a native flow ad through the AnyThink SDK, for the slot that AdUtils maps to
 * AdType.flow. LoadFlowAd registers one shared callback listener, stores a fresh trace id in
 * ADManager, requests an ad and logs the request. When an ad is ready, ShowFlowAd lays out a strip
 * across the lower part of the screen, renders it and then asks for the next ad; otherwise it only
 * starts a load. The view built by ShowFlowAd is kept so DestroyFlowAd can clean it up later.
 * ATNativeCallbackListener turns SDK events into log reports, an event bus message and server ad
 * events.
 */
using System.Collections.Generic;
using UnityEngine;

using AnyThinkAds.Api;

public class FlowAd : IPlatfromFeed
{
    /// <summary>
    /// Created by the first LoadFlowAd and registered with the SDK once, so later loads reuse it
    /// instead of registering again.
    /// </summary>
    private ATNativeCallbackListener callbackListener;

    /// <summary>
    /// Assigned by each ShowFlowAd that renders. It is null until the first render and is
    /// overwritten by every later one.
    /// </summary>
    private ATNativeAdView anyThinkNativeAdView;
    /// <summary>
    /// Asks the SDK whether an ad is cached for the flow slot. LoadFlowAd and ShowFlowAd both
    /// branch on this answer.
    /// </summary>
    public bool AdvPlaIsRead()
    {
        return ATNativeAd.Instance.hasAdReady(AdUtils.GetAdSlotId(EnumClass.AdType.flow));

    }

    public void DestroyFlowAd()
    {
        Debug.Log("Developer cleanView native....");
        // Passes the view from the most recent render, which is still null if ShowFlowAd has never
        // rendered.
        ATNativeAd.Instance.cleanAdView(AdUtils.GetAdSlotId(EnumClass.AdType.flow), anyThinkNativeAdView);
    }

    public EnumClass.AdvPlatfrom GetAdvPlatfrom()
    {
        return  EnumClass.AdvPlatfrom.Topon;
    }

    public void LoadFlowAd()
    {
        // When an ad is already cached, the method returns at once, so repeated calls do not stack
        // requests.
        if (AdvPlaIsRead())
        {
            return;
        }

        if(callbackListener == null){
                //add a NativeAdCallback listener
                callbackListener= new  ATNativeCallbackListener();
                ATNativeAd.Instance.setListener(callbackListener);
            }
        
            Dictionary<string,object>  parmas = new Dictionary<string, object> ();
        
            //The width and height in px; if adaptiveHeight == 1, you only need to pass the width and the height will auto adapt;
            ATSize size = new ATSize(Screen.width, 140);
            // The value is the string "1", not a number. The size that follows uses the full
            // screen width.
            parmas.Add("AdaptiveHeight","1");
            parmas.Add(ATNativeAdLoadingExtra.kATNativeAdLoadingExtraNativeAdSizeStruct, size);

            //细分广告自定义ID，可以在游戏内转化比例页看到
        string userId = GameManager.GetInstance().GetGameData().token;
        parmas.Add("UserId", userId);
        //广告追踪uuid
        ADManager.GetInstance().SetFlowTraceUUID(Constant.GetTransId());
        // Read back from ADManager right after SetFlowTraceUUID, so the request carries the same
        // id that ADManager now holds.
        string userExtraData = ADManager.GetInstance().flow_trace_uuid;
        parmas.Add("UserExtraData",userExtraData);
            //load
            ATNativeAd.Instance.loadNativeAd(AdUtils.GetAdSlotId(EnumClass.AdType.flow), parmas);
        // This is logged as soon as the request is issued, not when it succeeds; success is
        // reported separately by onAdLoaded.
        MySentManager.GetInstance().reportAppLog("report_flowad_request", "topon", "flow", ADManager.GetInstance().adSlot.flow_slot_id, "FlowAd");
    }
	/// <summary>
	/// 传过来是长度
	/// </summary>
	/// <param name="posVirtical"></param>
    public void ShowFlowAd(int posVirtical =0)
    {
        if (AdvPlaIsRead())
        {
            Debug.Log("信息流的 位置  是  :"+posVirtical);
            Debug.Log("Developer show native....");
            ATNativeConfig config = new ATNativeConfig();

            string mainColor = "#ffffff";
            string textColor = "#000000";

            int screenWidh = Screen.width;
            int screenHeight = Screen.height;
            // parentProperty: includes x、y、width、height、bgColor(#ffffff)
            int width = Screen.width;
            int pHheight = 0;
            int pYheight = 0;
            // The strip is always 38% of the screen height. A non-zero posVirtical raises it by
            // that amount and then lowers it by 20. Example with a screen height of 2000: pHheight
            // is 760, posVirtical 0 gives y 1240, and posVirtical 300 gives 2000-760-300+20 = 960.
            if (posVirtical != 0)
            {
                pHheight = (int)(Screen.height *0.38f);
                pYheight = screenHeight- pHheight -posVirtical + 20;
            }
            else
            {
                pHheight = (int)(Screen.height *0.38f);
                pYheight = screenHeight- pHheight;
            }

            // x is screenWidh minus width, and both are Screen.width, so x is 0 and the parent
            // spans the whole screen width.
            config.parentProperty = new ATNativeItemProperty(screenWidh - width, pYheight, width, pHheight, mainColor, textColor, 20);

            // adLogoProperty: includes x、y、width、height、bgColor(#ffffff)
            config.adLogoProperty = new ATNativeItemProperty(0, 0, Screen.width / 10, pHheight / 10, mainColor, textColor, 20);
         
            // ctaButtonProperty: includes x、y、width、height、bgColor(#7590E6)
            int cXWidth = 0;
            // The call-to-action band starts about three quarters of the way down the strip and is
            // a quarter of its height tall, so it fills roughly the bottom quarter.
            int cYheight = (int)(pHheight/1.3333334f);
            int cWwidth = width;
            int cHheight = (int)(pHheight/4f);
            config.ctaButtonProperty = new ATNativeItemProperty(cXWidth, cYheight, cWwidth, cHheight, "#ff21bcab", "#ffffff", 20);
            

            // descProperty: includes x、y、width、height、bgColor(#ffffff)  topText
            int tXWidth = (int)(width/5f);
            int tYheight = (int)(pHheight/2f);
            // The description and the main image share one column. It starts at width/5 and is
            // about 7/9 of the width wide; for a width of 1080 that is x 216 and a width of about
            // 840.
            int tWwidth = (int)(width/1.2857143f);
            int tHheight = (int)(pHheight/4.285714f);
            config.descProperty = new ATNativeItemProperty(tXWidth, tYheight, tWwidth, tHheight, mainColor, "#777777", 15);
            
            // mainImageProperty: includes x、y、width、height、bgColor(#ffffff)  背景图片
            int bXWidth = (int)(width/5f);
            int bYheight = 0;
            int bWwidth = (int)(width/1.2857143f);
            // The main image starts at the top of the column and takes a little under half of the
            // strip height, leaving the description to start at the halfway mark.
            int bHheight = (int)(pHheight/2.0689654f);
            config.mainImageProperty = new ATNativeItemProperty(bXWidth, bYheight, bWwidth, bHheight, mainColor, textColor, 20);   
            
            // appIconProperty: includes x、y、width、height、bgColor(#ffffff)  游戏封面
            int fXWidth = 0;
            // The icon and title share the left column, width/5 wide. The icon starts at one sixth
            // of the height and the title at one third, and each is a quarter of the height tall.
            int fYheight = (int)(pHheight/6f);
            int fWwidth = (int)(width/5f);
            int fHheight = (int)(pHheight/4f);
            config.appIconProperty = new ATNativeItemProperty(fXWidth, fYheight, fWwidth, fHheight, mainColor, textColor, 20);
            
            // titleProperty: includes x、y、width、height、bgColor(#ffffff)  描述
            int title_XWidth = 0;
            int title_YHeight = (int)(pHheight/3f);
            int title_WWidth = (int)(width/5f);
            int title_HHeight = (int)(pHheight/4f);
            config.titleProperty = new ATNativeItemProperty(title_XWidth, title_YHeight, title_WWidth, title_HHeight, mainColor, textColor, 17);
            
            // 广告角标
            int diJ_XWidth = Screen.width -  75;
            int diJ_YHeight = 0;
            int diJ_WWidth = 75;
            int diJ_HHeight = 75;
            config.dislikeButtonProperty = new ATNativeItemProperty(diJ_XWidth, diJ_YHeight, diJ_WWidth, diJ_HHeight, "#00000000", textColor, 17, true);
            
            // A new view is built from this config on every show.
            anyThinkNativeAdView = new ATNativeAdView(config);
            
            Dictionary<string,string> info = new Dictionary<string, string> ();
        
            info.Add("AdaptiveHeight","1");    
    
            info.Add("Position","Bottom");                   

            Debug.Log("Developer renderAdToScene--->");

            // Right after rendering, LoadFlowAd is called to fetch the next ad. It returns at once
            // if the SDK still reports an ad ready.
            ATNativeAd.Instance.renderAdToScene(AdUtils.GetAdSlotId(EnumClass.AdType.flow), anyThinkNativeAdView);     
             LoadFlowAd();                   
        }
        else
        {
            // When no ad is ready, this call shows nothing and only starts a load, so ShowFlowAd
            // has to be called again later.
            LoadFlowAd();
        }

    }

    

    
}

/// <summary>
/// SDK listener for the flow slot. Loads, impressions and clicks are reported to MySentManager, and
/// impressions and clicks are also posted to "ad/adevent" with SlotType.flow. Load failures, video
/// events and the close button are only logged.
/// </summary>
internal class ATNativeCallbackListener : ATNativeAdListener {
	/// <summary>
	/// 信息流 素材 加载完成 素材缓存成功 回调。			
	/// </summary>
	/// <param name="placementId">placement ID</param>
    public void onAdLoaded(string placementId) {
    			Debug.Log("Topon--------信息流加载成功------:" + placementId);
        MySentManager.GetInstance().reportAppLog("report_flowad_load", "topon", "flow", ADManager.GetInstance().adSlot.flow_slot_id, "FlowAd");
    }

    /// <summary>
    /// 信息流 素材 加载失败 回调
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    /// <param name="code">失败错误码.</param>
    /// <param name="message">失败描述.</param>
    public void onAdLoadFail(string placementId, string code, string message) {
    			Debug.Log("Topon--------信息流加载失败------:" + placementId+"--code:"+code+"--msg:"+message);
    }

    /// <summary>
    /// 信息流广告展示，广告渲染完成 成功回调。
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    /// <param name="callbackInfo">PlaccementId 以及adsource 相关信息.</param>
    public void onAdImpressed(string placementId, ATCallbackInfo callbackInfo) {
    			Debug.Log("Topon--------信息流展示成功------:" + placementId);
        MySentManager.GetInstance().reportAppLog("report_flowad_show", "topon", "flow", ADManager.GetInstance().adSlot.flow_slot_id, "FlowAd");
    			JSONObject data = new JSONObject();
    			data.AddField("adType", EnumClass.AdType.flow.ToString());
    			// On impression, "--ad-close--" is emitted with adType flow. This is the same
    			// event name that the full-screen and interstitial listeners emit when their ads
    			// close.
    			EventBus.GetInstance().Emit("--ad-close--", data);
        RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.flow, "view", callbackInfo);
    }

    /// <summary>
    /// 信息流广告点击回调。
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    /// <param name="callbackInfo">PlaccementId 以及adsource 相关信息.</param>
    public void onAdClicked(string placementId, ATCallbackInfo callbackInfo) {
    			Debug.Log("Topon--------信息流被点击------:" + placementId);
        MySentManager.GetInstance().reportAppLog("report_flowad_click", "topon", "flow", ADManager.GetInstance().adSlot.flow_slot_id, "FlowAd");
         RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.flow, "click", callbackInfo);
    }

    /// <summary>
    /// 信息流 视频 开始播放。
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    public void onAdVideoStart(string placementId) {
    			Debug.Log("Topon--------信息流开始播放------:" + placementId);
    }

    /// <summary>
    /// 信息流 视频 播放结束。
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    public void onAdVideoEnd(string placementId) {
    			Debug.Log("Topon--------信息流播放结束------:" + placementId);
    }

    /// <summary>
    /// 信息流 视频 播放进度回调。
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    public void onAdVideoProgress(string placementId, int progress) {
    			Debug.Log("Developer onAdVideoProgress------:" + placementId);
    }

    /// <summary>
    /// 信息流广告关闭回调
    /// </summary>
    /// <param name="placementId">PlacementId.</param>
    /// <param name="callbackInfo">PlaccementId 以及adsource 相关信息.</param>
    public void onAdCloseButtonClicked(string placementId, ATCallbackInfo callbackInfo) {
     			// The close button is only logged here; cleaning up the view is left to
     			// DestroyFlowAd.
     			Debug.Log("Topon--------信息流关闭按钮被点击------:" + placementId);
    }
}
