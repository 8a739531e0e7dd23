/*
 * Decides eCPM groups for one ad type from a strategy config read through EcpmDataMgr. levels
 * holds descending group values per level, and start_ecpm picks the first group of a day.
 * up_layers and down_layer say how many places to move after a success or a failure, and
 * step_times raises the group after enough time. Lookups are 1-based by level and clamp to the
 * configured counts. Request counts and day markers live in SharedPreUtils, and a new day resets
 * every type's request count.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using EnumClass;

public class EcpmGroupBase
{
    

    /// <summary>
    /// Prefix for the per-type request counters, stored as "request_ad_num_&lt;type&gt;".
    /// </summary>
    static string REQUEST_NUM_KEY_PREFIX = "request_ad_num";

    public EcpmGroupBase()
    {        
        
    }

    /// <summary>
    /// checkDiffDate uses this key directly, while isFirstForDay appends the ad type to keep one
    /// marker per type.
    /// </summary>
    static string DIFF_DAY_KEY = "diff_day_key";
    
    private EcpmGroupBean data;
    
    /**
 * 子类必须重写
 *
 * @return
 */
    protected virtual string getAdType()
    {
        return "";
    }

    private string getLayerConfigKey()
    {
        return "ad_config_group_str_" + getAdType();
    }

    public EcpmGroupBean getData()
    {
        // Parses the config on the first call and caches it. Only reward, instl and flow have a
        // JSON source, so other types get null. A null result is not cached, so a call made before
        // EcpmDataMgr finishes downloading can still succeed later. EcpmDataMgr.instance must
        // already exist.
        if (data == null)
        {
            JSONObject groupStr = null;
            if (getAdType().Equals(EnumClass.AdType.reward.ToString()) && !Constant.IsNullStr(EcpmDataMgr.instance.rewardJson))
            {
                groupStr = new JSONObject( EcpmDataMgr.instance.rewardJson);
            }
            else if (getAdType().Equals(EnumClass.AdType.instl.ToString()) && !Constant.IsNullStr(EcpmDataMgr.instance.instlJson))
            {
                groupStr = new JSONObject(EcpmDataMgr.instance.instlJson);
            }
            else if (getAdType().Equals(EnumClass.AdType.flow.ToString()) && !Constant.IsNullStr(EcpmDataMgr.instance.flowJson))
            {
                groupStr =new JSONObject(EcpmDataMgr.instance.flowJson);
            }
            if (groupStr==null)
            {
                this.data=null;
            }
            else
            {
                // The JSONObject is turned back into text, and JsonUtility then maps that text
                // onto EcpmGroupBean's public fields.
                this.data = JsonUtility.FromJson<EcpmGroupBean>(groupStr.ToString());
            }
        }

        if (data == null)
        {
            Debug.Log("配置文件没有找到:" + getAdType());
        }
        return data;
    }

    /**
 * 更新请求广告的次数
 */
    public void updateRequestNum()
    {
        // Reads the count, adds one and writes it back. The count is kept per type and cleared
        // only by resetRequestNum.
        string key = REQUEST_NUM_KEY_PREFIX + "_" + getAdType();
        int requestNum = SharedPreUtils.GetInstance().getInt(key, 0);
        requestNum++;
        SharedPreUtils.GetInstance().putInt(key, requestNum);

        Debug.Log("RequestNum:" + requestNum + "|" + getAdType());
    }

    /**
     * 获取请求广告的次数
     *
     * @return
     */
    public int getRequestNum()
    {
        string key = REQUEST_NUM_KEY_PREFIX + "_" + getAdType();
        return SharedPreUtils.GetInstance().getInt(key, 0);
    }

    /// <summary>
    /// Clears the counters of all five listed types, not just this instance's type.
    /// </summary>
    private void resetRequestNum()
    {
        String key = REQUEST_NUM_KEY_PREFIX + "_" + AdType.reward;
        SharedPreUtils.GetInstance().putInt(key, 0);
        key = REQUEST_NUM_KEY_PREFIX + "_" + AdType.fullvideo;
        SharedPreUtils.GetInstance().putInt(key, 0);
        key = REQUEST_NUM_KEY_PREFIX + "_" + AdType.flow;
        SharedPreUtils.GetInstance().putInt(key, 0);
        key = REQUEST_NUM_KEY_PREFIX + "_" + AdType.splash;
        SharedPreUtils.GetInstance().putInt(key, 0);
        key = REQUEST_NUM_KEY_PREFIX + "_" + AdType.instl;
        SharedPreUtils.GetInstance().putInt(key, 0);
    }

    public void checkDiffDate()
    {
        long lastDiffTime = Convert.ToInt64(SharedPreUtils.GetInstance().getstring(DIFF_DAY_KEY));

        // A stored 0 means no marker yet, so the current time is saved and nothing is reset on
        // that first call.
        if (lastDiffTime == 0)
        {
            SharedPreUtils.GetInstance().putstring(DIFF_DAY_KEY, Constant.GetTimeStamp(true).ToString());
            return;
        }

        if (Constant.IsDiffDate(Constant.GetTimeStamp(true), lastDiffTime))
        {
            this.resetRequestNum();

            SharedPreUtils.GetInstance().putstring(DIFF_DAY_KEY, Constant.GetTimeStamp(true).ToString());
        }
    }

    /**
     * 每天第一次请求
     *
     * @return
     */
    public bool isFirstForDay()
    {
        // Returns true on the first call ever for this type and on the first call of a new date,
        // saving the current time both times. A new date also clears every type's request count. A
        // second call on the same day returns false.
        string key = DIFF_DAY_KEY + "_" + getAdType();

        long lastDiffTime = Convert.ToInt64(SharedPreUtils.GetInstance().getstring(key));

        if (lastDiffTime == 0)
        {
            SharedPreUtils.GetInstance().putstring(key, Constant.GetTimeStamp(true).ToString());
            return true;
        }

        if (Constant.IsDiffDate(Constant.GetTimeStamp(true), lastDiffTime))
        {

            this.resetRequestNum();

            SharedPreUtils.GetInstance().putstring(key, Constant.GetTimeStamp(true).ToString());
            return true;
        }
        return false;
    }

    /**
     * step 1 获取广告分组的开始分组
     * <p>
     * <p>
     * startEcpmGroupId=[0,270,90]
     * <p>
     * levels:[
     * 200,180,150,120,110,100,70,40,0,0
     * 1000,500,200,180,150,120,100,80,50
     * 1000,500,300,200,180,150,120,100
     * ],
     *
     * @return
     */
    public int getStartEcpmGroupName(int level)
    {
        // A level of 0 or less is treated as 1. Returns -1 without config, and 500 when levels is
        // empty. Example: start_ecpm [3] with list [1000,500,200] gives index 3 and group 200.
        if (level <= 0)
        {
            level = 1;
        }

        data = getData();
        if (data != null)
        {
            int startEcpnGroupIndex = getStartEcpmGroupNameIndex(level);
            if (data.levels == null || data.levels.Count == 0)
            {
                Debug.Log("ecpm group empty for level, this.data.levels is null|" + getAdType());
                return 500;
            }
            return getEcpmGroupName(level, startEcpnGroupIndex);
        }

        return -1;
    }

    private int getStartEcpmGroupNameIndex(int level)
    {
        int startEcpmGroupIndex = 1;
        // Falls back to index 1, the first group, when start_ecpm is missing or empty.
        if (data.start_ecpm == null || data.start_ecpm.Count == 0)
        {
            Debug.Log("this.data.start_ecpm  is null，  没有配置|" + getAdType());
        }
        else
        {
            int index = level;

            // start_ecpm is indexed by level, 1-based, and a level past its end uses the last
            // entry.
            if (index > data.start_ecpm.Count)
            {
                index = data.start_ecpm.Count;
            }

            index--;

            startEcpmGroupIndex = data.start_ecpm[index];

        }
        return startEcpmGroupIndex;
    }

    private int getEcpmGroupName(int level, int startEcpmGroupIndex)
    {

        Level data = getLevelData(level);

        // The start index is 1-based and capped at the list length, so an index of 5 on a
        // three-item list picks the last group.
        if ((startEcpmGroupIndex) >= data.level.Count)
        {
            startEcpmGroupIndex = data.level.Count;
        }

        return data.level[startEcpmGroupIndex - 1];
    }

    /**
     * <p>
     * startEcpmGroupId=[0,270,90]
     * <p>
     * levels:[
     * 200,180,150,120,110,100,70,40,0,0
     * 1000,500,200,180,150,120,100,80,50
     * 1000,500,300,200,180,150,120,100
     * ],
     *
     * @param level
     * @return
     */
    private Level getLevelData(int level)
    {
        // Maps a 1-based level onto levels, capping at the last configured level.
        int index = level;
        if (level >= data.levels.Count)
        {
            index = data.levels.Count;
        }
        return data.levels[index - 1];
    }

    /**
     * 目前最大层级数没有配置
     * List<UpLayer> up_layers = [{[[0,3],[5,2]]},
     * {[[0,3],[5,2]]},
     * {[[0,3],[5,2]]}
     * ]
     *
     * @param level
     * @return
     */
    public int upLayerNum(int level)
    {
        // Each up_layer pair is [max request count, places to move], and the first pair whose
        // count is at least the request count wins. With [[0,3],[5,2]], 0 requests give 3 and 4
        // requests give 2. 6 requests match no pair and fall back to 2.
        if (level <= 0)
        {
            level = 1;
        }
        data = getData();
        if (data != null)
        {
            int requestNum = getRequestNum();
            if (level >= data.up_layers.Count)
            {
                level = data.up_layers.Count;
            }

            UpLayer values = data.up_layers[level - 1];
            for (int i = 0; i < values.up_layer.Count; i++)
            {
                Layer item = values.up_layer[i];
                if (requestNum <= item.layer[0])
                {
                    return item.layer[1];
                }
            }
        }

        Debug.Log("获取向上跳转层级 走默认 =2");
        return 2;
    }

    /**
     * #默认向下跳过几层ecpm , 跳一层是 相当于本分组内的向下算包
     * "down_layer":[1, 2, 3],
     *
     * @param level
     * @return
     */
    public int downLayerNum(int level)
    {
        // Returns the down_layer entry for the level, capped at the last entry. Without config it
        // falls back to 1.
        if (level <= 0)
        {
            level = 1;
        }

        data = getData();
        if (data != null)
        {
            if (level >= data.down_layer.Count)
            {
                level = data.down_layer.Count;
            }
            return data.down_layer[level - 1];
        }
        Debug.Log("获取向下跳转层级 走默认 =2|" + getAdType());
        return 1;
    }

    /**
          * 获取高一级别ECpm组Name
          *
          * @param level
          * @param real_ecpm
          * @return
          */
    public int nextUpEcpmGroupName(int level, double real_ecpm)
    {
        // Finds where real_ecpm sits, moves upNum places toward the front (the higher groups) and
        // clamps at the first. Example: with [1000,500,200,180,150], real_ecpm 170 gives index 3.
        // With upNum 2 that becomes 1, which returns 500.
        int upNum = upLayerNum(level);
        data = getData();
        if (data != null)
        {
            int realEcpmIndex = getRealEcpmIndexForLevel(level, real_ecpm);
            realEcpmIndex -= upNum;//向上跳upNum层级
            if (realEcpmIndex < 0)
            {
                realEcpmIndex = 0;
            }
            return getLevelData(level).level[realEcpmIndex];
        }
        Debug.Log("配置没到找到：level=" + level + ",real_ecpm=" + real_ecpm + "|" + getAdType());
        return -1;
    }

    /**
     * 获取比当前ecpm低的分组
     *
     * @param level
     * @param group_ecpm
     * @return
     */
    public int nextDownEcpmGroupName(int level, double group_ecpm)
    {
        // Moves downNum places toward the lower groups and clamps at the last. Example: group 200
        // in [1000,500,200,180] is index 2, so downNum 1 returns 180. Stepping down from 180 stays
        // at 180.
        int downNum = downLayerNum(level);

        data = getData();
        if (data != null)
        {
            int realEcpmIndex = getRealEcpmIndexForLevel(level, group_ecpm);
            realEcpmIndex += downNum;//向下跳downNum层级
            Level realData = getLevelData(level);
            if (realEcpmIndex >= realData.level.Count)
            {
                realEcpmIndex = realData.level.Count - 1;
            }

            return realData.level[realEcpmIndex];
        }
        Debug.LogError("配置没到找到：level=" + level + ",group_ecpm=" + group_ecpm + "|" + getAdType());
        return -1;
    }

    /**
     * 在这个等级里 这个类型的分组排列顺序位置
     */
    public int getRealEcpmIndexForLevel(int level, double real_ecpm)
    {
        // Expects a descending list. Returns the index of an equal value, or else the index just
        // before the first smaller value, which is the lowest group not below real_ecpm. With
        // [1000,500,200], 300 and 500 both give 1 and 2000 gives -1. 50 finds no smaller value and
        // gives the last index, 2.
        Level data = getLevelData(level);
        int result = data.level.Count - 1;
        for (int i = 0; i < data.level.Count; i++)
        {
            int value = data.level[i];
            if (value == real_ecpm)
            {
                result = i;
                break;
            }
            if (value < real_ecpm)
            {
                result = i - 1;
                break;
            }
        }
        return result;
    }

    /**
     * 每个一段时间，分组往上抬一阶
     *
     * @param level
     * @param last_time
     * @param last_group_name
     * @return
     */
    public int nextEcpmGroupNameForTime(int level, long last_time, int last_group_name)
    {
        // Each step_time entry is [threshold, places]. Once the timestamp difference divided by
        // 1000 reaches the threshold, the last group moves up that many places, clamped at the
        // first. Example: [600,1] with last group 200 in [1000,500,200] gives 500. Before the
        // threshold is reached, or without config, the result is -1.
        data = getData();
        if (data != null)
        {
            if (level > data.step_times.Count)
            {
                level = data.step_times.Count;
            }

            StepTime st = data.step_times[level - 1];
            if ((Constant.GetTimeStamp(true) - last_time)/1000 >= st.step_time[0])
            {
                int stepNum = st.step_time[1];
                int realEcpmIndex = getRealEcpmIndexForLevel(level, last_group_name);
                realEcpmIndex -= stepNum;
                if (realEcpmIndex < 0)
                {
                    realEcpmIndex = 0;
                }
                return getLevelData(level).level[realEcpmIndex];
            }
            return -1;

        }
        return -1;
    }
}

/// <summary>
/// Field names match the strategy JSON keys that JsonUtility fills in getData.
/// </summary>
[Serializable]
public class EcpmGroupBean
{
    public List<Level> levels;
    public List<int> start_ecpm;
    public List<UpLayer> up_layers;
    public List<int> down_layer;
    public List<StepTime> step_times;
}

/// <summary>
/// Each of these wrappers holds one inner list, so a list of lists can be written as a list of
/// objects.
/// </summary>
[Serializable]
public class Level
{
    public List<int> level;
}

[Serializable]
public class UpLayer
{
    public List<Layer> up_layer;
}
[Serializable]
public class Layer
{
    public List<int> layer;
}
[Serializable]
public class StepTime
{
    public List<int> step_time;
}
