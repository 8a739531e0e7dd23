/*
 * Drives the main screen's reward flows through clicks on scene paths and frame time: the receive
 * button's tap bar, the tips popup, bubble red packets, the receive dialog and the real-name form.
 * Most cases sign in with approve false, since outside review mode bubbles show and rewards pay
 * differently. Game.Data's finger_tap table and the manual_random_value pref are changed before
 * the calls that read them, so setup, InitPopupReward and taps must come in that order. Rewards
 * claimed through videos are checked on GameServer's recorded rewards.
 */
using System.Linq;
using AnyThinkAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 15 to 19: the energy tap, the tips popup, red packets, the receive dialog and the
/// real-name form.
/// </summary>
public class RewardTests
{
    /// <summary>
    /// Program.Run returns an empty string for a click that went through; any other output, such as
    /// not clickable, fails the case here.
    /// </summary>
    private static void Click(string path)
    {
        Assert.Equal("", Program.Run(new[] { "click", path }));
    }

    private static void Tap(int times)
    {
        // The receive button takes clicks back to back, so taps run with no frames between them.
        for (int i = 0; i < times; i++)
        {
            Click("Canvas/MainUI/clickToReceiveBtn");
        }
    }

    private static string LastRewardPos()
    {
        // The server's reward list is read under GameServer.Sync, the same lock the server holds.
        lock (GameServer.Sync)
        {
            return GameServer.Rewards.Last()["pos"].ToString();
        }
    }

    [Fact]
    public void TappingTheReceiveButtonFillsTheBarAndClaimsTheRewards()
    {
        Game.SignIn();
        AccelerateManager acc = AccelerateManager.GetInstance();
        // finger_tap[0] is 8 with state 1 (weight 100), finger_tap[1] 5-10 with state 2.
        Assert.Equal(1, acc.CurReceoveRewards.acc_tips_state);

        // Each tap adds 1/6 to the bar and spawns five Energy balls: three taps give 0.5 and
        // fifteen balls.
        Tap(3);
        Assert.Equal(0.5f, Game.Main.receiveScroll.size);
        Assert.True(Game.Main.receiveScroll.gameObject.activeSelf);
        Assert.Equal(15, GameCtrl.GetInstance().canvas.GetComponentsInChildren<Energy>(true).Length);
        // The sixth tap fills the bar, which resets it to 0, counts one receive, moves to
        // finger_tap[1] with state 2, and stores 6 as manual_random_value.
        Tap(3);
        Assert.Equal(0f, Game.Main.receiveScroll.size);
        Assert.Equal(1, Game.Data.data.cur_receive_count);
        Assert.Equal(2, acc.CurReceoveRewards.acc_tips_state);
        Assert.Equal(6, PlayerPrefs.GetInt("manual_random_value"));

        // In review mode the second entry's reward, paid after six more taps and 2 s, reaches both
        // total_packet and the money text, and the receive count becomes 2.
        int reward = acc.CurReceoveRewards.rewards;
        Tap(6);
        FrameDriver.Run(2f);
        Assert.Equal(reward, Game.Data.data.total_packet);
        Assert.Equal(reward.ToString(), Game.Main.redMoneyText.text);
        Assert.Equal(2, Game.Data.data.cur_receive_count);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void TheTapThresholdFollowsTheRewardStateAndTheFullBarClaimsStateZero()
    {
        Game.SignIn(approve: false);
        // Entry 1 gets state 0 and reward 7 before the first bar fills, so the claim that follows
        // uses them.
        Game.Data.finger_tap[1].acc_tips_state = 0;
        Game.Data.finger_tap[1].rewards = 7;
        Tap(6);
        // After the first full bar the stored threshold lies in 2..5.
        int threshold = PlayerPrefs.GetInt("manual_random_value");
        Assert.InRange(threshold, 2, 5);

        // Reaching the threshold with state 0 opens no tips popup.
        Tap(threshold);
        Assert.False(GameCtrl.GetInstance().accelerateTipsUI.activeSelf);
        // The rest of the six taps fill the bar; outside review mode the 7 shows in the money text
        // while total_packet stays 0.
        Tap(6 - threshold);
        FrameDriver.Run(2f);
        Assert.Equal("7", Game.Main.redMoneyText.text);
        Assert.Equal(0, Game.Data.data.total_packet);

        // State 3 at the threshold plays an interstitial and leaves the bar as it is.
        Game.Data.finger_tap[2].acc_tips_state = 3;
        // InitPopupReward re-reads the changed table; the threshold is then set straight to 2 so
        // two taps reach it.
        acc().InitPopupReward(false);
        acc().manual_random_value = 2;
        Tap(2);
        FrameDriver.Step();
        Assert.Contains(ATSDKAPI.shownAds, ad => ad.Type == "interstitial");
        Assert.Equal(2 / 6f, Game.Main.receiveScroll.size);
    }

    private static AccelerateManager acc()
    {
        return AccelerateManager.GetInstance();
    }

    [Fact]
    public void TheHandHintShowsAfterAMinuteWithoutATap()
    {
        Game.SignIn();
        // At 50 s without a tap the hand is hidden and by 62 s it shows, so the delay falls
        // between the two; one tap hides it again.
        FrameDriver.Run(50f);
        Assert.False(Game.Main.hand.activeSelf);
        FrameDriver.Run(12f);
        Assert.True(Game.Main.hand.activeSelf);

        Tap(1);
        Assert.False(Game.Main.hand.activeSelf);
    }

    [Fact]
    public void TheTipsPopupOpensByStateAndItsButtonsCloseItWithTheFeedAd()
    {
        Game.SignIn(approve: false);
        GameCtrl ctrl = GameCtrl.GetInstance();
        AccelerateTipsUI tips = ctrl.accelerateTipsUI.GetComponent<AccelerateTipsUI>();

        // State 0 opens nothing; state 4 opens no popup either but shows an interstitial after a
        // frame.
        ctrl.OpenAccelerateTipsUI(new ReceiveRewards { acc_tips_state = 0 });
        Assert.False(ctrl.accelerateTipsUI.activeSelf);
        ctrl.OpenAccelerateTipsUI(new ReceiveRewards { acc_tips_state = 4 });
        FrameDriver.Step();
        Assert.False(ctrl.accelerateTipsUI.activeSelf);
        Assert.Contains(ATSDKAPI.shownAds, ad => ad.Type == "interstitial");

        // State 1 shows the red-packet layout with the reward as text and renders the native ad
        // view.
        ctrl.OpenAccelerateTipsUI(new ReceiveRewards { acc_tips_state = 1, rewards = 8 });
        FrameDriver.Step();
        Assert.True(ctrl.accelerateTipsUI.activeSelf);
        Assert.True(tips.redOrProObj.activeSelf);
        Assert.False(tips.tipObj.activeSelf);
        Assert.Equal("8", tips.tipsTypeValueText.text);
        Assert.NotNull(ATNativeAd.Instance.RenderedView("b_stub_flow"));
        // Confirming closes the popup and removes that ad view with it.
        Click("Canvas/AccelerateTipsUI/sureGetBtn");
        Assert.False(ctrl.accelerateTipsUI.activeSelf);
        Assert.Null(ATNativeAd.Instance.RenderedView("b_stub_flow"));

        // The layout follows the current tap reward: state 2 (acceleration) shows the tip.
        Game.Data.finger_tap[0].acc_tips_state = 2;
        // The state comes from the current tap entry, not from the argument, so InitPopupReward
        // has to run after finger_tap changes.
        acc().InitPopupReward(true);
        ctrl.OpenAccelerateTipsUI(new ReceiveRewards { acc_tips_state = 1, rewards = 9 });
        Assert.True(tips.tipObj.activeSelf);
        Assert.False(tips.redOrProObj.activeSelf);
        Click("Canvas/AccelerateTipsUI/sureBtn");

        // State 0 shows the tip sprite too.
        Game.Data.finger_tap[0].acc_tips_state = 0;
        acc().InitPopupReward(true);
        FrameDriver.Run(0.5f);
        ctrl.OpenAccelerateTipsUI(new ReceiveRewards { acc_tips_state = 1, rewards = 9 });
        Assert.True(tips.tipObj.activeSelf);
        Assert.False(tips.redOrProObj.activeSelf);
        // With entry state 0 the content image takes the second sprite of contentSp.
        Assert.Same(tips.contentSp[1], tips.contentImg.sprite);
        Click("Canvas/AccelerateTipsUI/sureBtn");
        Assert.False(ctrl.accelerateTipsUI.activeSelf);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ABubbleShowsOnItsTimeAndItsRedPacketRewardsAndCloses()
    {
        Game.SignIn(approve: false);
        GameObject bubble = Game.Main.bubbleArr[0].gameObject;
        GameObject packet = GameCtrl.GetInstance().redPacketUI;
        // After 4 s the first bubble shows and the second doesn't yet.
        FrameDriver.Run(4f);
        Assert.True(bubble.activeSelf);
        Assert.False(Game.Main.bubbleArr[1].gameObject.activeSelf);

        // Its button opens the red packet with the third title sprite, the same index used for
        // position 3 in OpenRedPacketUI below.
        Click("Canvas/MainUI/bubbleParent/bubbleArr0/randomRewardBtn");
        Assert.True(packet.activeSelf);
        RedPacketUI ui = packet.GetComponent<RedPacketUI>();
        Assert.Same(ui.titleSpriteArr[2], ui.titleImg.sprite);
        // Taking it makes the server record pos bubble, closes the packet and the bubble, and
        // counts one bubble.
        Click("Canvas/RedPacketUI/getBtn");
        FrameDriver.Run(1f);

        Assert.Equal("bubble", LastRewardPos());
        Assert.False(packet.activeSelf);
        Assert.False(bubble.activeSelf);
        Assert.Equal(1, Game.Data.data.cur_bubble_count);
        // A taken bubble does not return in the next 50 s.
        FrameDriver.Run(50f);
        Assert.False(bubble.activeSelf);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void InReviewModeBubblesStayHidden()
    {
        Game.SignIn();
        FrameDriver.Run(12f);
        Assert.All(Game.Main.bubbleArr, b => Assert.False(b.gameObject.activeSelf));
        // In review mode the whole bubble parent stays hidden, not only the bubbles.
        Assert.False(Game.Main.bubbleParent.activeSelf);
    }

    [Fact]
    public void BubblesLeftAreCountedAgainstTheConfig()
    {
        // Prefs set before a SignIn that keeps them: today's last_login_time with a count of 3;
        // the final count of 5 shows the 3 was kept.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("last_login_time", System.DateTime.Now.ToString("yyyy:MM:dd"));
        PlayerPrefs.SetInt("cur_bubble_count", 3);
        Game.SignIn(keepPrefs: true, approve: false);

        // config.bubbles is 5,10,30,60,120: two are left, after 60 and 120 seconds.
        FrameDriver.Run(55f);
        Assert.False(Game.Main.bubbleArr[0].gameObject.activeSelf);
        FrameDriver.Run(6f);
        Assert.True(Game.Main.bubbleArr[0].gameObject.activeSelf);
        Assert.False(Game.Main.bubbleArr[1].gameObject.activeSelf);
        FrameDriver.Run(60f);
        Assert.True(Game.Main.bubbleArr[1].gameObject.activeSelf);
        Assert.False(Game.Main.bubbleArr[2].gameObject.activeSelf);

        // Those were the last two: each bubble taken stays gone, and the other keeps its slot.
        for (int i = 0; i < 2; i++)
        {
            // Each bubble is taken from its own slot: after the first, slot 1 still shows; after
            // the second, neither does.
            Click("Canvas/MainUI/bubbleParent/bubbleArr" + i + "/randomRewardBtn");
            Click("Canvas/RedPacketUI/getBtn");
            FrameDriver.Run(2f);
            Assert.False(Game.Main.bubbleArr[0].gameObject.activeSelf);
            Assert.Equal(i == 0, Game.Main.bubbleArr[1].gameObject.activeSelf);
        }
        // Three taken before the start plus the two here gives 5, the length of the bubbles
        // config.
        Assert.Equal(5, Game.Data.data.cur_bubble_count);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ResettingTheBubblesStartsTheirTimesOnceMore()
    {
        Game.SignIn(approve: false);
        // The reset is emitted twice to check that repeated resets don't stack timers.
        EventBus.GetInstance().Emit("--reset-redpacket-time--", null);
        EventBus.GetInstance().Emit("--reset-redpacket-time--", null);

        // config.bubbles starts 5,10: one tick a second, however many resets.
        FrameDriver.Run(2f);
        // At 2 s nothing shows, so the timer didn't run faster; by 5.5 s the 5-second bubble shows
        // and the 10-second one doesn't.
        Assert.False(Game.Main.bubbleArr[0].gameObject.activeSelf);
        FrameDriver.Run(3.5f);
        Assert.True(Game.Main.bubbleArr[0].gameObject.activeSelf);
        Assert.False(Game.Main.bubbleArr[1].gameObject.activeSelf);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void EachRedPacketAsksForTheVideoOfItsPositionAndGivingUpCloses()
    {
        Game.SignIn(approve: false);
        GameCtrl ctrl = GameCtrl.GetInstance();
        // Index 1 to 3 maps to the video position the server records, and each callback runs once
        // the video ends.
        string[] positions = { "login", "windfall", "bubble" };
        for (int index = 1; index <= 3; index++)
        {
            bool ran = false;
            ctrl.OpenRedPacketUI(index, () => ran = true);
            FrameDriver.Step();
            Click("Canvas/RedPacketUI/getBtn");
            FrameDriver.Run(1f);
            Assert.Equal(positions[index - 1], LastRewardPos());
            Assert.True(ran);
        }

        // Opened with Params, the packet closes on give-up; taken, it records pos surprise,
        // exactly one parttake_surpurse event and the isParttakeSurpurse flag.
        ctrl.OpenRedPacketUI(Params.GetParamsInstance());
        Click("Canvas/RedPacketUI/giveupBtn");
        Assert.False(ctrl.redPacketUI.activeSelf);
        ctrl.OpenRedPacketUI(Params.GetParamsInstance());
        Click("Canvas/RedPacketUI/getBtn");
        FrameDriver.Run(1f);
        Assert.Equal("surprise", LastRewardPos());
        Assert.Single(TalkingDataGA.events, e => e.Id == "parttake_surpurse");
        Assert.Equal(1, PlayerPrefs.GetInt("isParttakeSurpurse"));
    }

    [Fact]
    public void TheReceiveDialogShowsItsLayoutAndConfirmingAddsThePrice()
    {
        Game.SignIn(approve: false);
        GameCtrl ctrl = GameCtrl.GetInstance();
        ReceiveCompleteUI receive = ctrl.receiveCompleteUI.GetComponent<ReceiveCompleteUI>();
        // A feed ad is shown first so the ad count can be compared after confirming: confirming
        // shows no new ad and removes the rendered one.
        MySentManager.GetInstance().ShowFlowAd();
        int shown = ATSDKAPI.shownAds.Count;

        // With the extra flag the dialog shows the extra row, sits at y -660 with content 676
        // high; without it, the values are -539 and 624.
        ctrl.OpenReceiveUI("30", true);
        FrameDriver.Step();
        Assert.True(receive.extraObj.activeSelf);
        Assert.Equal("x 30", receive.textReceiveNum.text);
        Assert.Equal("x 30", receive.extraText.text);
        Assert.Equal(new Vector2(0, -660), receive.dlg.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(676, receive.content.GetComponent<RectTransform>().sizeDelta.y);
        Click("Canvas/ReceiveCompleteUI/sureBtn");
        FrameDriver.Run(1f);

        Assert.False(ctrl.receiveCompleteUI.activeSelf);
        Assert.Equal(30, Game.Data.data.total_packet);
        Assert.Equal(shown, ATSDKAPI.shownAds.Count);
        Assert.Null(ATNativeAd.Instance.RenderedView("b_stub_flow"));

        ctrl.OpenReceiveUI("12");
        Assert.Equal(Vector3.one, receive.dlg.transform.localScale);
        Assert.False(receive.extraObj.activeSelf);
        Assert.Equal("x 12", receive.textReceiveNum.text);
        Assert.Equal(new Vector2(0, -539), receive.dlg.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(624, receive.content.GetComponent<RectTransform>().sizeDelta.y);
        // MovePos places the dialog at y -960 when true and -480 when false.
        receive.MovePos(true);
        Assert.Equal(new Vector2(0, -960), receive.dlg.GetComponent<RectTransform>().anchoredPosition);
        receive.MovePos(false);
        Assert.Equal(new Vector2(0, -480), receive.dlg.GetComponent<RectTransform>().anchoredPosition);

        // The one-argument Init shows 50, and confirming adds the 50 shown.
        receive.Init("");
        Assert.Equal("50", receive.textReceiveNum.text);
        Click("Canvas/ReceiveCompleteUI/sureBtn");
        // 30 from the first confirm plus the 50 shown here gives 80.
        Assert.Equal(80, Game.Data.data.total_packet);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void TheRealNameFormChecksInOrderThenCloses()
    {
        Game.SignIn();
        Program.Run(new[] { "send", "GameCtrl", "OpenCerificationUI" });
        GameObject form = GameCtrl.GetInstance().certificationUI;
        // Each row holds a name, an id number and the expected toast; the checks run name empty,
        // name not Chinese, id empty, id malformed, and the form stays open after each.
        string[][] entries =
        {
            new[] { "", "", "姓名不可为空！！！" },
            new[] { "Tom", "", "姓名格式不正确！！！" },
            new[] { "张三", "", "身份证号码不可为空" },
            new[] { "张三", "12345", "身份证号码格式不正确！！！" },
        };
        foreach (string[] entry in entries)
        {
            Program.Run(new[] { "type", "Canvas/CertificationUI/nameInput", entry[0] });
            Program.Run(new[] { "type", "Canvas/CertificationUI/numInput", entry[1] });
            Click("Canvas/CertificationUI/agreeBtn");
            Assert.Equal(entry[2], Game.Toast);
            Assert.True(form.activeSelf);
        }

        // The last row's name stays in its field; with a valid id the form still shows its tips
        // and stays open until the toggle is on.
        Program.Run(new[] { "type", "Canvas/CertificationUI/numInput", "11010119900101123X" });
        Click("Canvas/CertificationUI/agreeBtn");
        Assert.True(form.GetComponent<CertificationUI>().tips.activeSelf);
        Assert.True(form.activeSelf);
        Program.Run(new[] { "toggle", "Canvas/CertificationUI/toggle", "on" });
        Click("Canvas/CertificationUI/agreeBtn");
        Assert.False(form.activeSelf);
        Assert.Equal(0, Game.Errors);
    }
}
