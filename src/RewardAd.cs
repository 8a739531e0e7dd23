/*
 * Loads and shows the reward video through the AnyThinkAds SDK and turns its callbacks into load
 * state, reports and a reward event. loadRewardAd registers the listener once, attaches custom
 * data, channel and user parameters, then requests a video. showRewardAd shows a ready ad;
 * otherwise it toasts, may start a load and reports failure to the caller. The nested listener
 * writes results back through AdController's rewardAd, not this object, and onReward emits the
 * completion payload on the EventBus.
 */
using AnyThinkAds.Api;
using UnityEngine;


public class RewardAd : AdLoaderBase,IPlatfromFeed
{
    /// <summary>
    /// Returns null when the status has no adInfo field. That field arrives as a JSON-encoded
    /// string, so its text is quoted and escaped; the replacements unwrap it, e.g.
    /// "{\"adsource_price\":2}" becomes {"adsource_price":2}. Removing every backslash also strips
    /// escapes inside the info's own values.
    /// </summary>
    public ATCallbackInfo checkAdStatus()
    {
        ATCallbackInfo result = null;
        JSONObject jSONObject = new JSONObject(ATRewardedVideo.Instance.checkAdStatus(AdUtils.GetAdSlotId(EnumClass.AdType.reward)));
        if(jSONObject.HasField("adInfo")){
           string adJson =  jSONObject ["adInfo"].ToString().Replace("\"{", "{").Replace("}\"", "}").Replace("\\", "");
            JSONObject jsonObject1 = new JSONObject(adJson);
             result = new ATCallbackInfo(adJson);
        }
        return result;
    }

public bool IsLoading(){
        // True only when isLoading is present and its text is exactly true; a missing field counts
        // as not loading.
        JSONObject jSONObject = new JSONObject(ATRewardedVideo.Instance.checkAdStatus(AdUtils.GetAdSlotId(EnumClass.AdType.reward)));
         Debug.Log(jSONObject);
         if(jSONObject!=null&&jSONObject.HasField("isLoading")&&jSONObject["isLoading"].ToString()=="true"){
             return true;
         }
         return false;
    }


    public bool AdvPlaIsRead()
    {
        return ATRewardedVideo.Instance.hasAdReady(AdUtils.GetAdSlotId(EnumClass.AdType.reward));
    }

    public EnumClass.AdvPlatfrom GetAdvPlatfrom()
    {
        return EnumClass.AdvPlatfrom.Topon;
    }

    protected override string getAdType()
    {
        return EnumClass.AdType.reward.ToString();
    }

    /// <summary>
    /// Created on the first load and passed to setListener that once; later loads reuse it.
    /// </summary>
    private ATCallbackListener callbackListener;
    public   void loadRewardAd(){

        if (callbackListener == null)
        {
            callbackListener = new ATCallbackListener();
            Debug.Log("Developer init video....placementId:" + AdUtils.GetAdSlotId(EnumClass.AdType.reward));

            ATRewardedVideo.Instance.setListener(callbackListener);
        }
        // The reward ECPM group's custom data is attached to the placement on every load, before
        // the load request.
        ATSDKAPI.setCustomDataForPlacementID(getLocalParams(RewardAdEcpmGroupMgr.getInstance()),
            AdUtils.GetAdSlotId(EnumClass.AdType.reward));

        // The channel is set only when playerInfo exists and Constant.IsNullStr rejects its group.
        if (GameManager.GetInstance().GetGameData().playerInfo != null&& !Constant.IsNullStr(GameManager.GetInstance().GetGameData().playerInfo.group)){
            ATSDKAPI.setChannel(Constant.GetGroup(GameManager.GetInstance().GetGameData().playerInfo.group));
        }
            
        //extra
        var paramMap = new System.Collections.Generic.Dictionary<string, string>();
         paramMap.Add("UserId", GameManager.GetInstance().GetGameData().playerInfo.token); // 必须传进来userid
            // A new trace id is stored on ADManager and then read back, so each load request
            // carries a fresh UserExtraData value.
            ADManager.GetInstance().SetRewardTraceUUID(Constant.GetTransId());
         paramMap.Add("UserExtraData", ADManager.GetInstance().reward_trace_uuid);
        ATRewardedVideo.Instance.loadVideoAd(AdUtils.GetAdSlotId(EnumClass.AdType.reward), paramMap);
        updateRequestNum(RewardAdEcpmGroupMgr.getInstance());

         MySentManager.GetInstance().reportAppLog("report_rewardad_start_request", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");

    }

    /// <summary>
    /// On both not-ready paths cbFail gets null. If a load is already running, only a toast is
    /// shown; otherwise a new load starts. A finished ad is signalled through onReward's
    /// --ad-close-- event.
    /// </summary>
    public  void showRewardAd(System.Action<JSONObject> cbComplete=null, System.Action<string> cbFail= null){

             if (AdvPlaIsRead()) {
             Debug.Log("Developer show video....");

             // When MySentManager reports debug, the ready ad's details are toasted, e.g. price
             // 12.5 and segment 3 give <platform>:ecpm=12.5,level=3.
             if (MySentManager.GetInstance().IsDebug())
             {
                 var info = checkAdStatus();
                 if (info != null)
                 {
                     var platfrom = AdController.GetInstance().GetAdvPlatfrom(info.network_firm_id);
                     var str = platfrom + ":ecpm=" + info.adsource_price + ",level=" + info.segment_id;
                     GameCtrl.GetInstance().OpenToastUI(str);
                 }
             }

             // Stores the ready ad's network placement id on ADManager before showing it.
             ADManager.GetInstance().SetSoltId(checkAdStatus().network_placement_id);

             ATRewardedVideo.Instance.showAd(AdUtils.GetAdSlotId(EnumClass.AdType.reward));
             return;
         }

         if (IsLoading()){
             GameCtrl.GetInstance().OpenToastUI("视频正在加载中");
             cbFail?.Invoke(null);
             return;
         }
         GameCtrl.GetInstance().OpenToastUI("加载视频中");
         
         loadRewardAd();

         cbFail?.Invoke(null);

    }
    /// <summary>
    /// Runs as SDK callbacks and reaches state only through the AdController and ADManager
    /// singletons, so these must exist before callbacks fire.
    /// </summary>
    private class ATCallbackListener : ATRewardedVideoListener {
        public void onRewardedVideoAdLoaded (string placementId) {
            Debug.Log("Developer onRewardedVideoAdLoaded------");
            AdController.GetInstance().rewardAd.setLoadSuccess(true);
            // The load callback carries only the placement id, so the price comes from a fresh
            // status query and is kept as the last real ECPM.
            AdController.GetInstance().rewardAd.setLastRealEcpm(AdController.GetInstance().rewardAd.checkAdStatus().adsource_price);
            
            
            MySentManager.GetInstance().reportAppLog("report_rewardad_loaded", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");

        } 
        public void onRewardedVideoAdLoadFail (string placementId, string code, string message) {
            Debug.Log("Developer onRewardedVideoAdLoadFail------:code" + code + "--message:" + message);
            
            
            AdController.GetInstance().rewardAd.setLoadSuccess(false);
            MySentManager.GetInstance().reportAppLog("report_rewardad_uncomplete", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");

            // Load failures, shows and completions send the general report, then exactly one of
            // the new- or old-user variants chosen by Constant.IsNewUser.
            if (Constant.IsNewUser()) {
                MySentManager.GetInstance().reportAppLog("report_rewardad_uncomplete_new_user", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
            else
            {
                MySentManager.GetInstance().reportAppLog("report_rewardad_uncomplete_old_user", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
        } 
        public void onRewardedVideoAdPlayStart (string placementId, ATCallbackInfo callbackInfo) {
            Debug.Log("Developer onRewardedVideoAdPlayStart------");
            
            // Show and click reports name the sub-network derived from network_firm_id; load and
            // completion reports use the fixed topon label.
            MySentManager.GetInstance().reportAppLog("report_rewardad_show", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(),"rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");

            if (Constant.IsNewUser()) {
                MySentManager.GetInstance().reportAppLog("report_rewardad_show_new_user",
                    AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(),
                    "rewardecpm", ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
            else
            {
                MySentManager.GetInstance().reportAppLog("report_rewardad_show_old_user",
                    AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(),
                    "rewardecpm", ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
            // Posts a view event to the ad/adevent path with this callback's info; the click
            // handler posts the same with click.
            RequestUtils.JsonAdEvent("ad/adevent",1,"view",callbackInfo);

        } 
        public void onRewardedVideoAdPlayEnd (string placementId, ATCallbackInfo callbackInfo) {
            Debug.Log("Developer onRewardedVideoAdPlayEnd------");

            MySentManager.GetInstance().reportAppLog("report_rewardad_complete", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");

            if (Constant.IsNewUser()) {
                MySentManager.GetInstance().reportAppLog("report_rewardad_complete_new_user", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
            else
            {
                MySentManager.GetInstance().reportAppLog("report_rewardad_complete_old_user", "topon","rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            }
        } 
        public void onRewardedVideoAdPlayFail (string placementId, string code, string message) {
            Debug.Log("Developer onRewardedVideoAdPlayFail------code:" + code + "---message:" + message);
        } 
        public void onRewardedVideoAdPlayClosed (string placementId, bool isReward, ATCallbackInfo callbackInfo) {
            Debug.Log("Developer onRewardedVideoAdPlayClosed------isReward:" + isReward);
        }  //isReward为true表明用户已经完成此次广告观看，可以给予激励
        public void onRewardedVideoAdPlayClicked (string placementId, ATCallbackInfo callbackInfo) {

            Debug.Log("Developer onRewardVideoAdPlayClicked------");
            
            MySentManager.GetInstance().reportAppLog("report_rewardad_click", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString(),"rewardecpm",ADManager.GetInstance().adSlot.reward_slot_id, "RewardAd");
            RequestUtils.JsonAdEvent("ad/adevent",1,"click",callbackInfo);
        }

        /// <summary>
        /// Builds the reward payload, with the price cast to float and is_complete always true, and
        /// emits it so subscribers to --ad-close-- receive it.
        /// </summary>
        public void onReward (string placementId, ATCallbackInfo callbackInfo) {
            Debug.Log("Developer onReward------");
            JSONObject jsonObject=new JSONObject();
            jsonObject.AddField("ad_platform","topon");
            jsonObject.AddField("sub_ad_platform",AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString());
            jsonObject.AddField("ecpm",(float) callbackInfo.adsource_price);
            jsonObject.AddField("is_complete",true);
            jsonObject.AddField("adType",EnumClass.AdType.reward.ToString());
            Debug.Log(jsonObject);
            EventBus.GetInstance().Emit("--ad-close--",jsonObject);
        }
    }

}
