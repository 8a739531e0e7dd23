/*
 * Exercises the game's components in a loaded scene, each case starting from Game.Load or
 * Game.SignIn so prefs, static singletons and analytics are fresh. Actions go through
 * MySentManager, GameCtrl's keyed handlers, Program.Run clicks, pointer events or direct calls.
 * Bridge replies, pooled objects, sound clones and image loads only show up once frames run, so
 * each case calls first, then runs FrameDriver.Step or FrameDriver.Run, then asserts. Game.Errors,
 * the exceptions frames threw since the load, is checked at the end of several cases to catch
 * failures the asserts would miss.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 20 to 28: the phone bridge, analytics, keyed callbacks, the click interval, the overlay
/// tap, the pool, sounds, money icons and the remote image.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// Resolved on every use, so each case reaches whatever GetInstance returns after that case's
    /// Game.Load, which nulls static fields of the game's non-Component types that hold their own
    /// type.
    /// </summary>
    private static MySentManager Sent
    {
        get { return MySentManager.GetInstance(); }
    }

    [Fact]
    public void BridgeCallsAreAnsweredAtTheNextFrame()
    {
        Game.Load();
        // The callbacks start null, so seeing them set later proves the replies arrived through
        // the frame loop.
        JSONObject loggedOut = null, removed = null, tasks = null;

        Sent.CopyText("hello");
        Sent.SaveImageToAlbum("/sdcard/a.png");
        Sent.ShareApp(2, "/sdcard/b.png");
        Sent.LogOut(res => loggedOut = res);
        Sent.RemoveAccount(res => removed = res);
        Sent.CheckDownloadTaskFromLocal(res => tasks = res);
        // Nothing is answered inside the calls themselves: the callback is still null until one
        // frame runs.
        Assert.Null(loggedOut);
        FrameDriver.Step();

        Assert.Equal("hello", UnityBridge.clipboard);
        Assert.Equal("/sdcard/a.png", UnityBridge.savedImages.Last());
        Assert.Contains("postMessage shareApp", UnityBridge.calls);
        Assert.NotNull(loggedOut);
        Assert.NotNull(removed);
        // An empty local list comes back as a tasks array with zero entries, not a missing field.
        Assert.Equal(0, tasks["tasks"].Count);
        Assert.Equal(0, Game.Errors);

        // The id is stable across calls within one run.
        Assert.Equal(Sent.GetAndroidId(), Sent.GetAndroidId());
        Assert.Equal("wx_stub_app", Sent.GetWxAppId());
        Assert.True(Sent.IsAdPermission());
        Assert.True(Sent.IsActiveAppAdPermission());
        // GetUrl returns the GAME_SERVER_URL that Game's static constructor set from the started
        // GameServer.
        Assert.Equal(Environment.GetEnvironmentVariable("GAME_SERVER_URL"), Sent.GetUrl());
        Assert.False(Sent.IsEncypte());
        Assert.False(Sent.IsDebug());
        // GetReqBaseBean returns JSON text, so it is parsed before its version_name is read.
        Assert.Equal("1.0.0", new JSONObject(Sent.GetReqBaseBean())["version_name"].str);
        Sent.SetMaxLevel(5);
        Assert.Equal(5, UnityBridge.maxLevel);
    }

    [Fact]
    public void ErrorRepliesUnknownHandlersAndOneShotHandlers()
    {
        Game.Load();
        string failed = null;
        // The success callback throws, so answering an unknown action as success would fail the
        // case; the error text names the action.
        Sent.CallAndroidNativeAsyncFunc("noSuchAction", res => throw new Exception("no success expected"), err => failed = err);
        FrameDriver.Step();
        Assert.Equal("unknown action noSuchAction", failed);

        // A message whose handler key was never registered throws from OnMessageReceive instead of
        // being ignored.
        Assert.Throws<Exception>(() => Sent.OnMessageReceive("{\"handler\":\"nobody\",\"data\":{}}"));

        int calls = 0;
        // The default registration is one-shot: after one delivery the key is dropped, so a second
        // message with it throws like an unknown key.
        string key = Sent.AddMessageHandler(res => calls++);
        Sent.OnMessageReceive("{\"handler\":\"" + key + "\",\"data\":{}}");
        Assert.Equal(1, calls);
        Assert.Throws<Exception>(() => Sent.OnMessageReceive("{\"handler\":\"" + key + "\",\"data\":{}}"));
        // Passing false as the third argument keeps the handler, so both deliveries count: 1 from
        // before plus 2 gives 3.
        string kept = Sent.AddMessageHandler(res => calls++, null, false);
        Sent.OnMessageReceive("{\"handler\":\"" + kept + "\",\"data\":{}}");
        Sent.OnMessageReceive("{\"handler\":\"" + kept + "\",\"data\":{}}");
        Assert.Equal(3, calls);
    }

    [Fact]
    public void ReportAppLogSendsTheBaseFieldsOutsideReviewModeOnly()
    {
        Game.SignIn();
        // SignIn leaves isApprove true by default, and in that mode reportAppLog records nothing.
        Sent.reportAppLog("in_review");
        Assert.DoesNotContain(TalkingDataGA.events, e => e.Id == "in_review");

        GameManager.GetInstance().isApprove = false;
        // Only the last argument is checked, as page; group, channel, plan, device id and
        // version_name are added without being passed in.
        Sent.reportAppLog("complete_manualAcc", "topon", "rewardecpm", "reward_topon", "RewardAd");

        var sent = TalkingDataGA.events.Last();
        Assert.Equal("complete_manualAcc", sent.Id);
        Assert.Equal("huawei_001", sent.Data["group"]);
        Assert.Equal("huawei_001", sent.Data["channel"]);
        Assert.Equal("RewardAd", sent.Data["page"]);
        Assert.Equal("10001", sent.Data["plan"]);
        Assert.Equal(TalkingDataGA.GetDeviceId(), sent.Data["td_device_id"]);
        Assert.Equal("1.0.0", sent.Data["version_name"]);
    }

    [Fact]
    public void TheDailyParticipationFlagsResetOnANewDay()
    {
        Game.SignIn();
        // A stored day long past makes the next TDManager treat today as a new day.
        PlayerPrefs.SetString("yesterDay", "2000:01:01");
        PlayerPrefs.SetInt("isParttakeBubble", 1);
        // Construction resets the flag to 0 and rewrites yesterDay with today in yyyy:MM:dd form.
        Assert.Equal(0, new TDManager().isParttakeBubble);
        Assert.Equal(DateTime.Now.ToString("yyyy:MM:dd"), PlayerPrefs.GetString("yesterDay"));

        // The stored day is now today, so a second construction keeps the flag at 1.
        PlayerPrefs.SetInt("isParttakeBubble", 1);
        Assert.Equal(1, new TDManager().isParttakeBubble);
    }

    [Fact]
    public void KeyedCallbacksFireKeepAndDrop()
    {
        Game.Load();
        int first = 0, second = 0;
        GameCtrl.Handlers.AddStaticListener("k", d => first++);
        // A second listener on the same key neither adds to nor replaces the first: two invokes
        // give first 2 and second 0.
        GameCtrl.Handlers.AddStaticListener("k", d => second++);
        GameCtrl.Handlers.InvokeKey("k");
        GameCtrl.Handlers.InvokeKey("k");
        Assert.Equal((2, 0), (first, second));

        // InvokeKeyAndRemove fires the handler and drops the key, returning true; the next call
        // finds nothing and returns false, so first ends at 3.
        Assert.True(GameCtrl.Handlers.InvokeKeyAndRemove("k"));
        Assert.False(GameCtrl.Handlers.InvokeKeyAndRemove("k"));
        Assert.Equal(3, first);

        // The type field of the fourth argument's JSON is stored on the entry in GameCtrl's
        // eventDictionary.
        GameCtrl.Handlers.AddStaticListener("j", d => first++, null, new JSONObject("{\"type\":\"task\"}"));
        Assert.Equal("task", GameCtrl.GetInstance().eventDictionary["j"].type);
        // After RemoveListener, invoking the key does nothing and throws nothing, so first stays
        // 3.
        GameCtrl.Handlers.RemoveListener("j");
        GameCtrl.Handlers.InvokeKey("j");
        Assert.Equal(3, first);
    }

    [Fact]
    public void AClickedButtonWaitsMoreThanASecond()
    {
        Game.SignIn();
        Button task = Game.Main.taskBtn;

        // A click through Program.Run disables the button and plays the click sound.
        Program.Run(new[] { "click", "Canvas/MainUI/taskBtn" });
        Assert.False(task.interactable);
        Assert.True(AudioCtrl.GetInstance().onClickAS.isPlaying);
        // A second click while disabled gets Program.Run's not-clickable output.
        Assert.Equal("not clickable\n", Program.Run(new[] { "click", "Canvas/MainUI/taskBtn" }));
        // 0.95 s leaves it disabled and 0.1 s more (1.05 s in all) enables it, so the wait lies
        // between the two.
        FrameDriver.Run(0.95f);
        Assert.False(task.interactable);
        FrameDriver.Run(0.1f);
        Assert.True(task.interactable);

        Program.Run(new[] { "click", "Canvas/MainUI/taskBtn" });
        // Turning the object off and on during the wait restores interactable at once.
        task.gameObject.SetActive(false);
        task.gameObject.SetActive(true);
        Assert.True(task.interactable);
    }

    [Fact]
    public void TheOverlayHandsATapOnToTheButtonUnderIt()
    {
        Game.SignIn();
        GameObject mask = Game.Find("Canvas/guideMask");
        mask.SetActive(true);
        // A tap at (0, -700) goes through the mask to the receive button, moving its bar to 1/6,
        // one of the six steps of a full bar.
        PointerEventData tap = new PointerEventData(EventSystem.current) { position = new Vector2(0, -700) };

        ExecuteEvents.Execute(mask, tap, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1 / 6f, Game.Main.receiveScroll.size);

        // At (300, 300) the tap reaches nothing that changes the bar, and handing it on throws
        // nothing.
        tap.position = new Vector2(300, 300);
        ExecuteEvents.Execute(mask, tap, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1 / 6f, Game.Main.receiveScroll.size);
        Assert.Equal(0, Game.Errors);
    }

    [Fact]
    public void ThePoolReusesEnergyBallsAndDestroysPastItsCap()
    {
        Game.SignIn();
        Energy[] Balls() => GameCtrl.GetInstance().canvas.GetComponentsInChildren<Energy>(true);

        // One receive tap spawns five Energy balls, each carrying a Rigidbody while in flight.
        Program.Run(new[] { "click", "Canvas/MainUI/clickToReceiveBtn" });
        Assert.Equal(5, Balls().Length);
        Assert.All(Balls(), b => Assert.NotNull(b.GetComponent<Rigidbody>()));
        // After 2.1 s the balls are back in the pool, inactive and without a Rigidbody; a second
        // tap reuses them, so the count stays five, not ten.
        FrameDriver.Run(2.1f);
        Assert.All(Balls(), b => Assert.False(b.gameObject.activeSelf));
        Assert.All(Balls(), b => Assert.Null(b.GetComponent<Rigidbody>()));
        Program.Run(new[] { "click", "Canvas/MainUI/clickToReceiveBtn" });
        Assert.Equal(5, Balls().Length);

        ObjectPool pool = ObjectPool.instance;
        GameObject prefab = EffectsManager.GetInstance().energyPrefab;
        Transform parent = GameCtrl.GetInstance().canvas.transform;
        // With Space.Self the position is taken relative to the given parent, so localPosition
        // equals the vector passed.
        GameObject local = pool.GetObject(prefab, new Vector3(5, 6, 0), Quaternion.identity, Game.Main.transform, Space.Self);
        Assert.Equal(new Vector3(5, 6, 0), local.transform.localPosition);
        // A cap of 0 leaves no room in the pool, so putting the object back destroys it; Unity's
        // overloaded == reports it as null after the frame.
        pool.MaxCount = 0;
        pool.PutObject(local, 0f);
        FrameDriver.Step();
        Assert.True(local == null);
    }

    [Fact]
    public void PreloadedObjectsComeOutInWorldPlacement()
    {
        Game.Load();
        ObjectPool pool = ObjectPool.instance;
        GameObject prefab = EffectsManager.GetInstance().coinPrefab;
        // Preload makes two copies under the canvas ahead of use.
        pool.Preload(prefab, 2, GameCtrl.GetInstance().canvas.transform);

        // Without a Space argument the position and rotation are world values.
        GameObject coin = pool.GetObject(prefab, new Vector3(10, 20, 0), Quaternion.Euler(0, 0, 30), GameCtrl.GetInstance().canvas.transform);
        Assert.True(coin.activeSelf);
        Assert.Equal(GameCtrl.GetInstance().canvas.transform, coin.transform.parent);
        Assert.Equal(new Vector3(10, 20, 0), coin.transform.position);
        Assert.Equal(30, coin.transform.eulerAngles.z, 3);
        // Still two copies bearing the prefab's name, so GetObject took a preloaded one rather
        // than making a third.
        Assert.Equal(2, GameCtrl.GetInstance().canvas.GetComponentsInChildren<Image>(true).Count(i => i.name == prefab.name));
    }

    [Fact]
    public void AParticleEffectRemovesItselfWhenItsParticlesAreGone()
    {
        Game.Load();
        Assert.NotNull(Game.Find("Canvas/clearEffect"));
        // After 1.1 s the effect has destroyed its object, and Game.Find reports the missing path
        // with ArgumentException.
        FrameDriver.Run(1.1f);
        Assert.Throws<ArgumentException>(() => Game.Find("Canvas/clearEffect"));
    }

    [Fact]
    public void EachSoundPlaysOnItsOwnCloneUntilItsTimeAndAMissingClipPlaysNothing()
    {
        Game.SignIn();
        AudioCtrl audio = AudioCtrl.GetInstance();
        int children = audio.transform.childCount;
        AudioSource[] Playing(AudioClip clip) => audio.gameObject.GetComponentsInChildren<AudioSource>(true).Where(s => s.clip == clip && s.isPlaying).ToArray();

        // Each Play call plays on a clone of its own, so each of the five clips has exactly one
        // playing source.
        audio.PlayWinAudio();
        audio.PlayRewardAudio();
        audio.PlayClearAudio();
        audio.PlayComboAudio(2);
        audio.PlaySelectAudio();
        foreach (AudioClip clip in new[] { audio.win, audio.reward, audio.clear, audio.combos[2], audio.select })
        {
            Assert.Single(Playing(clip));
        }
        // After 1.1 s the clones are gone: no source holds the win clip and the child count is
        // back where it began.
        FrameDriver.Run(1.1f);
        Assert.Empty(audio.gameObject.GetComponentsInChildren<AudioSource>(true).Where(s => s.clip == audio.win));
        Assert.Equal(children, audio.transform.childCount);

        int sources = audio.gameObject.GetComponentsInChildren<AudioSource>(true).Length;
        // A null clip, or an index into an empty combos array, plays nothing: no source is added
        // and no exception escapes.
        audio.win = null;
        audio.combos = new AudioClip[0];
        audio.PlayWinAudio();
        audio.PlayComboAudio(0);
        Assert.Equal(sources, audio.gameObject.GetComponentsInChildren<AudioSource>(true).Length);
    }

    [Fact]
    public void MoneyIconsFollowReviewMode()
    {
        Game.SignIn();
        ImgIcon icon = GameCtrl.GetInstance().withdrawUI.GetComponent<ImgIcon>();
        // In review mode, SignIn's default, the withdraw screen uses the second sprite at 40 by
        // 40.
        GameCtrl.GetInstance().OpenWithdrawUI();
        FrameDriver.Step();
        Assert.Same(icon.moneySps[1], icon.moneyIcon.sprite);
        Assert.Equal(new Vector2(40, 40), icon.moneyIcon.GetComponent<RectTransform>().sizeDelta);

        // Outside review mode the floating +5 text and the receive dialog both switch to the first
        // sprite at 60 by 60.
        GameManager.GetInstance().isApprove = false;
        EffectsManager.GetInstance().PlayAddCoinTextEffect(GameCtrl.GetInstance().canvas.transform, 5);
        GameCtrl.GetInstance().OpenReceiveUI("5", false);
        FrameDriver.Step();
        // Single also proves only one AddMoneyText exists on the canvas.
        AddMoneyText text = GameCtrl.GetInstance().canvas.GetComponentsInChildren<AddMoneyText>(true).Single();
        ReceiveCompleteUI receive = GameCtrl.GetInstance().receiveCompleteUI.GetComponent<ReceiveCompleteUI>();
        Assert.Equal("+5", text.GetComponent<Text>().text);
        Assert.Same(text.moneySps[0], text.moneyIcon.sprite);
        Assert.Equal(new Vector2(60, 60), text.moneyIcon.GetComponent<RectTransform>().sizeDelta);
        Assert.Same(receive.moneySps[0], receive.imgReceiveIcon.sprite);
        Assert.Equal(new Vector2(60, 60), receive.imgReceiveIcon.GetComponent<RectTransform>().sizeDelta);
    }

    [Fact]
    public void ARemoteImageBecomesASpriteOfItsSizeAndAFailureCallsNothing()
    {
        Game.Load();
        Sprite sprite = null;
        bool called = false;

        // For avatar.png the server's image becomes a sprite covering the whole 64 by 64 texture.
        Sent.LoadImageByURL(GameServer.Url + "avatar.png", s => sprite = s);
        // For a missing image the callback is never invoked, and no frame exception is counted.
        Sent.LoadImageByURL(GameServer.Url + "missing.png", s => called = true);
        FrameDriver.Step();

        Assert.Equal(new Rect(0, 0, 64, 64), sprite.rect);
        Assert.False(called);
        Assert.Equal(0, Game.Errors);
    }
}
