using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scene for a test as a fresh start of the app: its own prefs file, the
/// server stand-in running, the game's static singletons gone.
/// </summary>
public static class Game
{
    private static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");

    static Game()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS", prefs);
        string url = GameServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "config.example=" + new Uri(url).Authority);
    }

    /// <summary>
    /// A first start on a clean phone; keepPrefs keeps what the last run saved (a second start).
    /// </summary>
    public static void Load(bool keepPrefs = false)
    {
        if (!keepPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == type && !field.IsLiteral && !field.IsInitOnly && !typeof(Component).IsAssignableFrom(type))
                {
                    field.SetValue(null, null);
                }
            }
        }
        AnyThinkAds.Api.ATSDKAPI.Reset();
        TalkingDataGA.events.Clear();
        FrameDriver.LoadScene(Scene.Build());
        FrameDriver.Step();
        errors = FrameDriver.ExceptionCount;
    }

    private static int errors;

    /// <summary>
    /// Exceptions the frames threw since the load.
    /// </summary>
    public static int Errors
    {
        get { return FrameDriver.ExceptionCount - errors; }
    }

    /// <summary>
    /// Runs frames until the main screen shows its board, as a signed-in start does; approve false
    /// leaves review mode before anything starts.
    /// </summary>
    public static void SignIn(bool keepPrefs = false, bool approve = true)
    {
        Load(keepPrefs);
        GameManager.GetInstance().isApprove = approve;
        for (int i = 0; i < 20 && !Board(); i++)
        {
            FrameDriver.Run(1f);
        }
        Assert.True(Board(), "the board did not show");
    }

    private static bool Board()
    {
        GameManager game = GameManager.GetInstance();
        return game.StarList[game.MAX_ROW - 1, 0] != null;
    }

    public static GameObject Find(string path)
    {
        return Program.Find(path);
    }

    public static GameData Data
    {
        get { return GameManager.GetInstance().GetGameData(); }
    }

    /// <summary>
    /// The text of the toast on screen, or null.
    /// </summary>
    public static string Toast
    {
        get
        {
            ToastUI[] toasts = GameCtrl.GetInstance().canvas.GetComponentsInChildren<ToastUI>(true);
            return toasts.Length == 0 ? null : toasts[toasts.Length - 1].textContent.text;
        }
    }

    public static MainUI Main
    {
        get { return GameCtrl.GetInstance().mainUI.GetComponent<MainUI>(); }
    }
}
