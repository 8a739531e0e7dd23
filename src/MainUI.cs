/*
 * Drives the main play screen's heads-up display: score and level labels, the level-start banner,
 * the end-of-round bonus banner, the tap-to-charge energy bar and the timed reward bubbles. Start
 * wires the buttons, restores the score from the cache, reads the game data and starts two
 * once-a-second timers, one for the hint hand and one for the bubbles. Listeners registered in
 * OnEnable and removed in OnDisable carry the game flow: score events update the labels; a
 * no-more-moves event ends the round, then either advances or repeats the level through
 * InitMidData, which recreates the stars. Scores, levels and the energy counter are persisted as
 * they change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUI : MonoBehaviour {
    public GameObject topLabs;

    public GameObject withdrawObj;
    public Text redMoneyText;
    public Button redCashOutBtn;
    public Text goldMoneyText;
    public Button goldCashOutBtn;

    public GameObject downObj;

    public Text curLvText;
    public Scrollbar curLvScroll;
    public Text targetScoreText;
    public Text curScoreText;

    public Text currentSelectTips;
    public Image comboImage;

    public GameObject midLabs;
    public Text midLevelLab;
    public Text midTargetLab;

    public GameObject endReward;
    public Text endLeaveLab;
    public Text endLeaveNumLab;
    public Text rewardLab;
    public Text rewardNumLab;
    public GameObject passImg;

    public Button turntableBtn;
    public Button taskBtn;
    public Button onlineRewardBtn;
    public Button redMethodBtn;
    public Button clickToReceiveBtn;

    public GameObject hand;
    /// <summary>
    /// Seconds left before the hint hand appears; SetTimeDown sets it to 60 and StartTimeDown
    /// lowers it once a second.
    /// </summary>
    private int downtime; 

    public GameObject accelerateEnergyPos;//能量释放点
    public GameObject energyFlyObj;//金币飞到这里
    public Scrollbar receiveScroll;

    public GameObject bubbleParent;
    /// <summary>
    /// Fixed bubble slots; each bubbleList entry's index points into this array, and a slot counts
    /// as shown while its GameObject is active.
    /// </summary>
    public RandomRewardBtn[] bubbleArr;

    /// <summary>
    /// Countdown entries for slots still waiting to appear, rebuilt by SetBubble; each downtime is
    /// in seconds.
    /// </summary>
    private List<GameData.Bubble> bubbleList = new List<GameData.Bubble>();
    private GameData gameData;
    /// <summary>
    /// Indexed by the id carried by the refresh-des-state event.
    /// </summary>
    public Sprite[] combos;
    private void Start()
    {

        HideOrShowByApprove();

        redCashOutBtn.onClick.AddListener(OnClickRedCashOutBtn);
        goldCashOutBtn.onClick.AddListener(OnClickGoldCashOutBtn);
        turntableBtn.onClick.AddListener(OnClickTurntableBtn);
        taskBtn.onClick.AddListener(OnClickTaskBtn);
        onlineRewardBtn.onClick.AddListener(OnClickOnlineRewardBtn);
        redMethodBtn.onClick.AddListener(OnClickRedMethodBtn);
        clickToReceiveBtn.onClick.AddListener(OnClickToReceiveBtn);
       
        // The score must be restored before InitLevelData below writes it to the label.
        GameManager.GetInstance().score = CacheDataMgr.GetInstance().GetInt("cur_score", 0);
        // gameData has to be set before SetBubble, which reads its config and data.
        gameData = GameManager.GetInstance().GetGameData();
        SetBubble();

        BubblePlayAnimation();

        SetTimeDown();
        // First tick one second after start, then every second for the life of the component.
        InvokeRepeating("StartTimeDown", 1f, 1f);

        InitLevelData(GameManager.GetInstance().lv);


    }

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener("--refresh-score--", RefreshScore);
        EventBus.GetInstance().AddListener(EventDef.START_GAME, InitMidData);
        EventBus.GetInstance().AddListener("--no-obj-eliminate--", NoObjEliminate);
        EventBus.GetInstance().AddListener("--reset-redpacket-time--", SetBubble);
        EventBus.GetInstance().AddListener("--refresh-des-state--", RefreshDesState);
    }

    /// <summary>
    /// The event payload is a boxed int used directly as an index into combos; each call restarts
    /// the sprite at full opacity and fades it out over two seconds.
    /// </summary>
    private void RefreshDesState(object obj)
    {
        int id = (int)obj;
        comboImage.sprite = combos[id];

        // Cancelling first keeps an earlier fade from fighting the new one.
        if (LeanTween.isTweening(comboImage.gameObject))
        {
            LeanTween.cancel(comboImage.gameObject);
        }
        comboImage.color = new Color32(255, 255, 255, 255);
        LeanTween.alpha(comboImage.rectTransform, 0, 2f);
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener("--reset-redpacket-time--", SetBubble);
        EventBus.GetInstance().RemoveListener("--refresh-score--", RefreshScore);
        EventBus.GetInstance().RemoveListener(EventDef.START_GAME, InitMidData);
        EventBus.GetInstance().RemoveListener("--no-obj-eliminate--", NoObjEliminate);
        EventBus.GetInstance().RemoveListener("--refresh-des-state--", RefreshDesState);
    }

    private void OnClickRedCashOutBtn()
    {
        GameCtrl.GetInstance().OpenWithdrawUI();
    }

    private void OnClickGoldCashOutBtn()
    {
        GameCtrl.GetInstance().OpenWithdrawUI();
    }

    private void OnClickTurntableBtn()
    {
         GameCtrl.GetInstance().OpenLuckyTurntableUI();
    }

    private void OnClickTaskBtn()
    {
        Debug.Log("点击任务按钮");
    }

    private void OnClickOnlineRewardBtn()
    {
        JSONObject obj = new JSONObject();
        MySentManager.GetInstance().ADVideo(obj, (JSONObject res) => {

        },(string str) =>{
           
        });
    }

    private void OnClickRedMethodBtn()
    {
        Debug.Log("点击红包秘籍按钮");
    }

    /// <summary>
    /// Only hides things: when isApprove is false, nothing is switched back on here.
    /// </summary>
    public void HideOrShowByApprove() {
        if (GameManager.GetInstance().isApprove)
        {
            bubbleParent.SetActive(false);
            withdrawObj.SetActive(false);
            downObj.SetActive(false);
        }       
    }
    /// <summary>
    /// Each tap adds one unit of energy, fills the bar, and may pay a reward at a chosen tap count
    /// and again when the bar is full.
    /// </summary>
    private void OnClickToReceiveBtn()
    {
      

        Vector3 curPos = accelerateEnergyPos.GetComponent<Transform>().position;
       
        EffectsManager.GetInstance().PlayEnergyReleaseAni(curPos);

        // The bar stays visible until five seconds after the latest tap, because each tap cancels
        // the pending hide and schedules a new one.
        receiveScroll.gameObject.SetActive(true);
        LeanTween.cancel(receiveScroll.gameObject);
        LeanTween.delayedCall(receiveScroll.gameObject,5, () => {
            receiveScroll.gameObject.SetActive(false);
        });

        //手动加速

        LeanTween.scale(clickToReceiveBtn.gameObject, Vector3.one * 1.2f, 0.05f).setOnComplete(() =>
        {
            LeanTween.scale(clickToReceiveBtn.gameObject, Vector3.one, 0.1f).setOnComplete(() => {

            });
        });

        AccelerateManager.GetInstance().manual_add_energy_value += 1;
        PlayerPrefs.SetInt("manual_add_energy_value", AccelerateManager.GetInstance().manual_add_energy_value);
        // Fill fraction is taps over the configured tap count, for example 3 taps of 10 gives 0.3;
        // the float cast keeps this from being integer division.
        receiveScroll.size = AccelerateManager.GetInstance().manual_add_energy_value / (float)GameManager.GetInstance().GetGameData().config.egg_energy_click_times;

        // When the tap count hits the chosen random value, acc_tips_state picks the payout: 3
        // shows an interstitial ad, 2 pays coins at once, anything else opens the tips UI.
        if (AccelerateManager.GetInstance().manual_add_energy_value == AccelerateManager.GetInstance().manual_random_value)
        {//插屏广告动作返回后再得到奖励
            int tipsState = 0;
            if (AccelerateManager.GetInstance().CurReceoveRewards != null)
            {
                tipsState = AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state;
            }
            
            if (tipsState == 3)
            {
                MySentManager.GetInstance().ShowInsterAd("");
                // This early return also skips the full-bar check and the hint timer reset for
                // this tap.
                return;
            }
            else if (tipsState == 2)
            {
                int value = AccelerateManager.GetInstance().CurReceoveRewards.rewards;
                EffectsManager.GetInstance().PlayFlyEggOrCoin(energyFlyObj.transform.position, true, () => {
                    PlayCoinNumTextJumpAnimation(value, () => { });
                    EffectsManager.GetInstance().PlayAddCoinTextEffect(value);
                });

                //收获静态金币特效
                EffectsManager.GetInstance().PlayAddCoinTextEffect(receiveScroll.gameObject.transform, AccelerateManager.GetInstance().CurReceoveRewards.rewards);

                // State 2 adds the reward to total_packet as well as animating it.
                GameManager.GetInstance().GetGameData().data.total_packet += value;
            }
            else
            {
                GameCtrl.GetInstance().OpenAccelerateTipsUI(AccelerateManager.GetInstance().CurReceoveRewards);
            }
        }

        // count / (float)count is exactly 1, so this equality holds on the tap that reaches the
        // configured count.
        if (receiveScroll.size == 1)
        {
            receiveScroll.size = 0;

            // Clearing the counter here starts the next bar from zero.
            AccelerateManager.GetInstance().manual_add_energy_value = 0;
            GameManager.GetInstance().GetGameData().data.cur_receive_count++;

            //处理奖励领取
            if (AccelerateManager.GetInstance().CurReceoveRewards != null && AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state != 1 &&
                AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state != 2)
            {
                int value = AccelerateManager.GetInstance().CurReceoveRewards.rewards;
                EffectsManager.GetInstance().PlayFlyEggOrCoin(energyFlyObj.transform.position, true, () => {
                    PlayCoinNumTextJumpAnimation(value, () => { });
                    EffectsManager.GetInstance().PlayAddCoinTextEffect(value);
                });
                //收获静态金币特效
                EffectsManager.GetInstance().PlayAddCoinTextEffect(receiveScroll.gameObject.transform, AccelerateManager.GetInstance().CurReceoveRewards.rewards);
            }

            // Prepares the reward for the next bar.
            AccelerateManager.GetInstance().InitPopupReward(false);

            //收码
            MySentManager.GetInstance().reportAppLog("complete_manualAcc");

        }

        // Any tap that reaches here restarts the 60 second idle timer and hides the hand.
        SetTimeDown();
    }
    /// <summary>
    /// Called every second. The hint hand shows once 60 ticks pass with no reset, and stays hidden
    /// for good once cur_receive_count exceeds the number of finger_tap entries.
    /// </summary>
    private void StartTimeDown() {
        // Without config or finger_tap entries the timer does not count at all.
        if (GameManager.GetInstance().GetGameData().config != null && GameManager.GetInstance().GetGameData().finger_tap != null && GameManager.GetInstance().GetGameData().finger_tap.Count > 0)
        {
            if (GameManager.GetInstance().GetGameData().data.cur_receive_count > GameManager.GetInstance().GetGameData().finger_tap.Count)
            {//手动加速领取的次数已超过炸弹球出现的次数
                hand.SetActive(false);
                return;
            }
            downtime--;
            if(downtime <= 0)
            {
                hand.SetActive(true);
            }
        }
    }
    private void SetTimeDown() {
        downtime = 60;
        hand.SetActive(false);
    }

    /// <summary>
    /// Ends a round: shows the remaining-star bonus, clears the stars, animates the bonus into the
    /// score, then advances or replays the level.
    /// </summary>
    private void NoObjEliminate(object obj) {
        int starLeaveNum = GameManager.GetInstance().HaveStar();
        int getsorce = 0;
        if (starLeaveNum < 10)
        {
            endLeaveLab.text = "剩余";
            endLeaveNumLab.text = starLeaveNum.ToString();

            // Bonus is 2000 minus 20 per star squared: 0 stars gives 2000, 3 gives 1820, 9 gives
            // 380; 10 or more gives 0.
            getsorce = 2000 - starLeaveNum * 20 * starLeaveNum;

            rewardLab.text = "奖励";
            rewardNumLab.text = getsorce.ToString();
        }
        else {
            endLeaveLab.text = "剩余";
            endLeaveNumLab.text = starLeaveNum.ToString();

            getsorce = 0;

            rewardLab.text = "奖励";
            rewardNumLab.text = getsorce.ToString();
        }

        // The banner slides to x = 0 in one second, then slides out to -1080 and is parked at 1080
        // for the next round.
        LeanTween.moveX(endReward, 0, 1).setOnComplete(() =>
        {

            LeanTween.moveX(endReward, -1080, 1).setOnComplete(() =>
            {
                endReward.GetComponent<RectTransform>().anchoredPosition = new Vector2(1080, 0);               
            });

            AudioCtrl.GetInstance().PlayClearAudio();

            GameManager.GetInstance().DestoryStars();
            // Counts the score label up from its shown value by the bonus; the final score is then
            // read back from the label.
            JumpTextNum(curScoreText, Int32.Parse(curScoreText.text), getsorce, () => {
                GameManager.GetInstance().score = Int32.Parse(curScoreText.text);
                if (GameManager.GetInstance().score >= CacheDataMgr.GetInstance().GetInt("max_sorce", 0))
                {
                    CacheDataMgr.GetInstance().SetInt("max_sorce", GameManager.GetInstance().score);
                }

                // Reaching the level's target moves on and saves the level and score; otherwise
                // the score goes back to the cached cur_score, and the same level is replayed from
                // that score.
                if (GameManager.GetInstance().score >= LevelDataMgr.GetInstance().GetLevelScore(GameManager.GetInstance().lv))
                {
                    //当前关卡通关
                    GameManager.GetInstance().lv++;
                    CacheDataMgr.GetInstance().SetInt("cur_lv", GameManager.GetInstance().lv);
                    CacheDataMgr.GetInstance().SetInt("cur_score", GameManager.GetInstance().score);
                    // lv is boxed here to fit the InitMidData event signature.
                    InitMidData(GameManager.GetInstance().lv);

                    AudioCtrl.GetInstance().PlayWinAudio();
                }
                else
                {
                    Debug.Log("重新开始本关卡");
                    GameManager.GetInstance().score = CacheDataMgr.GetInstance().GetInt("cur_score", 0);
                    InitMidData(GameManager.GetInstance().lv);
                }
            });
        });
    }

    private void RefreshScore(object count) {

        // Score for clearing n stars is (10 + (n - 2) * 5) * n, so 2 stars give 20 and 5 give 125.
        int lineScore = (10 + ((int)count - 2) * 5) * (int)count;
        GameManager.GetInstance().score += lineScore;

        currentSelectTips.text = string.Format("{0} 星星 {1}", count, lineScore);
        curScoreText.text = GameManager.GetInstance().score.ToString();
        currentSelectTips.gameObject.SetActive(true);

        if (LeanTween.isTweening(currentSelectTips.gameObject))
        {
            LeanTween.cancel(currentSelectTips.gameObject);
        }
        currentSelectTips.color = new Color32(255, 255, 255, 255);
        // The tip is shown opaque and then fades out over one second, restarted on every clear.
        LeanTween.alphaText(currentSelectTips.rectTransform, 0, 1f);
    }

    /// <summary>
    /// Tweens the label from curNum to curNum + addNum over one second, writing the truncated value
    /// each frame, then runs action.
    /// </summary>
    private void JumpTextNum(Text text,int curNum,int addNum, Action action) {
        int otherNum = addNum + curNum;
        float time = 1f;
        // Stops any earlier count on the same label so two tweens never write it at once.
        LeanTween.cancel(text.gameObject);
        LeanTween.value(text.gameObject, (float f) => {
            text.text = ((int)f).ToString();
        }, curNum, otherNum, time).setOnComplete (() => { 
            if (action != null)
            {
                action();
            }
        });
    }
    /// <summary>
    /// Writes the level title, the target score from LevelDataMgr and the current score.
    /// </summary>
    public void InitLevelData(int lv) {
        curLvText.text = string.Format("第{0}关", lv);

        targetScoreText.text = LevelDataMgr.GetInstance().GetLevelScore(lv).ToString();
        curScoreText.text = GameManager.GetInstance().score.ToString();
    }
    public void InitMidData(object lv) {
        // lv arrives boxed from the event bus. The stars are only created after the level banner
        // has slid in and faded, and the banner is then parked off-screen at x = 1080, opaque
        // again, for the next use.
        InitLevelData((int)lv);

        // The ToString here comes from the boxed int, so it prints the level number.
        midLevelLab.text = string.Format("关卡{0}", lv.ToString());
        midTargetLab.text = string.Format("目标:{0}", LevelDataMgr.GetInstance().GetLevelScore((int)lv));
        LeanTween.moveX(midLabs, 0, 1).setOnComplete(()=> 
        { 
            LeanTween.alpha(midLabs, 0, 1).setOnComplete(()=> { 
                midLabs.GetComponent<RectTransform>().anchoredPosition = new Vector2(1080, 0);
                LeanTween.alpha(midLabs, 1, 0);
                GameManager.GetInstance().CreateStarList();    
            });
        });
    }

    private void OnClickPauseBtn() {
        // Setting timeScale to 0 stops everything driven by scaled time until it is set back.
        Time.timeScale = 0;//游戏暂停
    }

    /// <summary>
    /// Builds countdowns for the next bubbles in config.bubbles, starting at cur_bubble_count, at
    /// most one per slot; obj only matches the event signature.
    /// </summary>
    private void SetBubble(object obj = null) {
        bubbleList.Clear();
        int showBubbleCount = 0;
        // With 10 configured, cur_bubble_count 8 and 3 slots, 10 > 11 fails, so 2 entries get the
        // timers bubbles[8] and bubbles[9]; when none remain, the count is zero or less and no
        // entries are made.
        if (gameData.config.bubbles.Count > gameData.data.cur_bubble_count + bubbleArr.Length)
        {
            showBubbleCount = bubbleArr.Length;
        }
        else
        {
            showBubbleCount = gameData.config.bubbles.Count - gameData.data.cur_bubble_count;
        }
        for (int i = 0; i < showBubbleCount; i++)
        {
            if (gameData.data.cur_bubble_count >= gameData.config.bubbles.Count)
            {               
                break;
            }
            GameData.Bubble bubble = new GameData.Bubble();
            bubble.index = i;
            bubble.downtime = gameData.config.bubbles[gameData.data.cur_bubble_count + i];
            bubbleList.Add(bubble);
        }

        // The repeating RefreshBubbleTime of an earlier call is cancelled, so the timers tick once
        // per second however often the bubbles are reset.
        CancelInvoke("RefreshBubbleTime");
        InvokeRepeating("RefreshBubbleTime", 0f, 1f);

    }

    /// <summary>
    /// Called when a bubble is used; finds its slot, then either gives that slot a new countdown or
    /// drops its entry.
    /// </summary>
    public void SetBubbleTime(RandomRewardBtn obj) {
        for (int i = 0; i < bubbleArr.Length; i++)
        {
            if (obj == bubbleArr[i])
            {
                if (gameData.config.bubbles.Count >= gameData.data.cur_bubble_count + bubbleArr.Length)
                {
                    // The new countdown is read from config.bubbles at cur_bubble_count + 2.
                    bubbleList.Find(b => b.index == i).downtime = gameData.config.bubbles[gameData.data.cur_bubble_count + 2];
                }
                else
                {
                    //已到配置文件最后一个出现时间，不再出现新的红包球
                    bubbleList.Remove(bubbleList.Find(b => b.index == i));
                    // The entry is dropped when fewer than cur_bubble_count plus the slot count
                    // remain in config.
                    GameManager.GetInstance().FingerShowOrHide(false);
                }
            }
        }
    }

    /// <summary>
    /// Runs every second; while at least one slot is hidden, each countdown drops by one and any at
    /// zero or below shows its slot.
    /// </summary>
    private void RefreshBubbleTime()
    {
        if (!IsAllShowBubble())
        {
            if (gameData.config.bubbles.Count >= gameData.data.cur_bubble_count)
            {
                // Each entry drives the bubble of its slot index, so removing one moves no other.
                for (int i = 0; i < bubbleList.Count; i++)
                {
                    bubbleList[i].downtime -= 1;
                    if (bubbleList[i].downtime <= 0)
                    {
                        // In approve mode slots are never shown, though their countdowns still
                        // run.
                        if (!GameManager.GetInstance().isApprove) {
                            bubbleArr[bubbleList[i].index].gameObject.SetActive(true);
                        }                      
                    }
                }
            }
        }
    }
    /// <summary>
    /// 红色气球摆动动效
    /// </summary>
    private void BubblePlayAnimation()
    {
        
        // Every 2.5 seconds, repeating without end on this object, a randomly chosen slot sways;
        // Random.Range with ints excludes the upper bound, so the index is always valid.
        LeanTween.delayedCall(gameObject,2.5f,()=> {
            if (bubbleArr.Length > 0)
            {
                Constant.StartSwayAnimation(bubbleArr[UnityEngine.Random.Range(0, bubbleArr.Length)].gameObject);
            }
         
        }).setRepeat(-1);
    }
    /// <summary>
    /// 获取屏幕中正在显示的红包球的下标
    /// </summary>
    public int GetShowBubbleRedPacketIndex()
    {
        // Starting at the array length makes that value mean no bubble is shown: with 3 slots and
        // slot 1 active the result is 1, with none active it is 3.
        int count = bubbleArr.Length;
        for (int i = 0; i < bubbleArr.Length; i++)
        {
            if (bubbleArr[i].gameObject.activeSelf)//红包气泡在显示
            {
                count = i;
                break;
            }
        }
        return count;
    }
    /// <summary>
    /// True when every slot is active, and also for an empty array, which makes RefreshBubbleTime
    /// skip its countdowns.
    /// </summary>
    bool IsAllShowBubble() {
        bool flag = true;
        for (int i = 0; i < bubbleArr.Length; i++)
        {
            if (!bubbleArr[i].gameObject.activeSelf)
            {
                flag = false;
                break;
            }
        }
        return flag;
    }
    /// <summary>
    /// 播放红包数字变化动画
    /// </summary>
    public void PlayCoinNumTextJumpAnimation(int addNum, Action onComplete = null) {
        // The label must hold a plain integer, or int.Parse throws.
        NumTextJumpAnimation(redMoneyText, int.Parse(redMoneyText.text), addNum, onComplete);
    }

    /// <summary>
    /// 金额增加数字跳动
    /// </summary>
    public void NumTextJumpAnimation(Text tempText, decimal lastNum, decimal addNum, Action onComplete = null)
    {
        decimal otherNum = addNum + lastNum;
        // The bounce count is addNum truncated and capped at 10: adding 50 gives 10 bounces of 0.1
        // seconds, adding 4 gives 4 bounces of 0.25 seconds.
        int loopTimes = (int)addNum;
        if (loopTimes > 10)
        {
            loopTimes = 10;
        }
        float time = 1f;
        // unitStr is appended to every value written to the label.
        string unitStr = "";
        LeanTween.cancel(tempText.gameObject);
        LeanTween.value(tempText.gameObject, (float f) => {
            tempText.text = ((int)f).ToString() + unitStr;
        }, (float)lastNum, (float)otherNum, time).setOnComplete(() =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });

        Vector3 tempV = tempText.transform.localPosition;
        // Zeroing y makes the bounce go to local y = 8 and the final restore land on y = 0,
        // whatever the label's starting height.
        tempV.y = 0f;
        //跳动指定次数后停止跳动，还原坐标
        LeanTweenExt.LeanMoveLocalY(tempText.gameObject, tempV.y + 8f, time / loopTimes).setRepeat(loopTimes).setOnComplete(() =>
        {  
            tempText.transform.localPosition = tempV;
        });

    }
}
