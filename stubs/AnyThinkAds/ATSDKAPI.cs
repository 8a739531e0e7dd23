// Stand-in for the AnyThink ad SDK's AnyThinkAds.Api.ATSDKAPI: init, log flag, channel and per-placement custom data,
// plus the shared placement book-keeping of the ad classes (plain replacement for the SDK, not its code).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AnyThinkAds.Api
{
    public interface ATSDKInitListener
    {
        void initSuccess();
        void initFail(string message);
    }

    public static class ATSDKAPI
    {
        // Test switch: when false, loads made from then on fail at the next frame with these code and message.
        public static bool fillsEnabled = true;
        public static string failCode = "4001";
        public static string failMessage = "no fill";
        // Test switch: when true, the user taps each ad shown, right after it appears.
        public static bool userClicks;
        // One entry per ad shown, in order (the same facts as the "[ad] ... shown" line).
        public static readonly List<(string Type, string PlacementId, double Price)> shownAds = new List<(string, string, double)>();

        public static string AppId { get; private set; }
        public static string AppKey { get; private set; }
        public static bool LogDebug { get; private set; }
        public static string Channel { get; private set; }

        private static readonly Dictionary<string, Dictionary<string, string>> customData = new Dictionary<string, Dictionary<string, string>>();
        private static readonly List<Action> pending = new List<Action>();
        private static int generation;
        private static bool hooked;

        public static void initSDK(string appId, string appKey, ATSDKInitListener listener)
        {
            AppId = appId;
            AppKey = appKey;
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(appKey))
            {
                listener?.initFail("app id or app key is empty");
                return;
            }
            listener?.initSuccess();
        }

        public static void setLogDebug(bool debug)
        {
            LogDebug = debug;
        }

        public static void setChannel(string channel)
        {
            Channel = channel;
        }

        public static void setCustomDataForPlacementID(Dictionary<string, string> data, string placementId)
        {
            customData[placementId ?? ""] = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
        }

        // The price of a placement's next ad: its "level1" custom data as a number, 0 without one.
        internal static double PriceFor(string placementId)
        {
            if (customData.TryGetValue(placementId ?? "", out Dictionary<string, string> data)
                && data.TryGetValue("level1", out string level)
                && double.TryParse(level, NumberStyles.Float, CultureInfo.InvariantCulture, out double price))
            {
                return price;
            }
            return 0;
        }

        // Runs a step at the start of the next frame. Steps still queued when a scene loads are queued
        // again (the SDK lives outside the scene); Reset drops them.
        internal static void Post(Action step)
        {
            if (!hooked)
            {
                hooked = true;
                FrameDriver.SceneLoading += () =>
                {
                    foreach (Action a in pending.ToArray())
                    {
                        PostOnce(a, generation);
                    }
                };
            }
            pending.Add(step);
            PostOnce(step, generation);
        }

        private static void PostOnce(Action step, int gen)
        {
            FrameDriver.Post(() =>
            {
                if (gen == generation && pending.Remove(step))
                {
                    step();
                }
            });
        }

        // For tests: forgets every load, ready ad, custom data, record and queued callback; fills on again.
        public static void Reset()
        {
            generation++;
            pending.Clear();
            customData.Clear();
            shownAds.Clear();
            AdSlots.ClearAll();
            ATNativeAd.Instance.ClearRendered();
            fillsEnabled = true;
            userClicks = false;
            Channel = null;
        }

        internal static void Log(string message)
        {
            if (LogDebug)
            {
                Debug.Log("[AnyThink] " + message);
            }
        }
    }

    // Load/ready state per placement for one ad kind, and the listener timelines of load and show.
    internal sealed class AdSlots
    {
        private sealed class Slot
        {
            public bool loading;
            public bool ready;
            public string extra = "";
        }

        private static readonly List<AdSlots> all = new List<AdSlots>();
        private static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        private readonly string kind;

        public AdSlots(string kind)
        {
            this.kind = kind;
            all.Add(this);
        }

        internal static void ClearAll()
        {
            foreach (AdSlots s in all)
            {
                s.slots.Clear();
            }
        }

        private Slot Get(string placementId)
        {
            placementId = placementId ?? "";
            if (!slots.TryGetValue(placementId, out Slot slot))
            {
                slot = new Slot();
                slots[placementId] = slot;
            }
            return slot;
        }

        public bool IsReady(string placementId)
        {
            return Get(placementId).ready;
        }

        // A load fills (or fails) at the next frame; a load while one is loading is ignored, a ready ad stays ready.
        public void Load(string placementId, object userExtraData, Action loaded, Action<string, string> failed)
        {
            Slot slot = Get(placementId);
            if (slot.loading)
            {
                ATSDKAPI.Log(kind + " load ignored, already loading: " + placementId);
                return;
            }
            slot.loading = true;
            bool fill = ATSDKAPI.fillsEnabled;
            string extra = userExtraData?.ToString() ?? "";
            ATSDKAPI.Log(kind + " load " + placementId);
            ATSDKAPI.Post(() =>
            {
                slot.loading = false;
                if (fill)
                {
                    slot.ready = true;
                    slot.extra = extra;
                    loaded();
                }
                else
                {
                    failed(ATSDKAPI.failCode, ATSDKAPI.failMessage);
                }
            });
        }

        // Shows a ready ad: prints where it would be, then plays the steps one per frame, the click after
        // the first when the user taps ads. Not ready: nothing.
        public bool Show(string placementId, string where, Action<ATCallbackInfo> click, params Action<ATCallbackInfo>[] steps)
        {
            if (ATSDKAPI.userClicks)
            {
                List<Action<ATCallbackInfo>> withClick = new List<Action<ATCallbackInfo>>(steps);
                withClick.Insert(1, click);
                steps = withClick.ToArray();
            }
            Slot slot = Get(placementId);
            if (!slot.ready)
            {
                ATSDKAPI.Log(kind + " show ignored, no ad ready: " + placementId);
                return false;
            }
            slot.ready = false;
            double price = ATSDKAPI.PriceFor(placementId);
            string info = AdInfo(placementId, slot).ToJsonString(plain);
            ATSDKAPI.shownAds.Add((kind, placementId, price));
            Console.WriteLine("[ad] " + kind + " shown placement=" + placementId + " price="
                + price.ToString(CultureInfo.InvariantCulture) + where);
            Play(steps, 0, info);
            return true;
        }

        private static void Play(Action<ATCallbackInfo>[] steps, int index, string info)
        {
            if (index >= steps.Length)
            {
                return;
            }
            ATSDKAPI.Post(() =>
            {
                Play(steps, index + 1, info);
                steps[index](new ATCallbackInfo(info));
            });
        }

        private JsonObject AdInfo(string placementId, Slot slot)
        {
            return new JsonObject
            {
                ["network_firm_id"] = 0,
                ["network_placement_id"] = placementId,
                ["adsource_price"] = ATSDKAPI.PriceFor(placementId),
                ["segment_id"] = 0,
                ["sub_channel"] = ATSDKAPI.Channel ?? "",
                ["reward_custom_data"] = slot.extra,
            };
        }

        public string StatusJson(string placementId)
        {
            Slot slot = Get(placementId);
            JsonObject status = new JsonObject
            {
                ["isLoading"] = slot.loading,
                ["isReady"] = slot.ready,
                ["adInfo"] = AdInfo(placementId, slot),
            };
            return status.ToJsonString(plain);
        }
    }
}
