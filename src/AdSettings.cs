/*
 * Serializable data holders for the ad configuration. AdSettings lists app credentials and slots,
 * each SlotInfo lists its ads, and XZAdSlot is the per-type slot ID map that ADManager builds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class AdSettings
{
    public List<AppInfo> ad_app_ids;

    public List<SlotInfo> slots;
}

[Serializable]
public class Preload
{
    public string flow;
    public string inter;
    public string reward;
}

[Serializable]
public class RewardInstallOpen
{
    public List<AppInfo> ids;
    public string slot_id;
}

/// <summary>
/// Field initializers give a new instance its default pid, counts and times.
/// </summary>
[Serializable]
public class AppInfo
{
    public string app_id;
    public string app_key;
    public string platform;
    public string pid = "";
    public int video_max_count = 10;
    public long period_time = 21600;
    public long no_ad_time_out = 600;
    public long video_step_time = 0;
}

[Serializable]
public class SlotInfo
{
    public string slot_id;
    public string type;
    public List<AdInfo> ads;
}

[Serializable]
public class AdInfo
{
    public string platform;
    public string ad_slot_id;
    public int weight;
    public string pid;
    public string ad_type;
    public string is_video;
    public string layout_type = "1";
}

[Serializable]
public class XZAdSlot
{
    public string reward_slot_id;
    public string splash_slot_id;
    public string flow_slot_id;
    public string inter_slot_id;
    public string full_slot_id;
    /// <summary>
    /// Marker ID. ADManager skips a reward slot with this ID when it picks the reward slot.
    /// </summary>
    public string reward_install_open = "reward_install_open";
    public string reward_topon_slot_id = "reward_topon";
}
