// Stand-in for the AnyThink ad SDK's AnyThinkAds.Api.ATCallbackInfo: the ad facts read from an adInfo JSON text
// (plain replacement for the SDK, not its code).
using System.Globalization;
using System.Text.Json;

namespace AnyThinkAds.Api
{
    /// <summary>
    /// Only six adInfo fields are read here. The SDK's ATCallbackInfo has more, such as adsource_id
    /// and adunit_id.
    /// </summary>
    public class ATCallbackInfo
    {
        public int network_firm_id;
        public string network_placement_id;
        public double adsource_price;
        public int segment_id;
        public string sub_channel;
        public string reward_custom_data;

        public ATCallbackInfo(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(string.IsNullOrWhiteSpace(json) ? "{}" : json))
            {
                JsonElement root = doc.RootElement;
                network_firm_id = (int)Number(root, "network_firm_id");
                network_placement_id = Text(root, "network_placement_id");
                adsource_price = Number(root, "adsource_price");
                segment_id = (int)Number(root, "segment_id");
                sub_channel = Text(root, "sub_channel");
                reward_custom_data = Text(root, "reward_custom_data");
            }
        }

        private static bool Find(JsonElement root, string key, out JsonElement value)
        {
            value = default;
            return root.ValueKind == JsonValueKind.Object && root.TryGetProperty(key, out value);
        }

        // A number, or a string holding one; otherwise 0.
        private static double Number(JsonElement root, string key)
        {
            if (!Find(root, key, out JsonElement e))
            {
                return 0;
            }
            if (e.ValueKind == JsonValueKind.Number)
            {
                return e.GetDouble();
            }
            if (e.ValueKind == JsonValueKind.String
                && double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return d;
            }
            return 0;
        }

        private static string Text(JsonElement root, string key)
        {
            if (!Find(root, key, out JsonElement e) || e.ValueKind == JsonValueKind.Null)
            {
                return "";
            }
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }
    }
}
