/*
 * Base for per-type ad loaders that choose the eCPM group to request. It keeps the last group, the
 * last real eCPM, whether the last load succeeded and the last request time. Each is held in a
 * field and also in SharedPreUtils under a key suffixed with getAdType(). getLocalParams asks an
 * EcpmGroupBase for a group, lets a time-based step override it, then saves the result and returns
 * it as a request parameter. The first request of each day clears the saved state, so grouping
 * restarts from the configured start group.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using EnumClass;

/**
 * 广告基类
 */
public class AdLoaderBase
{
    /// <summary>
    /// In-memory copies of saved values. A zero or false here means the value is reread from
    /// storage on the next get.
    /// </summary>
    private double lastRealEcpm = 0;
    private int lastEcpmGroupName = 0;

    private bool isLoadSuccess = false;

    private long lastRequestTime = 0L;

    /**
          * 设置最后请求时
          */
    protected void setLastRequestTime()
    {    
        // The stamp is stored as text, which getLastRequestTime parses back.
        lastRequestTime = Constant.GetTimeStamp(true);
        SharedPreUtils.GetInstance().putstring(getLocalLastRequestTimeKey(), lastRequestTime.ToString());
    }
    private string getLocalLastRequestTimeKey()
    {
        return "last_request_time_key_" + getAdType();
    }
    /**
     * 最近一次请求的ecpm分组
     */
    private string getLocalLastEcpmGroupNameKey()
    {
        return "ad_loader_last_group_"+getAdType();
    }
    /**
     * 最后一次请求的结果
     * @return
     */
    private string getLocalAdLoaderLoadSuccessKey()
    {
        return "ad_loader_load_success_" + getAdType();
    }

    /**
     * 最后一次请求的真实Ecmp
     * @return
     */
    private string getLocalAdLoaderLastRealEcpmKey()
    {
        return "ad_loader_load_real_ecpm_" + getAdType();
    }
    /**
     * 获取最后的请求时
     * @return
     */
    protected long getLastRequestTime()
    {
        // Always read from storage rather than the field. A stored 0 is replaced by the current
        // time, so an unknown last request counts as made just now and the time step sees no
        // elapsed time.
        lastRequestTime = Convert.ToInt64(SharedPreUtils.GetInstance().getstring(getLocalLastRequestTimeKey()));
        if (lastRequestTime==0)
        {
            lastRequestTime = Constant.GetTimeStamp(true);
        }
        return lastRequestTime;
    }
    
    protected void setLastEcpmGroupName(int groupName)
    {
        lastEcpmGroupName = groupName;
        SharedPreUtils.GetInstance().putInt(getLocalLastEcpmGroupNameKey(), groupName);
    }

    protected int getLastEcpmGroupName()
    {
        if (lastEcpmGroupName <= 0)
        {
            lastEcpmGroupName = SharedPreUtils.GetInstance().getInt(getLocalLastEcpmGroupNameKey(), 0);
        }

        return lastEcpmGroupName;
    }
    
    /// <summary>
    /// Recording a result also updates the last request time, so every recorded load restarts the
    /// time-step clock. The flag is stored as 1 or 0 through Convert.ToInt32.
    /// </summary>
    protected void setLoadSuccess(bool isLoadSuccess)
    {
        this.isLoadSuccess = isLoadSuccess;
        this.setLastRequestTime();
        SharedPreUtils.GetInstance().putInt(getLocalAdLoaderLoadSuccessKey(), Convert.ToInt32(isLoadSuccess));
    }

    /// <summary>
    /// A false field is treated as unknown and reread from storage, so a success saved in an
    /// earlier session is still seen.
    /// </summary>
    protected bool isLastLoadSuccess()
    {
        if (!isLoadSuccess)
        {
            isLoadSuccess = SharedPreUtils.GetInstance().getBool(getLocalAdLoaderLoadSuccessKey(), false);
        }

        return isLoadSuccess;
    }


    protected void setLastRealEcpm(double lastRealEcpm)
    {
        // Stored as a float, so the reread value can carry less precision than the double kept in
        // the field.
        SharedPreUtils.GetInstance().putFloat(getLocalAdLoaderLastRealEcpmKey(), (float)Convert.ToDouble(lastRealEcpm));
        this.lastRealEcpm = lastRealEcpm;
    }

    /**
     * 获取最后的 Ecpm值
     * @return 请求流量分组的上一次的ecpm ，返回0 标示未知
     */
    protected double getLastRealEcpm()
    {
        if (lastRealEcpm<=0)
        {
            lastRealEcpm = SharedPreUtils.GetInstance().getFloat(getLocalAdLoaderLastRealEcpmKey(), 0);
        }

        return lastRealEcpm;
    }

    // / <summary>
    // / 清空隔天数据
    // / </summary>
    protected void resetLocalState()
    {
        lastRealEcpm = 0;
        lastEcpmGroupName = 0;
        isLoadSuccess = false;
        SharedPreUtils.GetInstance().remove(this.getLocalAdLoaderLastRealEcpmKey());
        SharedPreUtils.GetInstance().remove(this.getLocalAdLoaderLoadSuccessKey());
        SharedPreUtils.GetInstance().remove(this.getLocalLastEcpmGroupNameKey());
        SharedPreUtils.GetInstance().remove(this.getLocalLastRequestTimeKey());
    }
    /// <summary>
    /// Subclasses override this. Every storage key is built from it, so two loaders with the same
    /// type share their saved state.
    /// </summary>
    protected virtual string getAdType()
    {
        return AdType.reward.ToString();
    }
    

    /**
         * 获取分组规则
         * 1 如果第一次请求，则获取配置的开始分组，
         * 2 如果，请求失败，且，上次的分组又是大于最低分组，则递减分组。
         * 3 如果，请求成功则用ecpm的值 匹配分组。
         *
         *
         * @param groupBase
         * @return
         */
    protected int getGroupName(EcpmGroupBase groupBase)
    {
        // Level is fixed at 1. On the day's first call, state is reset and the configured start
        // group is returned. Otherwise a failed last load steps down from the saved group, and a
        // successful one steps up from the last real eCPM. Example: a failed load at group 200
        // with list [1000,500,200,180] and down_layer [1] gives 180.
        int groupName = -1;
        int level = 1;
        if(groupBase.isFirstForDay()){
            Debug.Log("每天第一次加载前重置");
            resetLocalState();
            groupName = groupBase.getStartEcpmGroupName(level);
            return groupName;
        }
        double lastRealEcpm = this.getLastRealEcpm();
        if (!isLastLoadSuccess())
        {
            double localLastEcpmGroupName = this.getLastEcpmGroupName();
            
            groupName = groupBase.nextDownEcpmGroupName(level, localLastEcpmGroupName);
        }
        else
        {
            groupName = groupBase.nextUpEcpmGroupName(level, lastRealEcpm);
        }

        return groupName;
    }

    protected void updateRequestNum(EcpmGroupBase groupBase)
    {
        groupBase.updateRequestNum();
    }

    /**
     * @return
     */
    protected Dictionary<string,string> getLocalParams(EcpmGroupBase groupBase)
    {
        int groupName=this.getGroupName(groupBase);
        // A positive result from the time step overrides the group chosen above. A result of -1
        // means no step is due.
        int stepGroupId = groupBase.nextEcpmGroupNameForTime(1,this.getLastRequestTime(),getLastEcpmGroupName());
        if (stepGroupId > 0)
        {
            groupName = stepGroupId;
        }

        Dictionary<string,string> dict = new Dictionary<string, string>();
        // Zero or less means no usable config, so an empty dictionary is returned and nothing is
        // saved. A group of 200 gives {"level1": "200"}.
        if (groupName > 0)
        {
            
            int level = this.getEcpmLevel();
            string strLevle = string.Format("level{0}", level);
            dict.Add(strLevle,groupName.ToString());

            this.setLastEcpmGroupName(groupName);
            
            Debug.Log("本次流量分组：" + "level=" + level + "类型=" + getAdType() + ",groupName=" + groupName + ",isLoadSuccess=" + this.isLastLoadSuccess());
        }
        else
        {
            Debug.Log("没有流量分组信息");
        }

        return dict;
    }

    /**
     * 把广告等级设置的透传给服务器的等级
     *
     *
     *
     * @return
     */
    private int getEcpmLevel()
    {
        // Always 1, so the parameter key is always "level1".
        int level = 1;
        return level;
    }
}
