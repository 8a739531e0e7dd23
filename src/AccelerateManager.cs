/*
 * Tracks which finger-tap reward is current and the manual-acceleration click state.
 * InitPopupReward reads cur_receive_count and the finger_tap list from GameManager's game data and
 * stores the matching entry. It then sets the click threshold. On login it restores both counters
 * from PlayerPrefs; otherwise it clears the added energy, draws a new threshold and saves both.
 * AccelerateTipsUI reads CurReceoveRewards to pick its panel.
 */
using UnityEngine;

public class AccelerateManager
{
    /// <summary>
    /// Created lazily on the first GetInstance call and shared by every caller afterwards.
    /// </summary>
    private static AccelerateManager instance;
    public static AccelerateManager GetInstance()
    {
        if (instance == null)
        {
            instance = new AccelerateManager();
        }
        return instance;
    }
    /// <summary>
    /// Null once every finger_tap entry has been received, that is, when cur_receive_count reaches
    /// the list length.
    /// </summary>
    private ReceiveRewards curReceoveRewards;
    public ReceiveRewards CurReceoveRewards
    {
        get { return curReceoveRewards; }
    }

    public int manual_add_energy_value;//被首次点击添加的能量值---如果为0则移除
    public int manual_random_value;//随机点击阀值

    public void InitPopupReward(bool isLogin)
    {
        //获取当前可领取的奖励
        if (GameManager.GetInstance().GetGameData().data.cur_receive_count < GameManager.GetInstance().GetGameData().finger_tap.Count)
        {
            curReceoveRewards = GameManager.GetInstance().GetGameData().finger_tap[GameManager.GetInstance().GetGameData().data.cur_receive_count];
        }
        else
        {
            curReceoveRewards = null;
        }
        if (isLogin)//登录时增加随机次数
        {
            //初始化手动加速次数
            manual_add_energy_value = PlayerPrefs.GetInt("manual_add_energy_value");
            manual_random_value = PlayerPrefs.GetInt("manual_random_value");

            // A state-2 reward, or no reward left, replaces the restored threshold with the full
            // egg_energy_click_times; this branch writes nothing back to PlayerPrefs.
            if (curReceoveRewards != null)
            {
                //红包进度提醒
                if (curReceoveRewards.acc_tips_state == 2)
                {
                    manual_random_value = GameManager.GetInstance().GetGameData().config.egg_energy_click_times;
                }
            }
            else
            {
                manual_random_value = GameManager.GetInstance().GetGameData().config.egg_energy_click_times;
            }



        }
        else//增加加速点击绘画时初始化次数
        {
            //移除手动加速产生的能量
            manual_add_energy_value = 0;
            PlayerPrefs.SetInt("manual_add_energy_value", manual_add_energy_value);
            //刷新本次手动加速的次数根据是否有红包提醒
            if (curReceoveRewards != null)
            {
                if (curReceoveRewards.acc_tips_state == 2)
                {
                    manual_random_value = GameManager.GetInstance().GetGameData().config.egg_energy_click_times;
                }
                else
                {
                    // Random.Range with ints excludes the upper bound, so with
                    // egg_energy_click_times 5 the threshold is 2, 3 or 4.
                    manual_random_value = Random.Range(2, GameManager.GetInstance().GetGameData().config.egg_energy_click_times);
                }
            }
            else
            {
                manual_random_value = Random.Range(2, GameManager.GetInstance().GetGameData().config.egg_energy_click_times);
            }

            PlayerPrefs.SetInt("manual_random_value", manual_random_value);
        }

    }


}

public class ReceiveRewards
{
    /// <summary>
    /// 加速提示状态1.显示红包2.显示加速
    /// </summary>
    public int acc_tips_state;
    /// <summary>
    /// 加速提示对应的奖励
    /// </summary>
    public int rewards;

}
