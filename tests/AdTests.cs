using System;
using System.Linq;
using System.Text.Json.Nodes;
using AnyThinkAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 9 to 14: rewarded, interstitial, feed and full-screen ads, the eCPM tiering and the ad
/// events, signed in against the server stand-in.
/// </summary>
public class AdTests
{
    private static AdController Ads
    {
        get { return AdController.GetInstance(); }
    }

    private static JSONObject Pos(string pos)
    {
        JSONObject data = new JSONObject();
        data.AddField("pos", pos);
        return data;
    }

    /// <summary>
    /// Counts entries in ATSDKAPI.shownAds by type string; these tests use "rewarded",
    /// "interstitial", "native" and "fullvideo".
    /// </summary>
    private static int Shown(string type)
    {
        return ATSDKAPI.shownAds.Count(ad => ad.Type == type);
    }

    /// <summary>
    /// ToArray copies the list inside the same lock as GameServer.Sync, so later appends cannot
    /// change the array being read.
    /// </summary>
    private static JsonObject[] Posted(System.Collections.Generic.List<JsonObject> list)
    {
        lock (GameServer.Sync)
        {
            return list.ToArray();
        }
    }

    [Fact]
    public void ARewardedVideoWithAPositionPlaysPostsTheRewardAndCompletes()
    {
        Game.SignIn(approve: false);
        // The count before the play is the index of the first new reward post, read further down
        // as Posted(...)[rewards].
        int rewards = Posted(GameServer.Rewards).Length;
        JSONObject result = null;

        MySentManager.GetInstance().ADVideo(Pos("bubble"), res => result = res, err => throw new Exception(err));
        FrameDriver.Run(0.5f);

        Assert.Equal(1, Shown("rewarded"));
        Assert.Equal("huawei", ATSDKAPI.Channel);
        Assert.Equal(100, result["reward"].ToInt());
        Assert.Equal(1, Game.Data.data.cur_ad_count);
        JsonObject posted = Posted(GameServer.Rewards)[rewards];
        Assert.Equal("bubble", posted["pos"].ToString());
        Assert.Equal("b_stub_reward", posted["slot_id"].ToString());
        // Ad events with ad_type 1 carry the rewarded slot (see the table in the last test); the
        // reward post's trans_uuid must equal the trace_id of the latest one.
        JsonObject view = Posted(GameServer.AdEvents).Last(e => e["ad_type"].GetValue<int>() == 1);
        Assert.Equal(view["trace_id"].ToString(), posted["trans_uuid"].ToString());
        Assert.True(Ads.rewardAd.AdvPlaIsRead());
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void TheOnlineRewardButtonLoadsThenPlaysWithoutAPost()
    {
        Game.SignIn();
        int rewards = Posted(GameServer.Rewards).Length;

        // The first click, with no video loaded, is expected only to show the loading toast; the
        // second click, after a second of frames, plays it.
        Program.Run(new[] { "click", "Canvas/MainUI/onlineRewardBtn" });
        Assert.Equal("加载视频中", Game.Toast);
        Assert.Equal(0, Shown("rewarded"));
        FrameDriver.Run(1f);
        Program.Run(new[] { "click", "Canvas/MainUI/onlineRewardBtn" });
        FrameDriver.Run(2f);

        Assert.Equal(1, Shown("rewarded"));
        Assert.Equal(1, Game.Data.data.cur_ad_count);
        // An unchanged count means this button's play sends no reward post, unlike ADVideo with a
        // position.
        Assert.Equal(rewards, Posted(GameServer.Rewards).Length);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void OverTheDailyCapOrInTheCooldownNoVideoPlays()
    {
        Game.SignIn();
        string failed = null;
        // A count of 10 is expected to hit the daily cap: the fail callback and the toast both
        // receive the cap message.
        Game.Data.data.cur_ad_count = 10;

        MySentManager.GetInstance().ADVideo(Pos("bubble"), null, err => failed = err);
        Assert.Equal("视频观看已达上限，请明天再播！", failed);
        Assert.Equal("视频观看已达上限，请明天再播！", Game.Toast);

        Game.Data.data.cur_ad_count = 9;
        // A cooldown of 5 is set and one frame runs, so the toast is expected to show 4 s left;
        // 1.5 s later it shows 3 s, and 4 s after that downTime is 0.
        GameManager.GetInstance().SetDownTime(5);
        GameManager.GetInstance().StartDownTime();
        FrameDriver.Step();
        MySentManager.GetInstance().ADVideo(Pos("bubble"), null, err => failed = err);
        Assert.Equal("视频未看", failed);
        Assert.Equal("广告播放过于频繁，请稍后4s后再试", Game.Toast);
        FrameDriver.Run(1.5f);
        MySentManager.GetInstance().ADVideo(Pos("bubble"), null, err => failed = err);
        Assert.Equal("广告播放过于频繁，请稍后3s后再试", Game.Toast);

        FrameDriver.Run(4f);
        Assert.Equal(0, GameManager.GetInstance().downTime);
        MySentManager.GetInstance().ADVideo(Pos("bubble"), null, err => failed = err);
        Assert.Equal("加载视频中", Game.Toast);
        // After the cooldown the call gets through to loading, but nothing is shown yet because no
        // video was loaded.
        Assert.Equal(0, Shown("rewarded"));
    }

    [Fact]
    public void AFailedRewardPostReachesTheFailCallback()
    {
        Game.SignIn(approve: false);
        string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        string failed = null;
        bool completed = false;
        // Pointing GAME_SERVER_URL at a missing path makes the reward post fail after the video
        // has played. The finally block restores the variable even if the run throws, so later
        // requests reach the server again.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url + "missing/");
        try
        {
            MySentManager.GetInstance().ADVideo(Pos("bubble"), res => completed = true, err => failed = err);
            FrameDriver.Run(0.5f);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        }

        Assert.Equal(1, Shown("rewarded"));
        Assert.Equal("视频未看", failed);
        Assert.False(completed);
    }

    [Fact]
    public void AnInterstitialShowsAfterItsDelayRunsTheActionAndReloads()
    {
        Game.SignIn(approve: false);
        bool closed = false;

        GameCtrl.GetInstance().CheckShowInsterAD("receive", () => closed = true);
        // At 0.15 s the interstitial's delay has not run out; by 0.65 s it has shown, closed and
        // run the action.
        FrameDriver.Run(0.15f);
        Assert.Equal(0, Shown("interstitial"));
        FrameDriver.Run(0.5f);
        Assert.Equal(1, Shown("interstitial"));
        Assert.True(closed);
        Assert.True(Ads.interAd.AdvPlaIsRead());

        GameCtrl.GetInstance().CheckShowInsterAD("receive", () => closed = false);
        // Hiding before the delay ends cancels the show: the count stays at 1, and closed stays
        // true because the second action never ran.
        GameCtrl.GetInstance().HideInsterAd();
        FrameDriver.Run(1f);
        Assert.Equal(1, Shown("interstitial"));
        Assert.True(closed);

        // With show_instl true, the interstitial is registered for "level_end"; emitting
        // PLAY_INSTER_AD then shows a second one within 0.2 s.
        GameCtrl.CheckAddListenerInsterAD(new JSONObject("{\"show_instl\":true}"), "level_end");
        EventBus.GetInstance().Emit(EventDef.PLAY_INSTER_AD, null);
        FrameDriver.Run(0.2f);
        Assert.Equal(2, Shown("interstitial"));
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void AnInterstitialClosingOverTheReceiveDialogBringsBackTheFeedAd()
    {
        Game.SignIn(approve: false);

        GameCtrl.GetInstance().OpenReceiveUI("5", false);
        FrameDriver.Run(1f);

        Assert.Equal(1, Shown("interstitial"));
        Assert.Equal(1, Shown("native"));
        Assert.NotNull(ATNativeAd.Instance.RenderedView("b_stub_flow"));
    }

    [Fact]
    public void TheFeedAdRendersAtItsLayoutAndItsCloseButtonRemovesIt()
    {
        Game.SignIn(approve: false);

        MySentManager.GetInstance().ShowFlowAd();

        ATNativeItemProperty box = ATNativeAd.Instance.RenderedView("b_stub_flow").config.parentProperty;
        // The native ad's parent box is expected at x 0, y 1191, with a size of 1080 by 729; the
        // close button sits at local (515, -235).
        Assert.Equal((0, 1191, 1080, 729), (box.x, box.y, box.width, box.height));
        Button close = GameManager.GetInstance().flowCloseBtn;
        Assert.True(close.gameObject.activeSelf);
        Assert.Equal(new Vector3(515, -235, 0), close.transform.localPosition);
        FrameDriver.Run(0.1f);
        Assert.True(Ads.flowAd.AdvPlaIsRead());

        // An empty string from Program.Run is what this test accepts as a clean click.
        Assert.Equal("", Program.Run(new[] { "click", "Canvas/flowCloseBtn" }));

        Assert.Null(ATNativeAd.Instance.RenderedView("b_stub_flow"));
        Assert.False(close.gameObject.activeSelf);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void AFullScreenVideoLoadsOnDemandShowsCompletesAndReloads()
    {
        Game.SignIn();
        int completed = 0;

        // The first call only starts a load: after one frame nothing has been shown, but the ad
        // reports ready; the second call shows it.
        MySentManager.GetInstance().ShowFullVideoAd(new JSONObject(), () => completed++);
        FrameDriver.Step();
        Assert.Equal(0, Shown("fullvideo"));
        Assert.True(Ads.fullScreenAd.AdvPlaIsRead());
        MySentManager.GetInstance().ShowFullVideoAd(new JSONObject(), () => completed++);
        FrameDriver.Run(0.2f);

        Assert.Equal(1, Shown("fullvideo"));
        Assert.Equal(1, completed);
        Assert.True(Ads.fullScreenAd.AdvPlaIsRead());

        // Shown with no callback, its close reloads too.
        Ads.ShowFullScreenAd();
        FrameDriver.Run(0.2f);
        Assert.Equal(2, Shown("fullvideo"));
        Assert.True(Ads.fullScreenAd.AdvPlaIsRead());
        Assert.Equal(0, Game.Errors);
    }

    /// <summary>
    /// Loads one rewarded ad, runs a single frame, and returns the price of the ad source now held.
    /// That price shows which tier group the load asked for; it is 0 when there is no strategy.
    /// </summary>
    private static double NextRewardGroup()
    {
        Ads.rewardAd.loadRewardAd();
        FrameDriver.Step();
        return Ads.rewardAd.checkAdStatus().adsource_price;
    }

    [Fact]
    public void EachLoadSendsTheGroupOfItsTier()
    {
        Game.SignIn();
        Assert.NotNull(EcpmDataMgr.instance.rewardJson);

        // reward.json: levels 1000,500,300,200,180,...; start at position 3. A fill records its
        // price, and the next load steps up from it: two positions once a request is counted.
        Assert.Equal(300, NextRewardGroup());
        Assert.Equal(1000, NextRewardGroup());
        ATSDKAPI.fillsEnabled = false;
        // With fills off, the ad at 1000 is not filled, and each later load steps one level down:
        // 500, then 300.
        Assert.Equal(1000, NextRewardGroup());
        Assert.Equal(500, NextRewardGroup());
        Assert.Equal(300, NextRewardGroup());
        // Back-dates the stored last-request time by 601000 from the current timestamp; after
        // that, the expected groups restart at 500 rather than going on down from 300.
        SharedPreUtils.GetInstance().putstring("last_request_time_key_reward", (Constant.GetTimeStamp(true) - 601000).ToString());
        Assert.Equal(500, NextRewardGroup());
        Assert.Equal(300, NextRewardGroup());
        ATSDKAPI.fillsEnabled = true;
        // A fill at 200 (level 4) makes the next load step up two levels, to level 2: 500.
        Assert.Equal(200, NextRewardGroup());
        Assert.Equal(500, NextRewardGroup());

        // The interstitial keeps its own tier (instl.json starts at position 3: 200).
        Ads.interAd.LoadInterAd();
        FrameDriver.Step();
        Ads.ShowInterAd();
        Assert.Equal(200, ATSDKAPI.shownAds.Last().Price);
    }

    [Fact]
    public void ANewDayStartsTheTierAgainAndNoStrategySendsNoGroup()
    {
        Game.SignIn();
        Assert.Equal(300, NextRewardGroup());
        Assert.Equal(1000, NextRewardGroup());
        // Back-dates the stored day marker by 86400000 from the current timestamp; the tier is
        // then expected to start again at 300, as right after sign-in.
        SharedPreUtils.GetInstance().putstring("diff_day_key_reward", (Constant.GetTimeStamp(true) - 86400000L).ToString());
        Assert.Equal(300, NextRewardGroup());

        Game.SignIn();
        // A new sign-in followed by a null rewardJson leaves no strategy, so each load returns
        // price 0.
        EcpmDataMgr.instance.rewardJson = null;
        Assert.Equal(0, NextRewardGroup());
        Assert.Equal(0, NextRewardGroup());
    }

    [Fact]
    public void EachViewAndClickPostsAnAdEventWithItsTraceId()
    {
        Game.SignIn(approve: false);
        // With user clicks on, each shown ad is expected to post both a view event and a click
        // event.
        ATSDKAPI.userClicks = true;
        int before = Posted(GameServer.AdEvents).Length;

        MySentManager.GetInstance().ADVideo(Pos("bubble"));
        FrameDriver.Run(0.5f);
        string rewardTrace = Posted(GameServer.Rewards).Last()["trans_uuid"].ToString();
        GameCtrl.GetInstance().CheckShowInsterAD("receive");
        FrameDriver.Run(0.6f);
        MySentManager.GetInstance().ShowFullVideoAd(new JSONObject());
        MySentManager.GetInstance().ShowFlowAd();
        FrameDriver.Run(0.2f);

        JsonObject[] events = Posted(GameServer.AdEvents).Skip(before).ToArray();
        // Each tuple gives the expected ad_type code, slot and ecpm. 300 and 200 are the first
        // groups of the reward and interstitial tiers, and the full-screen and feed ads carry 0.
        foreach ((int type, string slot, int ecpm) in new[] { (1, "b_stub_reward", 300), (4, "b_stub_instl", 200), (5, "b_stub_fullvideo", 0), (6, "b_stub_flow", 0) })
        {
            JsonObject[] ofType = events.Where(e => e["ad_type"].GetValue<int>() == type).ToArray();
            // Sorting puts "click" before "view", so this requires exactly one event of each kind
            // per ad type.
            Assert.Equal(new[] { "click", "view" }, ofType.Select(e => e["evt_type"].ToString()).OrderBy(t => t));
            Assert.All(ofType, e => Assert.Equal(slot, e["slotid"].ToString()));
            Assert.All(ofType, e => Assert.Equal("Topon", e["platform"].ToString()));
            Assert.All(ofType, e => Assert.Equal(ecpm, e["ecpm"].GetValue<int>()));
            Assert.All(ofType, e => Assert.False(string.IsNullOrEmpty(e["trace_id"].ToString())));
        }
        Assert.All(events.Where(e => e["ad_type"].GetValue<int>() == 1), e => Assert.Equal(rewardTrace, e["trace_id"].ToString()));
        Assert.Equal(0, Game.Errors);
    }
}
