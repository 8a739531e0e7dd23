/*
 * Plain data holders for the session: a token, server config, player profile, daily counters, and
 * reward and wheel lists. Only Data has behaviour: its constructor restores today's counters from
 * SharedPreUtils, or resets them when the stored login day differs.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData
{
    public string token;

    public Config config;
    public PlayerInfo playerInfo = new PlayerInfo();
    public Data data = new Data();
    public List<ReceiveRewards> finger_tap = new List<ReceiveRewards>();
    public List<Wheel> wheel_term = new List<Wheel>();

    public class Data
    {
        /// <summary>
        /// cur_ad_count, total_packet, is_complete_guide and version are not set by the
        /// constructor, so they start at their defaults.
        /// </summary>
        public int cur_ad_count ;
        public int cur_wheel_count = 0;
        public int cur_bubble_count = 0;
        public int cur_online_count = 0;
        public int cur_receive_count = 0;
        public int total_packet;
        public bool is_get_login_reward = false;
        public bool is_complete_guide = false;
        public string version;

        /// <summary>
        /// Compares the stored last_login_time with today's local date formatted as yyyy:MM:dd.
        /// When they differ, the four counters and the login-reward flag are zeroed and written
        /// back; when they match, they are reloaded with 0 as the default. The constructor never
        /// writes last_login_time itself, so the reset repeats on every construction until that
        /// value is stored.
        /// </summary>
        public Data()
        {
            string t = System.DateTime.Now.ToString("yyyy:MM:dd");

            if (SharedPreUtils.GetInstance().getstring("last_login_time") != t)
            {
                cur_wheel_count = 0;
                cur_bubble_count = 0;
                cur_online_count = 0;
                cur_receive_count = 0;
                is_get_login_reward = false;
                SharedPreUtils.GetInstance().putInt("cur_wheel_count", cur_wheel_count);
                SharedPreUtils.GetInstance().putInt("cur_bubble_count", cur_bubble_count);
                SharedPreUtils.GetInstance().putInt("cur_online_count", cur_online_count);
                SharedPreUtils.GetInstance().putInt("cur_receive_count", cur_receive_count);
                // Booleans are stored as ints: false becomes 0 and true becomes 1, and on reading
                // any non-zero int gives true.
                SharedPreUtils.GetInstance().putInt("is_get_login_reward", System.Convert.ToInt32(is_get_login_reward));
            }
            else
            {
                cur_wheel_count = SharedPreUtils.GetInstance().getInt("cur_wheel_count",0);
                cur_bubble_count = SharedPreUtils.GetInstance().getInt("cur_bubble_count",0);
                cur_online_count = SharedPreUtils.GetInstance().getInt("cur_online_count",0);
                cur_receive_count = SharedPreUtils.GetInstance().getInt("cur_receive_count",0);
                is_get_login_reward = System.Convert.ToBoolean(SharedPreUtils.GetInstance().getInt("is_get_login_reward",0));
            }
            
        }
    }
    
    [System.Serializable]
    public class Config
    {
        public int reward_ad_limit;//额外奖励上限
        public int common_ad_max;//普惠提现奖励额外广告上限
        public int windfall_interval;//横财红包时间间隔
        public int wheel_limit;//转盘抽奖上限
        public int online_interval;//领取间隔
        public int online_max_limit;//在线领取个数限制
        public List<int> bubbles;//泡泡时间
        public int egg_energy_click_times;
        public int raiders_value;//抢卷拉励
        public int guide_packet;
    }

    [System.Serializable]
    public class PlayerInfo
    {
        public string avatar;
        public string nickname;
        public string token;
        public string aid;
        public string group;
        public string create_time;
    }
    
    public class Bubble
    {
        public int index;
        public int downtime;
    }
    
    public class Wheel
    {
        public int downValue;
        public int upValue;
    }
    
    public class StealEgg
    {
        public int goldEggNum;
        public int norEggNum;
    }
    
    [System.Serializable]
    public class WXLoginEvent
    {
        public string code;
        public string state;
        public string wxkey = "";
        public string ig_platform = "";
        public int confirm;
    }
}
