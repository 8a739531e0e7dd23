/*
 * Sends game-server requests and unwraps the server's reply envelope. Each public method builds a
 * JSONObject body and reaches Request, directly or through AdEvent. Request posts the body through
 * MySentManager and routes the reply: code 200000 passes the "data" member to cbSuccess, and
 * anything else goes to cbFail with a code and message. Register and login copy device fields from
 * MySentManager's base bean JSON into the body. Both callbacks are optional, and a null one is
 * skipped.
 */
using UnityEngine;

public class RequestUtils
{
    /// <summary>
    /// The private constructor means the class is used only through its static methods.
    /// </summary>
    private RequestUtils() { }

    public static void Request(string uri, JSONObject d = null, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        //统一处理返回数据
        MySentManager.GetInstance().PostRequest(uri, d, (res) =>
        {
            // A missing reply, or one whose JSON is null, is reported to cbFail as code -1.
            if (res != null && !res.IsNull)
            {
                // On success only the "data" member reaches the caller, not "code" or "msg". A
                // failure code is cast from the JSON integer to int.
                if (res["code"].i == 200000)
                    cbSuccess?.Invoke(res["data"]);
                else
                    cbFail?.Invoke((int)res["code"].i, res["msg"].str);
            }
            else
            {
                cbFail?.Invoke(-1, "服务器错误");
            }
        }, (err) =>
        {
            // A transport error also uses code -1, so by code alone cbFail cannot tell it apart
            // from a null reply.
            cbFail?.Invoke(-1, err);
        });
    }

    //注册
    public static void UserRegister(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        // Fields are read as JSON values, so ToString() gives quoted text and Replace strips the
        // quotes. For example, version_name "1.2" with version_code 3 gives appver 1.2.3.
        JSONObject reqBaseBean = new JSONObject(MySentManager.GetInstance().GetReqBaseBean(), -2, false, false);
        req.AddField("appcode", MySentManager.GetInstance().GetWxAppId());
        req.AddField("appver", reqBaseBean["version_name"].ToString().Replace("\"", "") + "." + reqBaseBean["version_code"]);
        req.AddField("imei", reqBaseBean["imei"].ToString().Replace("\"", ""));
        req.AddField("imei2", reqBaseBean["imei1"].ToString().Replace("\"", ""));
        req.AddField("oaid", reqBaseBean["oaid"].ToString().Replace("\"", ""));
        // The idfa field is always empty and os is always "android", whatever the device reports.
        req.AddField("idfa", "");
        req.AddField("os", "android");
        req.AddField("osv", reqBaseBean["os_version"].ToString().Replace("\"", ""));
        req.AddField("td_device_id", Constant.GetDeviceId());
        req.AddField("brand", reqBaseBean["brand"].ToString().Replace("\"", ""));
        Request(url, req, cbSuccess, cbFail);
    }

    //登录
    public static void UserLogin(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        JSONObject reqBaseBean = new JSONObject(MySentManager.GetInstance().GetReqBaseBean(), -2, false, false);
        // Unlike register, login first stores the stripped version_name in the game data. Its body
        // adds mac and leaves out appcode.
        GameManager.GetInstance().GetGameData().data.version = reqBaseBean["version_name"].ToString().Replace("\"", "");
        req.AddField("appver", reqBaseBean["version_name"].ToString().Replace("\"", "") + "." + reqBaseBean["version_code"]);
        req.AddField("imei", reqBaseBean["imei"].ToString().Replace("\"", ""));
        req.AddField("imei2", reqBaseBean["imei1"].ToString().Replace("\"", ""));
        req.AddField("mac", reqBaseBean["mac"].ToString().Replace("\"", ""));
        req.AddField("oaid", reqBaseBean["oaid"].ToString().Replace("\"", ""));
        req.AddField("idfa", "");
        req.AddField("os", "android");
        req.AddField("osv", reqBaseBean["os_version"].ToString().Replace("\"", ""));
        req.AddField("td_device_id", Constant.GetDeviceId());
        req.AddField("brand", reqBaseBean["brand"].ToString().Replace("\"", ""));
        Request(url, req, cbSuccess, cbFail);
    }

    //广告类型奖励
    public static void AdReward(string url, JSONObject data, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        Request(url, data, cbSuccess, cbFail);
    }

    //创建订单
    public static void PayApply(string url, int itemId, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        req.AddField("item_id", itemId);
        Request(url, req, cbSuccess, cbFail);
    }

    // 获取历史订单
    public static void PayHistory(string url, string page, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        // page is sent as given, and size is fixed at the string "100".
        req.AddField("page", page);
        req.AddField("size", "100");
        Request(url, req, cbSuccess, cbFail);
    }

    //广告事件
    public static void AdEvent(string url, JSONObject data, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        Request(url, data, cbSuccess, cbFail);
    }

    /// <summary>
    /// Builds an ad event body from the ad SDK's callback info and sends it with callbacks that
    /// only log. ad_type chooses which ADManager trace uuid becomes trace_id: 1 reward, 4 instl, 5
    /// full, 6 flow. Any other type sends no trace_id.
    /// </summary>
    public static void JsonAdEvent(string url, int ad_type, string evt_type, AnyThinkAds.Api.ATCallbackInfo callbackInfo)
    {
        // reward_custom_data is logged here but is never put in the body.
        Debug.Log("trace_id    " + callbackInfo.reward_custom_data);
        JSONObject ob = new JSONObject();
        if (ad_type == 1)
        {
            ob.AddField("trace_id", ADManager.GetInstance().reward_trace_uuid);
        }
        else if (ad_type == 4)
        {
            ob.AddField("trace_id", ADManager.GetInstance().instl_trace_uuid);
        }
        else if (ad_type == 5)
        {
            ob.AddField("trace_id", ADManager.GetInstance().full_trace_uuid);
        }
        else if (ad_type == 6)
        {
            ob.AddField("trace_id", ADManager.GetInstance().flow_trace_uuid);
        }


        ob.AddField("evt_type", evt_type);
        ob.AddField("ad_type", ad_type);
        ob.AddField("platform", AdController.GetInstance().GetAdvPlatfrom(callbackInfo.network_firm_id).ToString());
        ob.AddField("slotid", callbackInfo.network_placement_id);
        // adsource_price is truncated toward zero, so 12.9 is sent as 12.
        ob.AddField("ecpm", (int)callbackInfo.adsource_price);
        AdEvent(url, ob, (res) =>
        {
            Debug.Log(string.Format("event 广告类型{0}  事件类型{1} 唯一ID{2} 事件成功", ad_type, evt_type, callbackInfo.reward_custom_data));
        }, (code, str) =>
        {
            Debug.Log(string.Format("event {0}  {1} 事件失败", ad_type, evt_type));
        });
    }

    public static void UserWxBind(string url, string code, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        // Quote characters are removed from the code before it is sent.
        req.AddField("code", code.Replace("\"", ""));
        Request(url, req, cbSuccess, cbFail);
    }

    //游戏 签到
    public static void GameSign(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        Request(url, req, cbSuccess, cbFail);
    }

    /// <summary>
    /// //游戏 更新数据
    /// </summary>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="cbSuccess"></param>
    /// <param name="cbFail"></param>
    public static void GamePatch(string url, JSONObject data, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        // The caller's data is nested under a "set" key rather than sent at the top level.
        req.AddField("set", data);
        Request(url, req, cbSuccess, cbFail);
    }

    public static void GameGet(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        // GameGet and GameGetConf send the same body with loadall true; only the url differs.
        req.AddField("loadall", true);
        Request(url, req, cbSuccess, cbFail);
    }

    //通用配置
    public static void GameGetConf(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        req.AddField("loadall", true);
        Request(url, req, cbSuccess, cbFail);
    }

    public static void PayApplyfor(string url, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject();
        Request(url, req, cbSuccess, cbFail);
    }

    public static void AdPacket(string url, int packet, System.Action<JSONObject> cbSuccess = null, System.Action<int, string> cbFail = null)
    {
        JSONObject req = new JSONObject    ();
        req.AddField("packet", packet);
        Request(url, req, cbSuccess, cbFail);
    }
}
