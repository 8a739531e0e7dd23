/*
 * Downloads the reward, interstitial and flow strategy JSON when the component wakes. The text is
 * kept in public fields, which EcpmGroupBase.getData reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EcpmDataMgr : MonoBehaviour
{
    [HideInInspector]
    public  string rewardJson;
    [HideInInspector]
    public  string instlJson;
    [HideInInspector]
    public  string flowJson;

    public static EcpmDataMgr instance;

    /// <summary>
    /// The static instance is set before the downloads start, so other code can reach it at once,
    /// but each field stays null until its download ends.
    /// </summary>
    void Awake()
    {
        instance = this;
        StartCoroutine("enumerator");
    }

    /// <summary>
    /// The fetches run one after another. A failed fetch logs a message and leaves its field null,
    /// and the next fetch still runs.
    /// </summary>
    private IEnumerator enumerator()
    {
        WWW data = new WWW("http://config.example/strategy/reward.json");
        yield return data;
        if (!Constant.IsNullStr(data.error))
        {
            //没有找到
            Debug.Log("激励视屏分级策略没有配置");
        }
        else
        {
            rewardJson = data.text;
        }

        data = new WWW("http://config.example/strategy/instl.json");
        yield return data;
        if (!Constant.IsNullStr(data.error))
        {
            //没有找到
            Debug.Log("插屏分级策略没有配置");
        }
        else
        {
            instlJson = data.text;
        }
        
        data = new WWW("http://config.example/strategy/flow.json");
        yield return data;
        if (!Constant.IsNullStr(data.error))
        {
            //没有找到
            Debug.Log("信息流分级策略没有配置");
        }
        else
        {
            flowJson = data.text;
        }
    }
}
