// Stand-in for the phone's native side (the Android bridge class that MySentManager calls through
// AndroidJavaClass): device facts from this machine, settings, and postMessage actions answered at the
// next frame through MySentManager.OnMessageReceive (plain stand-in, not the app's Java code).
// Settings: GAME_SERVER_URL (getUrl), GAME_DEBUG=1 (isDeBug).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public static class UnityBridge
{
    private const string AndroidIdKey = "bridge_android_id";

    // Test switch: when set, loginWx answers this error instead of a sign-in code.
    public static string loginError;
    // What the native side was asked to do, one entry a call, e.g. "postMessage shareApp", "setMaxLevel 5".
    public static readonly List<string> calls = new List<string>();
    public static string clipboard;
    public static readonly List<string> savedImages = new List<string>();
    public static int maxLevel;
    public static string installedApk;
    public static bool exitRequested;

    public static string getRequestBody()
    {
        string id = getAndroidId();
        var body = new JsonObject
        {
            ["version_name"] = "1.0.0",
            ["version_code"] = 1,
            ["imei"] = Digits(id + "/imei"),
            ["imei1"] = Digits(id + "/imei1"),
            ["oaid"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(id + "/oaid"))).ToString(),
            ["mac"] = Mac(),
            ["os_version"] = Environment.OSVersion.Version.ToString(),
            ["brand"] = "dotnet",
        };
        return body.ToJsonString();
    }

    // 16 hex digits like Android's, made once and kept in PlayerPrefs.
    public static string getAndroidId()
    {
        string id = PlayerPrefs.GetString(AndroidIdKey, "");
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N").Substring(0, 16);
            PlayerPrefs.SetString(AndroidIdKey, id);
        }
        return id;
    }

    public static string getWxAppId()
    {
        return "wx_stub_app";
    }

    public static string getUrl()
    {
        string url = Setting("GAME_SERVER_URL");
        if (url == null)
        {
            throw new InvalidOperationException("GAME_SERVER_URL is not set (the game server's base URL, e.g. http://127.0.0.1:PORT/)");
        }
        return url.EndsWith("/") ? url : url + "/";
    }

    public static bool isDeBug()
    {
        return Setting("GAME_DEBUG") == "1";
    }

    public static bool isEncypte()
    {
        return false;
    }

    public static bool isAdPermission()
    {
        return true;
    }

    public static bool isActiveAppAdPermission()
    {
        return true;
    }

    public static void requestActivePersmission(string pos)
    {
        calls.Add("requestActivePersmission " + pos);
    }

    public static void setMaxLevel(int level)
    {
        calls.Add("setMaxLevel " + level);
        maxLevel = level;
    }

    public static void appExit()
    {
        calls.Add("appExit");
        exitRequested = true;
        Application.Quit();
    }

    public static void installAPK(AndroidJavaObject obj, string path)
    {
        calls.Add("installAPK " + path);
        installedApk = path;
    }

    public static void taskJump(string json)
    {
        calls.Add("taskJump " + json);
    }

    // No red-packet switch is configured on this device.
    public static string isRedConfig(string data)
    {
        calls.Add("isRedConfig " + data);
        return "0";
    }

    public static void postMessage(string json)
    {
        JsonObject msg = JsonNode.Parse(json).AsObject();
        string action = Str(msg["action_name"]);
        string handler = Str(msg["handler"]);
        JsonObject p = msg["params_data"] as JsonObject ?? new JsonObject();
        calls.Add("postMessage " + action);
        JsonObject data = null;
        string error = null;
        switch (action)
        {
            case "loginWx":
                if (loginError != null)
                {
                    error = loginError;
                }
                else
                {
                    data = new JsonObject { ["code"] = Guid.NewGuid().ToString("N") };
                }
                break;
            case "copyText":
                clipboard = Str(p["text"]);
                data = new JsonObject { ["text"] = clipboard };
                break;
            case "saveImageToAlbum":
                savedImages.Add(Str(p["pic_path"]));
                data = new JsonObject { ["pic_path"] = Str(p["pic_path"]) };
                break;
            case "shareApp":
                data = new JsonObject { ["type"] = p["type"]?.DeepClone() };
                break;
            case "checkDownloadTaskFromLocal":
                data = new JsonObject { ["tasks"] = new JsonArray() };
                break;
            case "logOut":
            case "removeAccount":
            case "requestInstallPersmission":
                data = new JsonObject();
                break;
            default:
                error = "unknown action " + action;
                break;
        }
        // A message sent without a handler key (requestInstallPersmission does that) has no one to answer.
        if (string.IsNullOrEmpty(handler))
        {
            return;
        }
        var reply = new JsonObject { ["handler"] = handler };
        if (error != null)
        {
            reply["error"] = error;
        }
        else
        {
            reply["data"] = data;
        }
        string text = reply.ToJsonString();
        FrameDriver.Post(() =>
        {
            GameObject target = GameObject.Find("MySentManager");
            if (target == null)
            {
                throw new InvalidOperationException("bridge reply has no receiver: no active object named MySentManager");
            }
            Debug.Log("[bridge] reply " + text);
            target.SendMessage("OnMessageReceive", text);
        });
    }

    private static string Setting(string name)
    {
        string v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? null : v;
    }

    private static string Str(JsonNode node)
    {
        if (node is JsonValue v && v.TryGetValue(out string s))
        {
            return s;
        }
        return node?.ToJsonString();
    }

    // 15 digits derived from the stable id (an IMEI's length).
    private static string Digits(string seed)
    {
        byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
        return new string(h.Take(15).Select(b => (char)('0' + b % 10)).ToArray());
    }

    private static string Mac()
    {
        try
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] a = ni.GetPhysicalAddress().GetAddressBytes();
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && a.Length == 6)
                {
                    return string.Join(":", a.Select(b => b.ToString("x2")));
                }
            }
        }
        catch (NetworkInformationException)
        {
        }
        // What Android reports when the address is unavailable.
        return "02:00:00:00:00:00";
    }
}
