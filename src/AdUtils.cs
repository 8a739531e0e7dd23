/*
 * Static lookups over the settings held by ADManager, so they work only after SetAdSetting has
 * stored them. Each one scans its list in order and returns the first match.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AdUtils
{

    static List<AppInfo> getApps()
    {
        return ADManager.GetInstance().getAdSettings().ad_app_ids;
    }

    /// <summary>
    /// Returns null when no app has the given platform.
    /// </summary>
    static AppInfo getAppInfo(String platform)
    {
        List<AppInfo> apps = getApps();
        for (int i = 0; i < apps.Count; i++)
        {
            AppInfo item = apps[i];
            if (item.platform.Equals(platform))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null for an empty ad_slot_id, an unknown slot_id or a slot without ads. Otherwise it
    /// returns the first ad with that ad_slot_id, or null if there is none.
    /// </summary>
    public static AdInfo getAdInfoById(string slot_id, string ad_slot_id)
    {
        SlotInfo slot_info = GetSlotInfo(slot_id);

        if (Constant.IsNullStr(ad_slot_id))
        {
            return null;
        }
        if (slot_info == null)
        {
            return null;
        }
        if (slot_info.ads == null)
        {
            return null;
        }

        for (int i = 0; i < slot_info.ads.Count; i++)
        {
            AdInfo item = slot_info.ads[i];
            if (item.ad_slot_id.Equals(ad_slot_id))
            {
                return item;
            }
        }

        return null;
    }

    /**
   * 让线上能配置多个位置，
   * @param slot_id
   * @return
   */
    public static SlotInfo GetSlotInfo(string slot_id)
    {
        List<SlotInfo> slots = ADManager.GetInstance().getAdSettings().slots;
        for (int i = 0; i < slots.Count; i++)
        {
            SlotInfo item = slots[i];
            if (item.slot_id.Equals(slot_id))
            {
                return item;
            }
        }
        
        return null;
    }


    /// <summary>
    /// Takes the first slot of the given type whose slot_id is not "reward_install_open" and
    /// returns the ad_slot_id of that slot's first ad. That slot must hold at least one ad. The
    /// result is an empty string when no slot matches.
    /// </summary>
    public static string GetAdSlotId(EnumClass.AdType adType)
    {
        List<SlotInfo> slots = ADManager.GetInstance().getAdSettings().slots;
        string ad_slot_id = "";
        for (int i = 0; i < slots.Count; i++)
        {

            if (slots[i].type.Equals(adType.ToString()) &&
                !slots[i].slot_id.Equals("reward_install_open"))
            {
                ad_slot_id = slots[i].ads[0].ad_slot_id;
                break;
            }
        }
        return ad_slot_id;
    }
}
