// The start: does the host's part (Unity and the phone are absent). Starts the game-server stand-in,
// sets the settings, loads the scene and reads commands from standard input, one a line.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Console.Write(Run(words));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        GameServer.Stop();
        return 0;
    }

    /// <summary>
    /// Starts the server stand-in, points the settings at it and loads the scene.
    /// </summary>
    public static void Start()
    {
        string url = GameServer.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
        Environment.SetEnvironmentVariable("UNITY_HOSTS", "config.example=" + new Uri(url).Authority);
        FrameDriver.LoadScene(Scene.Build());
        FrameDriver.Step();
        if (Environment.GetEnvironmentVariable("GAME_APPROVE") == "0")
        {
            GameManager.GetInstance().isApprove = false;
        }
    }

    /// <summary>
    /// Runs one command and returns what it prints.
    /// </summary>
    public static string Run(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                Star star = GameManager.GetInstance().StarList[int.Parse(words[1]), int.Parse(words[2])];
                if (star == null)
                {
                    return "no tile there\n";
                }
                return Click(star.btn);
            case "click":
                return Click(Find(words[1]).GetComponent<Button>());
            case "type":
                Find(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "toggle":
                Find(words[1]).GetComponent<Toggle>().isOn = words[2] == "on";
                break;
            case "send":
                string[] rest = words[2].Split(' ', 2);
                Find(words[1]).SendMessage(rest[0], rest.Length > 1 ? rest[1] : null);
                break;
            case "wait":
                FrameDriver.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show(Find(words[1]).transform, "");
            case "board":
                return Board();
            default:
                return "unknown command: " + words[0] + "\n";
        }
        FrameDriver.Step();
        return "";
    }

    /// <summary>
    /// An object by its path from a root, inactive ones included.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = GameObject.Find(parts[0]);
        if (root == null)
        {
            throw new ArgumentException("no object " + path);
        }
        Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
        if (found == null)
        {
            throw new ArgumentException("no object " + path);
        }
        return found.gameObject;
    }

    /// <summary>
    /// A tap on a button, as the screen gives it: only on an active, interactable button.
    /// </summary>
    public static string Click(Button button)
    {
        if (!button.gameObject.activeInHierarchy || !button.interactable)
        {
            return "not clickable\n";
        }
        button.onClick.Invoke();
        FrameDriver.Step();
        return "";
    }

    /// <summary>
    /// The active flag, then the texts, inputs, toggles, bar sizes and buttons of an object and those under it.
    /// </summary>
    public static string Show(Transform t, string path, bool hidden = false)
    {
        StringBuilder sb = new StringBuilder();
        if (path == "")
        {
            sb.Append(t.name).Append(t.gameObject.activeInHierarchy ? " active" : " inactive");
            string own = Describe(t);
            sb.Append(own == null ? "" : ": " + own).Append('\n');
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            string name = path + child.name;
            bool childHidden = hidden || !child.gameObject.activeSelf;
            string shown = Describe(child);
            if (shown != null)
            {
                sb.Append("  ").Append(name).Append(childHidden ? " (hidden): " : ": ").Append(shown).Append('\n');
            }
            sb.Append(Show(child, name + "/", childHidden));
        }
        return sb.ToString();
    }

    /// <summary>
    /// The grid, row 0 first: each tile's colour tag by its first letter, '.' for an empty cell.
    /// </summary>
    public static string Board()
    {
        GameManager game = GameManager.GetInstance();
        StringBuilder sb = new StringBuilder();
        for (int row = 0; row < game.MAX_ROW; row++)
        {
            for (int col = 0; col < game.MAX_COL; col++)
            {
                Star star = game.StarList[row, col];
                sb.Append(star == null ? '.' : star.gameObject.tag[0]);
            }
            sb.Append('\n');
        }
        return sb.ToString();
    }

    private static string Describe(Transform t)
    {
        if (t.GetComponent<Text>() != null)
        {
            return "\"" + t.GetComponent<Text>().text + "\"";
        }
        if (t.GetComponent<InputField>() != null)
        {
            return "input \"" + t.GetComponent<InputField>().text + "\"";
        }
        if (t.GetComponent<Toggle>() != null)
        {
            return t.GetComponent<Toggle>().isOn ? "on" : "off";
        }
        if (t.GetComponent<Scrollbar>() != null)
        {
            return "bar " + t.GetComponent<Scrollbar>().size.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }
        if (t.GetComponent<Button>() != null)
        {
            return "button";
        }
        return null;
    }
}
