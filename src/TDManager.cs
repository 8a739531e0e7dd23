/*
 * Starts analytics and keeps per-day participation flags. The constructor runs once through
 * GetInstance. It starts TalkingDataGA only when GameManager's isApprove is false and registers an
 * anonymous profile by device ID. It then either reloads the flags from PlayerPrefs or, on a new
 * date, zeroes and saves them. OnEvent forwards events only in the same unapproved case.
 */
using UnityEngine;

public class TDManager
{
    public static TDManager instance;
    public static TDManager GetInstance()
    {
        if (instance == null)
        {
            instance = new TDManager();
        }

        return instance;
    }

    /// <summary>
    /// Loaded from and saved to PlayerPrefs under keys equal to their names; RedPacketUI sets
    /// isParttakeSurpurse to 1 and saves it under that key.
    /// </summary>
    public int isParttakeHighReward;
    public int isParttakeTurntable;
    public int isParttakeBubble;
    public int isParttakeGoldEgg;
    public int isParttakeNormalEgg;
    public int isParttakeSurpurse;
    public int isParttakeManualAcc;
    public int isParttakeStealEgg;
    public int isParttakeAddFriend;
    //是否今天
    public string yesterDay;

    /// <summary>
    /// Needs GameManager ready; playerInfo.group is read only when isApprove is false.
    /// </summary>
    public TDManager()
    {
        if (!GameManager.GetInstance().isApprove)
        {
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", GameManager.GetInstance().GetGameData().playerInfo.group);
        }
        TDGAProfile.SetProfile(TalkingDataGA.GetDeviceId()).SetProfileType(ProfileType.ANONYMOUS);

        // Local date at day precision. The check runs only at construction, so flags loaded before
        // midnight stay in use after it until a new instance is made.
        var tenMin = System.DateTime.Now.ToString("yyyy:MM:dd");
        yesterDay = PlayerPrefs.GetString("yesterDay");
        if (yesterDay == tenMin)
        {
            isParttakeHighReward = PlayerPrefs.GetInt("isParttakeHighReward");
            isParttakeTurntable = PlayerPrefs.GetInt("isParttakeTurntable");
            isParttakeBubble = PlayerPrefs.GetInt("isParttakeBubble");
            isParttakeGoldEgg = PlayerPrefs.GetInt("isParttakeGoldEgg");
            isParttakeNormalEgg = PlayerPrefs.GetInt("isParttakeNormalEgg");
            isParttakeSurpurse = PlayerPrefs.GetInt("isParttakeSurpurse");
            isParttakeManualAcc = PlayerPrefs.GetInt("isParttakeManualAcc");
            isParttakeStealEgg = PlayerPrefs.GetInt("isParttakeStealEgg");
            isParttakeAddFriend = PlayerPrefs.GetInt("isParttakeAddFriend");
        }
        else
        {
            isParttakeHighReward = 0;
            isParttakeTurntable = 0;
            isParttakeBubble = 0;
            isParttakeGoldEgg = 0;
            isParttakeNormalEgg = 0;
            isParttakeSurpurse = 0;
            isParttakeManualAcc = 0;
            isParttakeStealEgg = 0;
            isParttakeAddFriend = 0;
            // Today's date is saved with the zeroed flags so later launches on the same day reload
            // them.
            PlayerPrefs.SetString("yesterDay", tenMin);
            PlayerPrefs.SetInt("isParttakeHighReward", isParttakeHighReward);
            PlayerPrefs.SetInt("isParttakeTurntable", isParttakeTurntable);
            PlayerPrefs.SetInt("isParttakeBubble", isParttakeBubble);
            PlayerPrefs.SetInt("isParttakeGoldEgg", isParttakeGoldEgg);
            PlayerPrefs.SetInt("isParttakeNormalEgg", isParttakeNormalEgg);
            PlayerPrefs.SetInt("isParttakeSurpurse", isParttakeSurpurse);
            PlayerPrefs.SetInt("isParttakeManualAcc", isParttakeManualAcc);
            PlayerPrefs.SetInt("isParttakeStealEgg", isParttakeStealEgg);
            PlayerPrefs.SetInt("isParttakeAddFriend", isParttakeAddFriend);
        }
    }

    /// <summary>
    /// json is converted before the approval check, so it must be non-null in every case; channel,
    /// adtype and slot_id are not read.
    /// </summary>
    public void OnEvent(string eventId, JSONObject json, string channel, string adtype, string slot_id)
    {
        var _event = json.ToDictionar();
        if (!GameManager.GetInstance().isApprove)
        {
            TalkingDataGA.OnEvent(eventId, _event);
        }
    }
}
