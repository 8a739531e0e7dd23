/*
 * Loads and shows an interstitial ad for the instl slot through ATInterstitialAd. InterAd extends
 * AdLoaderBase and reports instl as its ad type. Before each load it hands the SDK custom
 * placement data, built by getLocalParams from the shared InterAdEcpmGroupMgr, then adds the user
 * id and a fresh trace id and sends the request. ShowInterAd shows a cached ad, or loads one
 * instead. InterstitalCallback logs shows, closes and clicks, each with a general report plus a
 * new- or old-user report, and posts view and click events to the server.
 */
using System.Collections.Generic;
using UnityEngine;

using AnyThinkAds.Api;

public class InterAd : AdLoaderBase, IPlatfromFeed
{
	/// <summary>
	/// Created by the first load and registered with the SDK only once.
	/// </summary>
	private InterstitalCallback callback;
	public bool AdvPlaIsRead()
	{
		return ATInterstitialAd.Instance.hasInterstitialAdReady(AdUtils.GetAdSlotId(EnumClass.AdType.instl));

	}

	public EnumClass.AdvPlatfrom GetAdvPlatfrom()
	{
		return  EnumClass.AdvPlatfrom.Topon;
	}

	protected override string getAdType()
	{
		// Returns the same "instl" key that InterAdEcpmGroupMgr returns, so the loader and the
		// group manager refer to one ad type.
		return EnumClass.AdType.instl.ToString();
	}

	public void LoadInterAd()
	{
		// When an ad is cached, this returns before the custom placement data is refreshed.
		if(AdvPlaIsRead()){
			return;
		}

		if(callback == null){
			callback = new InterstitalCallback();
			ATInterstitialAd.Instance.setListener(callback);
		}

		Dictionary<string,object>  parmas = new Dictionary<string, object> ();
		// Set before loadInterstitialAd, so the custom data is already attached to the placement
		// when this request goes out.
		ATSDKAPI.setCustomDataForPlacementID(getLocalParams(InterAdEcpmGroupMgr.getInstance()), AdUtils.GetAdSlotId(EnumClass.AdType.instl));
		//是否需要转插屏，0标识激励，1标识插屏
		parmas.Add("UseRewardedVideoAsInterstitial", "0"); 
		
		//自定义服务器 透传参数 与 自定义规则参数
		//参数内容在游戏内的转化比例页面可以看到
		string userId = GameManager.GetInstance().GetGameData().playerInfo.token;
		parmas.Add("UserId", userId);
		//广告追踪uuid
		ADManager.GetInstance().SetInstlTraceUUID(Constant.GetTransId());
		// Read back right after SetInstlTraceUUID, so the request carries the id that ADManager
		// now holds.
		string userExtraData = ADManager.GetInstance().instl_trace_uuid;
		parmas.Add("UserExtraData",userExtraData);

		ATInterstitialAd.Instance.loadInterstitialAd(AdUtils.GetAdSlotId(EnumClass.AdType.instl), parmas);
        // This is logged when the request is sent, with the source fixed as "topon";
        // onInterstitialAdLoad reports the loaded event.
        MySentManager.GetInstance().reportAppLog("report_interstitial_request", "topon", "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
	}

	public void ShowInterAd()
	{
		
		if (AdvPlaIsRead())
		{
			Debug.Log("显示插屏");
			// No follow-up load is started after showing.
			ATInterstitialAd.Instance.showInterstitialAd(AdUtils.GetAdSlotId(EnumClass.AdType.instl));
		}
		else
		{
			Debug.Log("没有插屏，加载插屏");
			// This call shows nothing; it only starts a load.
			LoadInterAd();
		}

	}
}


/// <summary>
/// Listener for the interstitial slot. Closes, shows and clicks each send a general report plus one
/// split by Constant.IsNewUser. Failures and video events are only logged.
/// </summary>
internal class InterstitalCallback : ATInterstitialAdListener {

    public void onInterstitialAdClose(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onInterstitialAdClose :" + placementId);

				JSONObject data = new JSONObject();
				data.AddField("adType", EnumClass.AdType.instl.ToString());
                data.AddField("is_complete",true);
				// "--ad-close--" is emitted with adType instl, and is_complete is always true.
				EventBus.GetInstance().Emit("--ad-close--", data);

                // The platform name comes from callbackInfo.network_firm_id through AdController.
                MySentManager.GetInstance().reportAppLog("report_interstitial_dismiss", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                if (Constant.IsNewUser())
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_dismiss_new_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }
                else
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_dismiss_old_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }
    }

    public void onInterstitialAdEndPlayingVideo(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onInterstitialAdEndPlayingVideo :" + placementId);

    }

    public void onInterstitialAdFailedToPlayVideo(string placementId, string code, string message){
				Debug.Log("Developer callback onInterstitialAdFailedToPlayVideo :" + placementId+"--code:"+code+"--msg:"+message);
    }

    public void onInterstitialAdLoad(string placementId){
				Debug.Log("Developer callback onInterstitialAdLoad :" + placementId);
                MySentManager.GetInstance().reportAppLog("report_interstitial_loaded", "topon", "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
    }	

    /// <summary>
    /// A load failure is only logged; no reload happens here.
    /// </summary>
    public void onInterstitialAdLoadFail(string placementId, string code, string message){
				Debug.Log("Developer callback onInterstitialAdLoadFail :" + placementId+"--code:"+code+"--msg:"+message);
    }	

    public void onInterstitialAdShow(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onInterstitialAdShow :" + placementId);




                MySentManager.GetInstance().reportAppLog("report_interstitial_show", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                if (Constant.IsNewUser())
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_show_new_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }
                else
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_show_old_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }


                Debug.Log("广告展示成功：当前广告平台：" + callbackInfo.sub_channel + "当前ecpm：" + callbackInfo.adsource_price);
        // The view event is posted with SlotType.inter, after all the show logs.
        RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.inter, "view",  callbackInfo);
    }		

    public void onInterstitialAdStartPlayingVideo(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onInterstitialAdStartPlayingVideo :" + placementId);
    }	

    public void onInterstitialAdFailedToShow(string placementId){
				Debug.Log("Developer callback onInterstitialAdFailedToShow :" + placementId);

    }	

    public void onInterstitialAdClick(string placementId, ATCallbackInfo callbackInfo){
				Debug.Log("Developer callback onInterstitialAdClick :" + placementId);

                

                MySentManager.GetInstance().reportAppLog("report_interstitial_click", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                // Clicks are split by new versus old user in the same way as shows and closes, and
                // then posted as a click event.
                if (Constant.IsNewUser())
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_click_new_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }
                else
                {
                    MySentManager.GetInstance().reportAppLog("report_interstitial_click_old_user", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(), "inter", ADManager.GetInstance().adSlot.inter_slot_id, "InsterAd");
                }
        RequestUtils.JsonAdEvent("ad/adevent", (int)EnumClass.SlotType.inter, "click",  callbackInfo);
    }	
}
