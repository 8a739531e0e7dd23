// Stand-in for the JSONObject class the game uses for JSON: a thin wrapper over System.Text.Json.Nodes
// (plain replacement, not the original library's code). Children are live views of the same nodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class JSONObject
{
    private static readonly JsonSerializerOptions ParseOptions = new JsonSerializerOptions
    {
        AllowTrailingCommas = true,
        ReadCommentHandling = JsonCommentHandling.Skip
    };
    // Keeps Chinese text readable instead of \uXXXX escapes.
    private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private JsonNode node; // null stands for JSON null (or nothing parsed)

    public JSONObject()
    {
        node = new JsonObject();
    }

    // Text that is empty or not valid JSON gives a null-typed object (IsNull), never an exception.
    public JSONObject(string text)
    {
        node = Parse(text);
    }

    // maxDepth, storeExcessLevels and strict are accepted for the callers; parsing is the same.
    public JSONObject(string text, int maxDepth, bool storeExcessLevels, bool strict)
    {
        node = Parse(text);
    }

    private JSONObject(JsonNode node, bool wrap)
    {
        this.node = node;
    }

    private static JsonNode Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        try
        {
            return FromElement(JsonSerializer.Deserialize<JsonElement>(text, ParseOptions));
        }
        catch (JsonException)
        {
            return null;
        }
    }

    // Builds mutable nodes; a repeated key keeps its last value.
    private static JsonNode FromElement(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var o = new JsonObject();
                foreach (var p in e.EnumerateObject())
                {
                    o[p.Name] = FromElement(p.Value);
                }
                return o;
            case JsonValueKind.Array:
                var a = new JsonArray();
                foreach (var x in e.EnumerateArray())
                {
                    a.Add(FromElement(x));
                }
                return a;
            case JsonValueKind.String:
                return JsonValue.Create(e.GetString());
            case JsonValueKind.True:
            case JsonValueKind.False:
                return JsonValue.Create(e.GetBoolean());
            case JsonValueKind.Number:
                return JsonValue.Create(e);
            default:
                return null;
        }
    }

    private static JSONObject Wrap(JsonNode n)
    {
        return new JSONObject(n, true);
    }

    private JsonValueKind Kind
    {
        get { return node == null ? JsonValueKind.Null : node.GetValueKind(); }
    }

    public bool IsNull
    {
        get { return node == null; }
    }

    public string str
    {
        get { return Kind == JsonValueKind.String ? node.GetValue<string>() : null; }
    }

    public long i
    {
        get
        {
            if (Kind != JsonValueKind.Number)
            {
                return 0;
            }
            string t = node.ToJsonString();
            return long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : (long)NumberValue();
        }
    }

    public bool b
    {
        get { return Kind == JsonValueKind.True; }
    }

    private double NumberValue()
    {
        return double.Parse(node.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    // A number, or a string holding a number such as "12"; anything else gives 0.
    public int ToInt()
    {
        if (Kind == JsonValueKind.Number)
        {
            return (int)i;
        }
        string s = str;
        if (s != null)
        {
            s = s.Trim();
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
            {
                return v;
            }
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                return (int)d;
            }
        }
        return 0;
    }

    public static explicit operator bool(JSONObject o)
    {
        return o != null && o.b;
    }

    public int Count
    {
        get
        {
            if (node is JsonObject o)
            {
                return o.Count;
            }
            return node is JsonArray a ? a.Count : 0;
        }
    }

    // The elements of an array, or the field values of an object.
    public List<JSONObject> list
    {
        get
        {
            var result = new List<JSONObject>();
            if (node is JsonArray a)
            {
                foreach (var x in a)
                {
                    result.Add(Wrap(x));
                }
            }
            else if (node is JsonObject o)
            {
                foreach (var kv in o)
                {
                    result.Add(Wrap(kv.Value));
                }
            }
            return result;
        }
    }

    // A missing key (or a non-object) gives null; a key holding JSON null gives a null-typed object.
    public JSONObject this[string key]
    {
        get
        {
            if (node is JsonObject o && key != null && o.TryGetPropertyValue(key, out JsonNode child))
            {
                return Wrap(child);
            }
            return null;
        }
    }

    public JSONObject this[int index]
    {
        get
        {
            if (node is JsonArray a)
            {
                return Wrap(a[index]);
            }
            if (node is JsonObject o)
            {
                return Wrap(o.GetAt(index).Value);
            }
            throw new InvalidOperationException("JSONObject is not an array or object");
        }
    }

    public bool HasField(string key)
    {
        return node is JsonObject o && key != null && o.ContainsKey(key);
    }

    public void RemoveField(string key)
    {
        if (node is JsonObject o && key != null)
        {
            o.Remove(key);
        }
    }

    public void AddField(string key, string value)
    {
        Set(key, value == null ? null : JsonValue.Create(value));
    }

    public void AddField(string key, int value)
    {
        Set(key, JsonValue.Create(value));
    }

    public void AddField(string key, float value)
    {
        // JSON has no NaN or infinity.
        Set(key, float.IsFinite(value) ? JsonValue.Create(value) : null);
    }

    public void AddField(string key, bool value)
    {
        Set(key, JsonValue.Create(value));
    }

    // The added object is linked in (later changes to it show here) unless it already sits in a tree.
    public void AddField(string key, JSONObject value)
    {
        JsonNode n = value == null ? null : value.node;
        if (n != null && (n.Parent != null || ReferenceEquals(n, node)))
        {
            n = n.DeepClone();
        }
        Set(key, n);
    }

    // A null or non-object node becomes an object; an existing key is replaced in place.
    private void Set(string key, JsonNode value)
    {
        if (!(node is JsonObject))
        {
            node = new JsonObject();
        }
        ((JsonObject)node)[key] = value;
    }

    // Top-level fields: strings, numbers (long or double), bools and null as such; nested values as JSON text.
    public Dictionary<string, object> ToDictionar()
    {
        var result = new Dictionary<string, object>();
        if (node is JsonObject o)
        {
            foreach (var kv in o)
            {
                JSONObject v = Wrap(kv.Value);
                switch (v.Kind)
                {
                    case JsonValueKind.String:
                        result[kv.Key] = v.str;
                        break;
                    case JsonValueKind.Number:
                        string t = kv.Value.ToJsonString();
                        result[kv.Key] = long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)
                            ? l : (object)v.NumberValue();
                        break;
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        result[kv.Key] = v.b;
                        break;
                    case JsonValueKind.Null:
                        result[kv.Key] = null;
                        break;
                    default:
                        result[kv.Key] = v.ToString();
                        break;
                }
            }
        }
        return result;
    }

    // Compact JSON text; a string keeps its quotes.
    public override string ToString()
    {
        return node == null ? "null" : node.ToJsonString(WriteOptions);
    }
}
