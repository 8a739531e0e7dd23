// Stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAProfile, ProfileType): start, events
// written as lines to standard output, a device id kept in PlayerPrefs (plain replacement for the SDK, not its code).
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public static class TalkingDataGA
{
    private const string DeviceIdKey = "td_device_id";
    private static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string AppId { get; private set; }
    public static string Channel { get; private set; }
    // Every event sent, in order (for tests).
    public static readonly List<(string Id, Dictionary<string, object> Data)> events = new List<(string, Dictionary<string, object>)>();

    public static void OnStart(string appId, string channel)
    {
        AppId = appId;
        Channel = channel;
        Console.WriteLine("[td] start app=" + appId + " channel=" + channel);
    }

    public static void OnEvent(string eventId, Dictionary<string, object> data)
    {
        Dictionary<string, object> copy = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
        events.Add((eventId, copy));
        Console.WriteLine("[td] event " + eventId + " " + ToJson(copy));
    }

    // Made once on this machine and kept in PlayerPrefs, so it stays the same across runs.
    public static string GetDeviceId()
    {
        string id = PlayerPrefs.GetString(DeviceIdKey);
        if (string.IsNullOrEmpty(id))
        {
            id = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(DeviceIdKey, id);
        }
        return id;
    }

    private static string ToJson(Dictionary<string, object> data)
    {
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, object> pair in data)
        {
            string value;
            try
            {
                value = pair.Value == null ? "null" : JsonSerializer.Serialize(pair.Value, pair.Value.GetType(), plain);
            }
            catch (Exception)
            {
                value = JsonSerializer.Serialize(pair.Value.ToString(), plain);
            }
            parts.Add(JsonSerializer.Serialize(pair.Key, plain) + ":" + value);
        }
        return "{" + string.Join(",", parts) + "}";
    }
}

public enum ProfileType
{
    ANONYMOUS,
}

public class TDGAProfile
{
    public static TDGAProfile Current { get; private set; }
    public string ProfileId { get; private set; }
    public ProfileType Type { get; private set; }

    private TDGAProfile(string profileId)
    {
        ProfileId = profileId;
    }

    public static TDGAProfile SetProfile(string profileId)
    {
        Current = new TDGAProfile(profileId);
        return Current;
    }

    public void SetProfileType(ProfileType type)
    {
        Type = type;
    }
}
