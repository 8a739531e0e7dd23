/*
 * Static helpers used across the game. They cover Unix time stamps and local-day comparison,
 * weighted random picks, callback keys and transaction ids, and checks on names, ID-card numbers
 * and ad positions. They also read values held by GameManager and ADManager, and start a LeanTween
 * sway. The only state kept is the counter behind GetEventKay.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// 通用工具方法
/// </summary>
public class Constant
{
    /// <summary>
    /// Interlocked.Increment keeps keys distinct even across threads; the first key is "handler_1".
    /// </summary>
    private static long eventKeyCount = 0;

    public static bool IsNullStr(string str)
    {
        return string.IsNullOrEmpty(str);
    }

    /// <summary>
    /// Unix 时间戳，秒或毫秒
    /// </summary>
    public static long GetTimeStamp(bool isMillisecond = false)
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        return isMillisecond ? now.ToUnixTimeMilliseconds() : now.ToUnixTimeSeconds();
    }

    /// <summary>
    /// 两个毫秒时间戳是否在本地时间的不同日期
    /// </summary>
    public static bool IsDiffDate(long timeStamp1, long timeStamp2)
    {
        // Compared in the device's local time zone: two stamps an hour apart that straddle local
        // midnight count as different dates.
        DateTime day1 = DateTimeOffset.FromUnixTimeMilliseconds(timeStamp1).LocalDateTime.Date;
        DateTime day2 = DateTimeOffset.FromUnixTimeMilliseconds(timeStamp2).LocalDateTime.Date;
        return day1 != day2;
    }

    /// <summary>
    /// 按权重随机一个下标，概率为 权重/总和
    /// </summary>
    public static int GetIndex(List<int> weights)
    {
        int sum = 0;
        foreach (int weight in weights)
        {
            sum += weight;
        }
        // Range excludes sum. With weights [1, 3], sum is 4: a roll of 0 gives index 0 and rolls 1
        // to 3 give index 1, which is 1/4 against 3/4. A weight of 0 is never chosen inside the
        // loop.
        int roll = UnityEngine.Random.Range(0, sum);
        for (int i = 0; i < weights.Count; i++)
        {
            if (roll < weights[i])
            {
                return i;
            }
            roll -= weights[i];
        }
        // Reached only when the loop picks nothing, as with all-zero weights, since Unity's
        // Range(0, 0) gives 0. An empty list yields -1.
        return weights.Count - 1;
    }

    /// <summary>
    /// 进程内不重复的消息回调键
    /// </summary>
    public static string GetEventKay()
    {
        return "handler_" + Interlocked.Increment(ref eventKeyCount);
    }

    public static string GetTransId()
    {
        return Guid.NewGuid().ToString();
    }

    public static string GetDeviceId()
    {
        return TalkingDataGA.GetDeviceId();
    }

    /// <summary>
    /// 每日激励视频上限
    /// </summary>
    public static int GetAdCount()
    {
        // Only the first entry of ad_app_ids is read; an empty collection throws.
        return ADManager.GetInstance().getAdSettings().ad_app_ids[0].video_max_count;
    }

    /// <summary>
    /// 未指明位置的视频(pos_unknown)不向服务器领奖
    /// </summary>
    public static bool ADVideoIsSpecial(string pos)
    {
        // Quotes are stripped first, so the JSON-quoted "\"pos_unknown\"" also matches.
        return pos.Replace("\"", "") == "pos_unknown";
    }

    /// <summary>
    /// 渠道：分组中第一个 '_' 之前的部分
    /// </summary>
    public static string GetGroup(string group)
    {
        int index = group.IndexOf('_');
        // "abc_def_1" gives "abc"; a string with no '_' is returned whole.
        return index < 0 ? group : group.Substring(0, index);
    }

    /// <summary>
    /// 注册时间(秒)是否在今天
    /// </summary>
    public static bool IsNewUser()
    {
        // A missing or non-numeric create_time counts as not new. The stamp is read as seconds.
        if (!long.TryParse(GameManager.GetInstance().GetGameData().playerInfo.create_time, out long createTime))
        {
            return false;
        }
        return DateTimeOffset.FromUnixTimeSeconds(createTime).LocalDateTime.Date == DateTime.Now.Date;
    }

    public static bool IsChineseCharacter(string str)
    {
        if (IsNullStr(str))
        {
            return false;
        }
        foreach (char c in str)
        {
            // Every character must lie in the basic CJK Unified Ideographs block; a space, digit
            // or letter anywhere gives false.
            if (c < '\u4e00' || c > '\u9fa5')
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 15位数字，或17位数字加一位数字或X
    /// </summary>
    public static bool IsIDCard(string str)
    {
        // Only the length and character shape are checked; the check digit is not verified.
        return System.Text.RegularExpressions.Regex.IsMatch(str, "^([0-9]{15}|[0-9]{17}[0-9Xx])$");
    }

    /// <summary>
    /// 摇摆动画：向一边转，再转向另一边，最后回正
    /// </summary>
    public static void StartSwayAnimation(GameObject obj)
    {
        // The nested completions run the steps in order: to 15° over 0.1 s, to -15° over 0.2 s,
        // then back to 0 over 0.1 s, for 0.4 s in all.
        LeanTween.rotate(obj, new Vector3(0, 0, 15), 0.1f).setOnComplete(() =>
        {
            LeanTween.rotate(obj, new Vector3(0, 0, -15), 0.2f).setOnComplete(() =>
            {
                LeanTween.rotate(obj, Vector3.zero, 0.1f);
            });
        });
    }
}
