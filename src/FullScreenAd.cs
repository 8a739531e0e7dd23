/*
 * Loads and shows a full-screen video ad for the fullvideo slot through ATFullVideoAd.
 * LoadFullScreenAd does nothing when an ad is cached; otherwise it registers one
 * FullVideoCallBack, stores a new trace id in ADManager, sends the request and logs it.
 * ShowFullScreenAd shows a cached ad, or starts a load instead. FullVideoCallBack reports shows,
 * closes and clicks. Shows and closes are also split by new versus old user, and "--ad-close--" is
 * emitted on the EventBus when the ad closes.
 */
using System.Collections.Generic;
using UnityEngine;

using AnyThinkAds.Api;

public class FullScreenAd : IPlatfromFeed
{

    /// <summary>
    /// Created by the first load and registered with the SDK only once.
    /// </summary>
    private FullVideoCallBack callback;
    public bool AdvPlaIsRead()
    {
        return ATFullVideoAd.Instance.hasInterstitialAdReady(AdUtils.GetAdSlotId(EnumClass.AdType.fullvideo));

    }

    public EnumClass.AdvPlatfrom GetAdvPlatfrom()
    {
        return  EnumClass.AdvPlatfrom.Topon;
    }

    public void LoadFullScreenAd()
    {
        // Returning while an ad is cached keeps repeated calls from issuing a second request.
        if (AdvPlaIsRead())
        {
            return;
        }

        if(callback == null){
			callback = new FullVideoCallBack();
			ATFullVideoAd.Instance.setListener(callback);
		}

        Dictionary<string,object>  parmas = new Dictionary<string, object> ();
        //是否需要转插屏，0标识激励，1标识插屏
        parmas.Add("UseRewardedVideoAsInterstitial", "0"); 
        
        //自定义服务器 透传参数 与 自定义规则参数
        //参数内容在游戏内的转化比例页面可以看到
        string userId = GameManager.GetInstance().GetGameData().playerInfo.token;
        parmas.Add("UserId", userId);
        //广告追踪uuid
        ADManager.GetInstance().SetFullTraceUUID(Constant.GetTransId());
        // Read back right after SetFullTraceUUID, so the request carries the id that ADManager now
        // holds.
        string userExtraData = ADManager.GetInstance().full_trace_uuid;
        parmas.Add("UserExtraData",userExtraData);

        ATFullVideoAd.Instance.loadFullVideoAd(AdUtils.GetAdSlotId(EnumClass.AdType.fullvideo), parmas);
        // This is logged when the request is sent, before its outcome is known;
        // onInterstitialAdLoad reports the loaded event.
        MySentManager.GetInstance().reportAppLog("full_report_rewardad_start_request", "topon", "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
	
    }

    public void ShowFullScreenAd()
    {
        
        if (AdvPlaIsRead())
        {
            Debug.Log("显示插屏,预加载插屏");
            // No follow-up load is started after showing. The next request happens only when a
            // later call finds nothing ready.
            ATFullVideoAd.Instance.showFullVideoAd(AdUtils.GetAdSlotId(EnumClass.AdType.fullvideo));
        }
        else
        {
            Debug.Log("没有插屏，加载插屏");
            // This call shows nothing; it only starts a load.
            LoadFullScreenAd();
        }

    }

 
}


/// <summary>
/// Listener for the full-screen slot. Only close, show, load and click send reports, and failures
/// are only logged.
/// </summary>
internal class FullVideoCallBack : ATInterstitialAdListener {
//全屏视频广告关闭回调
    public void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onFullVideoAdClose :" + placementId);

				JSONObject data = new JSONObject();
				data.AddField("adType", EnumClass.AdType.fullvideo.ToString());
                // is_complete is set to true on every close, without checking whether the video
                // played to its end.
                data.AddField("is_complete",true);
				EventBus.GetInstance().Emit("--ad-close--", data);

                // The platform name is resolved from callbackInfo.network_firm_id through
                // AdController, whereas the request and loaded logs always send "topon".
                MySentManager.GetInstance().reportAppLog("full_report_rewardad_complete", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                // Each close produces two log entries: the general one, plus either the new-user
                // or the old-user one.
                if (Constant.IsNewUser())
                {
                    MySentManager.GetInstance().reportAppLog("full_report_rewardad_complete_new_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                }
                else
                {
                    MySentManager.GetInstance().reportAppLog("full_report_rewardad_complete_old_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                }
    }

//全屏视频广告播放结束回调
    public void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onFullVideoAdEndPlayingVideo :" + placementId);

    }

//全屏视频广告播放失败回调
    public void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message){
				Debug.Log("Developer callback onFullVideoAdFailedToPlayVideo :" + placementId+"--code:"+code+"--msg:"+message);
    }

    //全屏视频广告加载完成回调
    public void onInterstitialAdLoad(string placementId){
				Debug.Log("Developer callback onFullVideoAdLoad :" + placementId);
                MySentManager.GetInstance().reportAppLog("full_report_rewardad_loaded", "topon", "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
    }	

//全屏视频广告load失败回调
    public void onInterstitialAdLoadFail(string placementId, string code, string message){
				// A load failure is only logged; no retry is triggered from here.
				Debug.Log("Developer callback onFullVideoAdLoadFail :" + placementId+"--code:"+code+"--msg:"+message);
    }	

//全屏视频广告播放展示回调
    public void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onFullVideoAdShow :" + placementId);
                Debug.Log("广告展示成功：当前广告平台：" + callbackInfo.sub_channel + "当前ecpm：" + callbackInfo.adsource_price);
                MySentManager.GetInstance().reportAppLog("full_report_rewardad_show", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                if (Constant.IsNewUser())
                {
                    MySentManager.GetInstance().reportAppLog("full_report_rewardad_show_new_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                }
                else
                {
                    MySentManager.GetInstance().reportAppLog("full_report_rewardad_show_old_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
                }
               
       
        
         // After the logs, the view is posted to the server with SlotType.full_screen.
         RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.full_screen, "view",  callbackInfo);
    }		

//全屏视频广告开始播放回调
    public void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onFullVideoAdStartPlayingVideo :" + placementId);
    }	

//全屏视频广告展示失败回调
    public void onInterstitialAdFailedToShow(string placementId){
				Debug.Log("Developer callback onFullVideoAdFailedToShow :" + placementId);

    }	

//全屏视频广告点击回调
    public void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onFullVideoAdClick :" + placementId);
                // A click is reported once, with no new- or old-user split, and then posted as a
                // click event.
                MySentManager.GetInstance().reportAppLog("full_report_rewardad_click", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "full_video", ADManager.GetInstance().adSlot.full_slot_id, "FullScreenAd");
        RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.full_screen, "click",  callbackInfo);
    }	
}
