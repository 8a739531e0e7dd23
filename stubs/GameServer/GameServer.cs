// Stand-in for the game's server: an in-process HTTP server on 127.0.0.1 (a free port) with the routes
// the game calls, players kept in memory, conf.json and the strategy files read from beside it
// (plain stand-in, not the real server's code). Writes "[server] <route> <code>" per request answered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public static class GameServer
{
    public class Player
    {
        public string token;
        public string group;
        public string aid;
        public string create_time;
        public string avatar;
        public string nickname;
        public string wx_code;
        public int reward_today_count;
        public int remain_packet;
        public string reward_day;
        // The device fields sent with register and login (the latest value of each).
        public JsonObject device = new JsonObject();
    }

    public const int Ok = 200000, NotLoggedIn = 400001, BadRequest = 400002;

    // State; lock Sync to read it while requests may be in flight.
    public static readonly object Sync = new object();
    public static readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    public static readonly List<JsonObject> AdEvents = new List<JsonObject>();
    public static readonly List<JsonObject> Rewards = new List<JsonObject>();
    private static readonly Dictionary<string, string> codeTokens = new Dictionary<string, string>();

    public static string DefaultGroup = "huawei_001";
    public static string DefaultAid = "10001";
    public static int RewardPerView = 100;
    // Where conf.json, reward.json, instl.json and flow.json are read from (per request).
    public static string DataDir = Path.Combine(AppContext.BaseDirectory, "GameServer");

    public static string Url { get; private set; }

    private static HttpListener listener;
    private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly string[] Strategies = { "reward.json", "instl.json", "flow.json" };
    // A 64×64 green PNG served as every player's avatar.
    private static readonly byte[] AvatarPng = Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAT0lEQVR42u3PQQkAAAgEsAvow6ZWNIJvYbACS02/FgEBAQEBAQEBAQEBAQEBAQEBAQEB" +
        "AQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQGBywIwPbEt3ZFaCAAAAABJRU5ErkJggg==");

    // Starts on a free loopback port with empty state; returns the base URL "http://127.0.0.1:PORT/".
    public static string Start()
    {
        lock (Sync)
        {
            if (listener != null)
            {
                return Url;
            }
            Players.Clear();
            AdEvents.Clear();
            Rewards.Clear();
            codeTokens.Clear();
            for (int attempt = 0; listener == null; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var l = new HttpListener();
                l.Prefixes.Add($"http://127.0.0.1:{port}/");
                try
                {
                    l.Start();
                    listener = l;
                    Url = $"http://127.0.0.1:{port}/";
                }
                catch (HttpListenerException) when (attempt < 5)
                {
                    l.Close();
                }
            }
            HttpListener current = listener;
            Task.Run(() => Loop(current));
            return Url;
        }
    }

    public static void Stop()
    {
        lock (Sync)
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
                Url = null;
            }
        }
    }

    private static async Task Loop(HttpListener l)
    {
        while (true)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = await l.GetContextAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                return; // stopped
            }
            _ = Task.Run(() => Handle(ctx));
        }
    }

    private static void Handle(HttpListenerContext ctx)
    {
        string route = ctx.Request.Url.AbsolutePath.Trim('/');
        int status = 200;
        string label;
        string type = "application/json; charset=utf-8";
        byte[] body;
        try
        {
            if (route.StartsWith("strategy/") && Array.IndexOf(Strategies, route.Substring(9)) >= 0)
            {
                body = File.ReadAllBytes(Path.Combine(DataDir, route.Substring(9)));
                label = "200";
            }
            else if (route == "avatar.png")
            {
                body = AvatarPng;
                type = "image/png";
                label = "200";
            }
            else if (IsApi(route))
            {
                JsonObject reply = Api(route, ReadBody(ctx.Request), Token(ctx.Request));
                body = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOut));
                label = reply["code"].ToString();
            }
            else
            {
                status = 404;
                body = Encoding.UTF8.GetBytes("Not Found");
                label = "404";
            }
        }
        catch (Exception e)
        {
            status = 500;
            body = Encoding.UTF8.GetBytes(e.Message);
            label = "500 " + e.GetType().Name;
        }
        if (status != 200)
        {
            type = "text/plain; charset=utf-8";
        }
        Console.WriteLine($"[server] {route} {label}");
        try
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
        catch (Exception)
        {
            // The client went away; nothing to answer.
        }
    }

    private static bool IsApi(string route)
    {
        switch (route)
        {
            case "user/register":
            case "user/login":
            case "user/wxbind":
            case "game/getConf":
            case "ad/reward":
            case "ad/adevent":
                return true;
        }
        return false;
    }

    // Null when the body is not a JSON object.
    private static JsonObject ReadBody(HttpListenerRequest req)
    {
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
        {
            string text = reader.ReadToEnd();
            if (string.IsNullOrWhiteSpace(text))
            {
                return new JsonObject();
            }
            try
            {
                return JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    private static string Token(HttpListenerRequest req)
    {
        string t = req.Headers["X-Auth-Token"];
        return string.IsNullOrWhiteSpace(t) ? null : t.Trim();
    }

    private static JsonObject Api(string route, JsonObject req, string token)
    {
        if (req == null)
        {
            return Fail(BadRequest, "请求体不是JSON对象");
        }
        lock (Sync)
        {
            Player p;
            switch (route)
            {
                case "user/register":
                    p = Record(Guid.NewGuid().ToString("N"));
                    Merge(p, req);
                    return Success(new JsonObject { ["token"] = p.token });
                case "user/login":
                    if (token == null)
                    {
                        return Fail(NotLoggedIn, "未登录");
                    }
                    p = Record(token);
                    Merge(p, req);
                    NewDay(p);
                    return Success(new JsonObject
                    {
                        ["token"] = p.token, ["group"] = p.group, ["aid"] = p.aid, ["create_time"] = p.create_time,
                        ["reward_today_count"] = p.reward_today_count, ["remain_packet"] = p.remain_packet,
                    });
                case "user/wxbind":
                    string code = Str(req["code"]);
                    if (string.IsNullOrEmpty(code))
                    {
                        return Fail(BadRequest, "缺少code");
                    }
                    if (token == null && !codeTokens.TryGetValue(code, out token))
                    {
                        token = Guid.NewGuid().ToString("N");
                    }
                    codeTokens[code] = token;
                    p = Record(token);
                    p.wx_code = code;
                    return Success(new JsonObject
                    {
                        ["avatar"] = p.avatar, ["nickname"] = p.nickname, ["token"] = p.token, ["aid"] = p.aid,
                        ["group"] = p.group, ["create_time"] = p.create_time,
                    });
                case "game/getConf":
                    return Success(JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "conf.json"))));
                case "ad/reward":
                    if (token == null)
                    {
                        return Fail(NotLoggedIn, "未登录");
                    }
                    p = Record(token);
                    NewDay(p);
                    p.reward_today_count++;
                    p.remain_packet += RewardPerView;
                    JsonObject view = (JsonObject)req.DeepClone();
                    view["token"] = token;
                    Rewards.Add(view);
                    return Success(new JsonObject
                    {
                        ["reward"] = RewardPerView, ["remain_packet"] = p.remain_packet, ["reward_today_count"] = p.reward_today_count,
                    });
                default: // ad/adevent
                    JsonObject evt = (JsonObject)req.DeepClone();
                    evt["token"] = token;
                    AdEvents.Add(evt);
                    return Success(new JsonObject());
            }
        }
    }

    // The player of a token, made on first sight.
    private static Player Record(string token)
    {
        if (!Players.TryGetValue(token, out Player p))
        {
            p = new Player
            {
                token = token, group = DefaultGroup, aid = DefaultAid,
                create_time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(),
                avatar = Url + "avatar.png", nickname = "玩家" + token.Substring(0, Math.Min(4, token.Length)),
                reward_day = Today(),
            };
            Players[token] = p;
        }
        return p;
    }

    private static void Merge(Player p, JsonObject req)
    {
        foreach (KeyValuePair<string, JsonNode> kv in req)
        {
            p.device[kv.Key] = kv.Value?.DeepClone();
        }
    }

    private static void NewDay(Player p)
    {
        if (p.reward_day != Today())
        {
            p.reward_day = Today();
            p.reward_today_count = 0;
        }
    }

    private static string Today()
    {
        return DateTime.Now.ToString("yyyy-MM-dd");
    }

    private static JsonObject Success(JsonNode data)
    {
        return new JsonObject { ["code"] = Ok, ["data"] = data };
    }

    private static JsonObject Fail(int code, string msg)
    {
        return new JsonObject { ["code"] = code, ["msg"] = msg };
    }

    private static string Str(JsonNode node)
    {
        if (node is JsonValue v && v.TryGetValue(out string s))
        {
            return s;
        }
        return node?.ToJsonString();
    }
}
