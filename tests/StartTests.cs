/*
 * These xUnit tests drive the game's start-up through the Game helper and FrameDriver, which
 * advances frames by simulated seconds. They then check PlayerPrefs, the GameServer player table
 * and the GameCtrl panels. Most tests begin with Game.SignIn, then send messages or clicks through
 * Program.Run. Every read of GameServer.Players happens inside a lock on GameServer.Sync. Many
 * tests end by requiring Game.Errors to be zero.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 3 to 8: start and sign-in, WeChat binding, toasts, the privacy policy, the panels and the
/// login screen.
/// </summary>
public class StartTests
{
    /// <summary>
    /// Fetched from the GameManager singleton on every access, so each assertion reads whatever
    /// game data is current at that moment, including after a later Game.Load.
    /// </summary>
    private static GameData Data
    {
        get { return GameManager.GetInstance().GetGameData(); }
    }

    /// <summary>
    /// Runs a "send" command naming a target object and method; an empty string is the only result
    /// accepted, so any output from Program.Run fails the test.
    /// </summary>
    private static void Send(string target, string method)
    {
        Assert.Equal("", Program.Run(new[] { "send", target, method }));
    }

    [Fact]
    public void AFirstStartRegistersLogsInLoadsTheConfigAndShowsLevelOne()
    {
        Game.SignIn();

        // The token stored in PlayerPrefs must be a key in the server's player table and must
        // equal Data.token, which ties client storage, server and game data together.
        string token = PlayerPrefs.GetString("token");
        lock (GameServer.Sync)
        {
            Assert.True(GameServer.Players.ContainsKey(token));
        }
        Assert.Equal(token, Data.token);
        Assert.Equal("huawei_001", Data.playerInfo.group);
        Assert.Equal(6, Data.config.egg_energy_click_times);
        Assert.Equal(6, Data.finger_tap.Count);
        Assert.InRange(Data.finger_tap[1].rewards, 5, 10);
        Assert.Equal(100, Data.wheel_term[0].upValue);
        Assert.Equal("b_stub_reward", AdUtils.GetAdSlotId(EnumClass.AdType.reward));
        Assert.Equal("https://update.example/app.apk", CoerceUpdate.DownLoadApkUrl);
        // A bar size of 1 means loading finished; the plain loading panel is then hidden while the
        // WeChat one stays up, since no binding has happened yet.
        Assert.Equal(1f, Game.Find("Canvas/LoadingUI/progress").GetComponent<Scrollbar>().size);
        Assert.False(GameCtrl.GetInstance().loadingUI.activeSelf);
        Assert.True(GameCtrl.GetInstance().wXLoadingUI.activeSelf);
        // The expected targets across these tests are 1000 for level 1, 3000 for level 2 and 6000
        // for level 3.
        Assert.Equal("第1关", Game.Main.curLvText.text);
        Assert.Equal("1000", Game.Main.targetScoreText.text);
        // Every cell of StarList must be non-null, so the whole board was filled.
        Assert.All(GameManager.GetInstance().StarList.Cast<Star>(), Assert.NotNull);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ASecondStartReusesTheTokenAndTheSavedLevel()
    {
        Game.SignIn();
        string token = PlayerPrefs.GetString("token");
        // keepPrefs: true on the second start keeps these prefs, so the saved token and level 3
        // must both be picked up.
        PlayerPrefs.SetInt("cur_lv", 3);
        int players;
        // The player count is taken before the second start; an equal count afterwards shows the
        // token was reused and nobody new was registered.
        lock (GameServer.Sync)
        {
            players = GameServer.Players.Count;
        }

        Game.SignIn(keepPrefs: true);

        Assert.Equal(token, Data.token);
        lock (GameServer.Sync)
        {
            Assert.Equal(players, GameServer.Players.Count);
        }
        Assert.Equal(3, GameManager.GetInstance().lv);
        Assert.Equal("第3关", Game.Main.curLvText.text);
        Assert.Equal("6000", Game.Main.targetScoreText.text);
    }

    [Fact]
    public void ARefusedLoginLeavesTheLoadingScreenUpAndLogsIt()
    {
        // An empty stored token makes the server refuse the login; GAME_DEBUG and the redirected
        // console let the test capture the log, and the finally block restores both so later tests
        // are unaffected.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("token", "");
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Environment.SetEnvironmentVariable("GAME_DEBUG", "1");
        Console.SetOut(log);
        try
        {
            Game.Load(keepPrefs: true);
            FrameDriver.Run(3f);
        }
        finally
        {
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("GAME_DEBUG", null);
        }

        // The log must show the server's NotLoggedIn code for user/login and the failure text; the
        // loading panel stays up, the main panel stays hidden and no config was stored.
        Assert.Contains("[server] user/login " + GameServer.NotLoggedIn, log.ToString());
        Assert.Contains("登录失败", log.ToString());
        Assert.True(GameCtrl.GetInstance().loadingUI.activeSelf);
        Assert.False(GameCtrl.GetInstance().mainUI.activeSelf);
        Assert.Null(Data.config);
    }

    [Fact]
    public void WeChatSignInBindsTheAccountAndALaterStartSkipsTheWxScreen()
    {
        Game.SignIn();

        // Half a second of frames is enough for the binding to finish before its results are
        // checked.
        Send("MySentManager", "LoginWX");
        FrameDriver.Run(0.5f);

        Assert.Equal(1, PlayerPrefs.GetInt("isbindwx"));
        Assert.False(GameCtrl.GetInstance().wXLoadingUI.activeSelf);
        Assert.StartsWith("玩家", Data.playerInfo.nickname);
        lock (GameServer.Sync)
        {
            Assert.NotNull(GameServer.Players[Data.token].wx_code);
        }
        // The bar after the binding ends without starting the game again.
        FrameDriver.Run(7f);
        // Counting inactive children too, the grid must hold exactly 100 stars after the bar runs
        // out.
        Assert.Equal(100, GameManager.GetInstance().starGrid.gameObject.GetComponentsInChildren<Star>(true).Length);
        Assert.Equal(0, Game.Errors);

        // isbindwx survives this reload, so the WeChat panel stays hidden and the normal loading
        // panel shows instead.
        Game.Load(keepPrefs: true);
        Assert.False(GameCtrl.GetInstance().wXLoadingUI.activeSelf);
        Assert.True(GameCtrl.GetInstance().loadingUI.activeSelf);
        FrameDriver.Run(0.5f);
        // After 0.5 s the bar must be part way, neither at its start nor finished.
        Assert.InRange(Game.Find("Canvas/LoadingUI/progress").GetComponent<Scrollbar>().size, 0.05f, 0.99f);
        // The login's bar and CloseLoading's both end; the board is made once.
        FrameDriver.Run(9f);
        Assert.Equal(100, GameManager.GetInstance().starGrid.gameObject.GetComponentsInChildren<Star>(true).Length);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void AWeChatSignInErrorSendsWxLoginFail()
    {
        Game.SignIn();
        bool failed = false;
        // The listener only records that the event fired; setting loginError makes the WeChat
        // sign-in report that error, and the finally block clears it for later tests.
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_FAIL, o => failed = true);
        UnityBridge.loginError = "用户取消";
        try
        {
            Send("MySentManager", "LoginWX");
        }
        finally
        {
            UnityBridge.loginError = null;
        }

        Assert.True(failed);
        // After the failure no binding is recorded and the WeChat panel remains open.
        Assert.Equal(0, PlayerPrefs.GetInt("isbindwx"));
        Assert.True(GameCtrl.GetInstance().wXLoadingUI.activeSelf);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void WxBindSuccessPrefersTheSavedRecordAndLogsIn()
    {
        Game.SignIn();

        // Two successes with different tokens, each followed by one frame; afterwards only the
        // first token and nickname are kept, and the server knows nothing of the second token.
        GameManager.GetInstance().WxBindSuccess(new JSONObject("{\"token\":\"saved-token\",\"nickname\":\"甲\"}"));
        FrameDriver.Step();
        GameManager.GetInstance().WxBindSuccess(new JSONObject("{\"token\":\"other-token\",\"nickname\":\"乙\"}"));
        FrameDriver.Step();

        Assert.Equal("saved-token", PlayerPrefs.GetString("token"));
        Assert.Equal("甲", Data.playerInfo.nickname);
        lock (GameServer.Sync)
        {
            Assert.True(GameServer.Players.ContainsKey("saved-token"));
            Assert.False(GameServer.Players.ContainsKey("other-token"));
        }
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ASecondToastReplacesTheFirstAndEachFadesAway()
    {
        Game.SignIn();
        GameObject canvas = GameCtrl.GetInstance().canvas;

        // A toast opened without a title keeps its title object hidden.
        GameCtrl.GetInstance().OpenToastUI("第一条");
        ToastUI first = Assert.Single(canvas.GetComponentsInChildren<ToastUI>(true));
        Assert.Equal("第一条", first.textContent.text);
        Assert.False(first.textTitle.gameObject.activeSelf);

        GameCtrl.GetInstance().OpenToastUI("第二条", "提示");
        ToastUI second = Assert.Single(canvas.GetComponentsInChildren<ToastUI>(true));
        // Unity's overloaded equality reports a destroyed object as null, so this shows the first
        // toast was destroyed when the second opened.
        Assert.True(first == null);
        Assert.Equal("第二条", second.textContent.text);
        Assert.Equal("提示", second.textTitle.text);
        Assert.True(second.textTitle.gameObject.activeSelf);

        // At 2.9 s the toast is still fully opaque; by 3.5 s in total it has been removed.
        FrameDriver.Run(2.9f);
        Assert.Equal(1f, second.GetComponent<CanvasGroup>().alpha);
        FrameDriver.Run(0.6f);
        Assert.Empty(canvas.GetComponentsInChildren<ToastUI>(true));
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ThePrivacyPolicyShowsItsTextAndClosesAgainAfterReopening()
    {
        Game.SignIn();
        GameObject policy = GameCtrl.GetInstance().privacyPolicyUI;

        // Run twice so that reopening after a close is covered; the text must contain the policy
        // heading and no unfilled {gamename} placeholder.
        for (int i = 0; i < 2; i++)
        {
            Send("GameCtrl", "OpenPrivacyPolicyUI");
            Text info = policy.GetComponent<PrivacyPolicyUI>().infoText;
            Assert.Contains("隐私政策", info.text);
            Assert.DoesNotContain("{gamename}", info.text);
            Assert.Equal("", Program.Run(new[] { "click", "Canvas/PrivacyPolicyUI/closeBtns" }));
            Assert.False(policy.activeSelf);
        }
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void MainScreenButtonsAndGameCtrlOpenAndCloseThePanels()
    {
        // With approve: false the WeChat loading panel is still open after sign-in, so
        // HasOpenSomeUI reports true until it is closed.
        Game.SignIn(approve: false);
        GameCtrl ctrl = GameCtrl.GetInstance();
        Assert.True(ctrl.HasOpenSomeUI());
        Send("GameCtrl", "CloseWXLoadingUI");
        Assert.False(ctrl.HasOpenSomeUI());

        Program.Run(new[] { "click", "Canvas/MainUI/withdrawObj/redCashOutBtn" });
        Assert.True(ctrl.withdrawUI.activeSelf);
        Assert.True(ctrl.HasOpenSomeUI());
        Send("GameCtrl", "CloseWithdrawUI");
        Program.Run(new[] { "click", "Canvas/MainUI/withdrawObj/goldCashOutBtn" });
        Assert.True(ctrl.withdrawUI.activeSelf);
        Send("GameCtrl", "CloseWithdrawUI");
        Program.Run(new[] { "click", "Canvas/MainUI/turntableBtn" });
        Assert.True(ctrl.luckyTurntableUI.activeSelf);
        Send("GameCtrl", "CloseLuckyTurntableUI");
        Program.Run(new[] { "click", "Canvas/MainUI/taskBtn" });
        Program.Run(new[] { "click", "Canvas/MainUI/redMethodBtn" });
        // The task and red-method buttons leave nothing that HasOpenSomeUI tracks open.
        Assert.False(ctrl.HasOpenSomeUI());

        // Parallel arrays: each name builds the "Open" and "Close" message names sent to GameCtrl,
        // so it must match those method names exactly, and objects[i] must be the panel they
        // toggle.
        string[] panels = { "UserAgreementUI", "WithdrawalsRecordUI", "VersionUpdateUI", "LoadingUI", "WXLoadingUI", "CerificationUI" };
        GameObject[] objects = { ctrl.userAgreementUI, ctrl.withdrawalsRecordUI, ctrl.versionUpdateUI, ctrl.loadingUI, ctrl.wXLoadingUI, ctrl.certificationUI };
        for (int i = 0; i < panels.Length; i++)
        {
            Send("GameCtrl", "Open" + panels[i]);
            Assert.True(objects[i].activeSelf, panels[i]);
            Assert.True(ctrl.HasOpenSomeUI());
            Send("GameCtrl", "Close" + panels[i]);
            Assert.False(objects[i].activeSelf, panels[i]);
        }
        Assert.False(ctrl.HasOpenSomeUI());
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void TheLoginScreenButtonStartsTheSavedLevel()
    {
        PlayerPrefs.DeleteAll();
        // Prefs are wiped and only level 2 is saved; the login panel is then switched on by hand
        // and given one frame before its buttons are clicked.
        PlayerPrefs.SetInt("cur_lv", 2);
        Game.Load(keepPrefs: true);
        GameObject login = Game.Find("Canvas/LoginUI");
        login.SetActive(true);
        FrameDriver.Step();

        bool quit = false;
        Action onQuit = () => quit = true;
        // The exit button is checked through Application.quitting, and the handler is removed in
        // finally so it cannot leak into other tests.
        Application.quitting += onQuit;
        try
        {
            Assert.Equal("", Program.Run(new[] { "click", "Canvas/LoginUI/exitBtn" }));
        }
        finally
        {
            Application.quitting -= onQuit;
        }
        Assert.True(quit);

        // The login button must hide its panel, show the main panel and start the saved level 2
        // with its labels filled in.
        Assert.Equal("", Program.Run(new[] { "click", "Canvas/LoginUI/loginBtn" }));

        Assert.False(login.activeSelf);
        Assert.True(GameCtrl.GetInstance().mainUI.activeSelf);
        Assert.Equal(2, GameManager.GetInstance().lv);
        Assert.Equal("关卡2", Game.Main.midLevelLab.text);
        Assert.Equal("目标:3000", Game.Main.midTargetLab.text);
    }
}
