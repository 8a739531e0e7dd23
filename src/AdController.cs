/*
 * Routes ad show requests to the four ad objects and handles the "--ad-close--" event. When an ad
 * closes, it calls the callback stored by the matching Show method and starts loading the next ad
 * of that kind. Callbacks live in fields and are replaced only by the next Show call of the same
 * type.
 */
using System;
using UnityEngine;
using EnumClass;

public class AdController
{
    public FlowAd flowAd;

    public FullScreenAd fullScreenAd;

    public RewardAd rewardAd;
	
    public InterAd interAd;
    
    private Action<JSONObject> interCallBack;

    private Action<JSONObject> rewardSuccessCallBack;

    private Action<string> rewardFailCallBack;
    
    private Action<JSONObject> fullScreenCallBack;

    private static AdController instance;

 

    /// <summary>
    /// Private, so instances come only from GetInstance. The close listener is therefore registered
    /// once, when the singleton is first built.
    /// </summary>
    private AdController()
    {
        flowAd = new FlowAd();
        rewardAd = new RewardAd();
        interAd = new InterAd();
        fullScreenAd = new FullScreenAd();
        EventBus.GetInstance().AddListener("--ad-close--",CloseAd);
    }

    /// <summary>
    /// The adType value is read as text with its quotes stripped, then compared with AdType member
    /// names. For example, "\"reward\"" becomes reward.
    /// </summary>
    private void CloseAd(object obj)
    {
        JSONObject data = (JSONObject)obj;
        if (data.HasField("adType"))
        {
            if (data["adType"].ToString().Replace("\"","")==AdType.instl.ToString())
            {
                Debug.Log(interCallBack+"  "+fullScreenCallBack);
                if (interCallBack!=null)
                {
                    Debug.Log("Inter");
                    interCallBack(data);
                }
                interAd.LoadInterAd();
            }
            if (data["adType"].ToString().Replace("\"","")==AdType.fullvideo.ToString())
            {
                if (fullScreenCallBack!=null)
                {
                    fullScreenCallBack(data);
                }
                fullScreenAd.LoadFullScreenAd();
            }
            if (data["adType"].ToString().Replace("\"","")==AdType.reward.ToString())
            {
                // The success callback runs only when is_complete is present and true and a
                // success callback is set. Every other case, including a completed ad with no
                // success callback, calls the fail callback with null if one is set.
                if (data.HasField("is_complete")&&(bool)data["is_complete"]&&rewardSuccessCallBack!=null)
                {
                    rewardSuccessCallBack(data);
                }
                else
                {
                    if (rewardFailCallBack!=null)
                    {
                        rewardFailCallBack(null);
                    }
                }
                rewardAd.loadRewardAd();
            }

            // A closed flow ad is reloaded only when the flow ad reports it is not ready.
            if (data["adType"].ToString().Replace("\"","")==AdType.flow.ToString())
            {
                if (!flowAd.AdvPlaIsRead())
                {
                    flowAd.LoadFlowAd();
                }
            }
        }
        
    }


    public static AdController GetInstance()
    {
        if (instance == null)
        {
            instance = new AdController();
        }

        return instance;
    }

    public void ShowInterAd(Action<JSONObject> cbSuccess = null)
    {
        interAd.ShowInterAd();
        interCallBack = cbSuccess;
    }

    public void ShowRewardAd(Action<JSONObject> cbComplete = null,Action<string> cbFail = null)
    {
        rewardAd.showRewardAd(cbComplete,cbFail);
        rewardSuccessCallBack = cbComplete;
        rewardFailCallBack = cbFail;
    }

    /// <summary>
    /// When the flow ad is not ready, nothing is shown and only a load starts, so the caller has to
    /// call again later to show it.
    /// </summary>
    public void ShowFlowAd(int posVirtical =0)
    {
        if (flowAd.AdvPlaIsRead())
        {
            flowAd.ShowFlowAd(posVirtical);
            GameManager.GetInstance().ShowFlowCloseBtn();
        }
        else
        {
            flowAd.LoadFlowAd();
        }
    }

    public void CloseFlowAd()
    {
        flowAd.DestroyFlowAd();
        GameManager.GetInstance().HideFlowCloseBtn();
    }

    public void ShowFullScreenAd(Action<JSONObject> cbSuccess = null)
    {
        fullScreenCallBack = cbSuccess;
        fullScreenAd.ShowFullScreenAd();
    }

    /// <summary>
    /// A plain cast: any int is accepted, and a value with no matching member comes back as an
    /// unnamed enum value.
    /// </summary>
    public AdvPlatfrom GetAdvPlatfrom(int enumIndex)
    {
        return (AdvPlatfrom)enumIndex;
    }
}
