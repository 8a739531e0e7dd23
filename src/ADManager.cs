/*
 * Holds the game's ad configuration. SetAdSetting stores the AdSettings it is given, then starts
 * the ad SDK and maps slot types into an XZAdSlot. Finally it asks AdController to preload each ad
 * kind. When GameManager's isApprove is true, the SDK start and the preloads are skipped, but the
 * slots are still mapped. Per-type trace IDs are also kept here, and their setters replace a
 * repeated ID with a new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class ADManager
{
    /// <summary>
    /// Created lazily by GetInstance, and every caller shares this one object.
    /// </summary>
    private static ADManager instance;
    public XZAdSlot adSlot;

    public int level = 0;
    
    public string reward_trace_uuid;//激励ID

    public string instl_trace_uuid;//插屏ID

    public string full_trace_uuid;//全频ID
    
    public string flow_trace_uuid;//信息流ID

    public string slot_id;
    
    private AdSettings adSettings;

    public  EcpmGroupBean ecpmGroupBean;


    public static ADManager GetInstance()
    {
        if (instance == null)
        {
            instance = new ADManager();
        }

        return instance;
    }

    /// <summary>
    /// Starts the SDK with the first ad_app_ids entry only, so that list must hold at least one
    /// item. Debug logging follows MySentManager's debug flag.
    /// </summary>
    private void InitSDK()
    {
        if (!GameManager.GetInstance().isApprove)
        {
            AnyThinkAds.Api.ATSDKAPI.initSDK(adSettings.ad_app_ids[0].app_id,
                                                                        adSettings.ad_app_ids[0].app_key, new SDKResult());
            if (MySentManager.GetInstance().IsDebug())
                AnyThinkAds.Api.ATSDKAPI.setLogDebug(true);
            else
                AnyThinkAds.Api.ATSDKAPI.setLogDebug(false);
        }
      
    }
    
    

    /// <summary>
    /// Order matters: InitSDK and initAdSlots both read the field assigned first, so assigning it
    /// later would leave them reading null.
    /// </summary>
    public void SetAdSetting(AdSettings adSettings)
    {
        this.adSettings = adSettings;
        InitSDK();
        initAdSlots();
        if (!GameManager.GetInstance().isApprove)
        {
              AdController.GetInstance().rewardAd.loadRewardAd();
              AdController.GetInstance().interAd.LoadInterAd();
              AdController.GetInstance().flowAd.LoadFlowAd();
              AdController.GetInstance().fullScreenAd.LoadFullScreenAd();
        }
    }

    public AdSettings getAdSettings()
    {
        return this.adSettings;
    }
    /// <summary>
    /// Builds a new XZAdSlot on each call. When a type appears more than once, the last matching
    /// slot wins. A reward slot whose ID equals reward_install_open is never taken as the reward
    /// slot.
    /// </summary>
    private void initAdSlots()
    {
        List<SlotInfo> slots = this.adSettings.slots;
        adSlot = new XZAdSlot();
        for (int i = 0; i < slots.Count; i++)
        {
            SlotInfo slotInfo = slots[i];
            string slot_id = slotInfo.slot_id;
            if (slotInfo.type.Equals("reward")
                && !slot_id.Equals(adSlot.reward_install_open))
            {
                adSlot.reward_slot_id = slot_id;
            }
            if (slotInfo.type.Equals("splash"))
            {
                adSlot.splash_slot_id = slot_id;
            }
            if (slotInfo.type.Equals("flow"))
            {
                adSlot.flow_slot_id = slot_id;
            }
            if (slotInfo.type.Equals("fullvideo"))
            {
                adSlot.full_slot_id = slot_id;
            }
            if (slotInfo.type.Equals("instl"))
            {
                adSlot.inter_slot_id = slot_id;
            }
        }
    }


    /// <summary>
    /// Passing the ID that is already stored replaces it with a new Constant.GetTransId() value.
    /// Calling with "a" twice therefore yields "a" and then a fresh ID. Any other value is stored
    /// as given. The three setters below apply the same rule to their own types.
    /// </summary>
    public void SetRewardTraceUUID(string uuid)
    {
        if (reward_trace_uuid == uuid)
        {
            reward_trace_uuid = Constant.GetTransId();
        }
        else
        {
            reward_trace_uuid = uuid;
        }
    }

    public void SetInstlTraceUUID(string uuid)
    {
        if (instl_trace_uuid == uuid)
        {
            instl_trace_uuid = Constant.GetTransId();
        }
        else
        {
            instl_trace_uuid = uuid;
        }
    }

    public void SetFullTraceUUID(string uuid)
    {
        if (full_trace_uuid == uuid)
        {
            full_trace_uuid = Constant.GetTransId();
        }
        else
        {
            full_trace_uuid = uuid;
        }
    }
    
    public void SetFlowTraceUUID(string uuid)
    {
        if (flow_trace_uuid == uuid)
        {
            flow_trace_uuid = Constant.GetTransId();
        }
        else
        {
            flow_trace_uuid = uuid;
        }
    }

    public void SetSoltId(string id)
    {
        slot_id = id;
    }
}
