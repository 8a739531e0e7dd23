/*
 * Routes requests from the game to the Android side and back, and ties each asynchronous request
 * to its callbacks. A caller registers a Handler in a static dictionary under a key from
 * Constant.GetEventKay. It then sends that key with an action name to the Java bridge class, or
 * over HTTP. The reply returns through OnMessageReceive as JSON with the same "handler" key and
 * either "data" or "error". OnMessageReceive runs the matching callback and drops one-shot
 * handlers. Init must run first: it sets the instance that GetInstance returns, gives the
 * GameObject a fixed name and registers one persistent handler with no callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 消息管理器，作为一个中转：
/// 游戏端的消息管理器管理来自安卓端和iOS端的消息；用于发送从游戏端到安卓端或iOS端的消息
/// 安卓端的消息管理器管理来自游戏端的消息；用于发送从安卓端到游戏端的消息
/// iOS端的消息管理器管理来自游戏端的消息；用于发送从iOS端到游戏端的消息
/// </summary>
public class MySentManager : MonoBehaviour
{
    /// <summary>
    /// 安卓端桥接类
    /// </summary>
    private const string UnityBridgeClass = "com.teldalin.game.gzaxx.UnityBridge";

    /// <summary>
    /// Native端任务运行成功后的回调句柄
    /// </summary>
    private string _strNativeTaskSuccessHandlerKey;
    
    /// <summary>
    /// 消息处理器
    /// </summary>
    private class Handler
    {
        /// <summary>
        /// 是否自动移除注册项
        /// </summary>
        public readonly bool autoRemove;
        /// <summary>
        /// 原生执行成功后回调
        /// </summary>
        private readonly Action<JSONObject> _cbSuccess;
        /// <summary>
        /// 原生执行失败后回调
        /// </summary>
        private readonly Action<string> _cbFail;

        /// <summary>
        /// A Handler with both callbacks null is valid: Invoke and ErrorInvoke then do nothing.
        /// With autoRemove true (the default), OnMessageReceive deletes the entry after its first
        /// reply.
        /// </summary>
        public Handler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true)
        {
            _cbSuccess = cbSuccess;
            _cbFail = cbFail;
            this.autoRemove = autoRemove;
        }

        /// <summary>
        /// 调用原生成功回调
        /// </summary>
        /// <param name="data"></param>
        public void Invoke(JSONObject data = null)
        {
            _cbSuccess?.Invoke(data);
        }

        /// <summary>
        /// 调用原生失败回调
        /// </summary>
        /// <param name="error"></param>
        public void ErrorInvoke(string error)
        {
            _cbFail?.Invoke(error);
        }
    }

    /// <summary>
    /// 单例
    /// </summary>
    private static MySentManager _instance = null;

    /// <summary>
    /// 消息管理器的事件回调字典
    /// </summary>
    private static readonly Dictionary<string, Handler> _eventDictionary = new Dictionary<string, Handler>();

    /// <summary>
    /// Returns null until Init has run on some instance; a later Init on another instance replaces
    /// it.
    /// </summary>
    public static MySentManager GetInstance()
    {
        return _instance;
    }

    public void Init()
    {
        _instance = this;
        gameObject.name = "MySentManager";
        // Registers a handler with no callbacks and autoRemove false. Replies addressed to this
        // key are accepted, trigger nothing and never remove the entry, so every message sent with
        // this key can be answered any number of times.
        _strNativeTaskSuccessHandlerKey = AddMessageHandler(null, null, false);
    }

    /// <summary>
    /// 监听来自于安卓端或IOS端的消息并管理
    /// </summary>
    /// <param name="ags"></param>
    /// <exception cref="Exception"></exception>
    public void OnMessageReceive(params object[] ags)
    {
        // Expects the first argument to be the reply JSON string. An empty argument array or a
        // non-string first argument throws here, before any lookup.
        var strJsonData = (string)ags[0];
        var objJsonData = new JSONObject(strJsonData);

        // The key links the reply to the Handler registered before the request. For example,
        // AddMessageHandler returns key k, the outgoing message carries "handler": k, and a reply
        // {"handler": k, "data": {...}} runs that Handler's success callback with the inner
        // object.
        var strEventCBKey = objJsonData["handler"].str;
        if (_eventDictionary.TryGetValue(strEventCBKey, out var fragment))
        {
            // The mere presence of an "error" field picks the failure path, even if "data" is also
            // present.
            if (!objJsonData.HasField("error"))
            {
                fragment.Invoke(objJsonData["data"]);
            }
            else
            {
                fragment.ErrorInvoke(objJsonData["error"].str);
            }

            // Removal happens only after the callback returns, so a callback that throws leaves
            // its entry in the dictionary.
            if (fragment.autoRemove)
            {
                _eventDictionary.Remove(strEventCBKey);
            }
        }
        else
        {
            // Thrown for a key that was never registered or was already removed, for example a
            // second reply to a one-shot handler.
            throw new Exception("SentManager-------msg has no corresponding handler.");
        }
    }

    /// <summary>
    /// 向消息管理器中添加一个消息回调处理器
    /// </summary>
    /// <param name="cbSuccess">正常结束后回调</param>
    /// <param name="cbFail">发生错误后回调</param>
    /// <param name="autoRemove">是否自动自动移除处理器，默认值为true</param>
    /// <returns></returns>
    public string AddMessageHandler(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, bool autoRemove = true)
    {
        // Dictionary.Add throws on a duplicate key, so keys from GetEventKay must stay distinct
        // while their requests are outstanding.
        var strHandlerKey = Constant.GetEventKay();
        var itemHandler = new Handler(cbSuccess, cbFail, autoRemove);
        _eventDictionary.Add(strHandlerKey, itemHandler);
        return strHandlerKey;
    }

    /// <summary>
    /// 获取基础请求参数
    /// </summary>
    /// <returns></returns>
    public string GetReqBaseBean()
    {
        // The returned string is parsed as JSON by reportAppLog and used there as the base of each
        // log record.
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getRequestBody");
    }
    
    /// <summary>
    /// 获取androidId
    /// </summary>
    /// <returns></returns>
    public string GetAndroidId()
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getAndroidId");
    }

    /// <summary>
    /// 调用Android原生方法
    /// </summary>
    /// <param name="actionName">动作名</param>
    /// <param name="cbSuccess">成功回调</param>
    /// <param name="cbFail">失败成功回调</param>
    /// <param name="data">请求参数对象</param>
    public void CallAndroidNativeAsyncFunc(string actionName, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null, JSONObject data = null)
    {
        // One-shot entry: it stays in the dictionary until the native side replies with this key,
        // and is removed after that reply.
        var strHandlerKey = AddMessageHandler(cbSuccess, cbFail);
        var jsonMsg = new JSONObject();
        jsonMsg.AddField("action_name", actionName);
        jsonMsg.AddField("handler", strHandlerKey);
        if (data != null)
        {
            jsonMsg.AddField("params_data", data);
        }
        // Outgoing shape is {"action_name", "handler", "params_data"}, with "params_data" left out
        // when data is null.
        new AndroidJavaClass(UnityBridgeClass).CallStatic("postMessage", jsonMsg.ToString());
    }

    /// <summary>
    /// Price reported by the ready reward ad, or 10 when no reward ad is ready. The cooldown rule
    /// in ADVideo compares this against 10 and 20.
    /// </summary>
    public double GetNextVideoEcpm()
    {
        if (AdController.GetInstance().rewardAd.AdvPlaIsRead())
        {
            return AdController.GetInstance().rewardAd.checkAdStatus().adsource_price;
        }
        else
            return 10;
    }

    /// <summary>
    /// 观看视频广告
    /// </summary>
    public void ADVideo(JSONObject data, Action<JSONObject> cbComplete = null, Action<string> cbFail = null)
    {
        // Daily cap: once cur_ad_count reaches Constant.GetAdCount(), the player gets a toast and
        // cbFail receives the same message, and no ad is shown.
        if (GameManager.GetInstance().GetGameData().data.cur_ad_count >= Constant.GetAdCount())
        {
            GameCtrl.GetInstance().OpenToastUI($"视频观看已达上限，请明天再播！", "");
            cbFail?.Invoke("视频观看已达上限，请明天再播！");
            return;
        }

        // When no video click is pending and a reward ad is ready, the eCPM check below may start
        // a cooldown. Otherwise a running cooldown (downTime > 0) refuses the request with "视频未看".
        if (!GameManager.GetInstance().isClickVideo && isReadyToShow("reward"))
        {
            if (GameManager.GetInstance().GetGameData().data.cur_ad_count >= Constant.GetAdCount() && GetNextVideoEcpm() < 20)
            {
                GameManager.GetInstance().isClickVideo = true;
                // Cooldown length depends on the price. For example, eCPM 8 gives 10 seconds and
                // eCPM 15 gives 5 seconds, and the toast then shows that remaining time.
                if (GetNextVideoEcpm() < 10)
                {
                    GameManager.GetInstance().SetDownTime(10);
                }
                else if (GetNextVideoEcpm() < 20)
                {
                    GameManager.GetInstance().SetDownTime(5);
                }
                GameManager.GetInstance().StartDownTime();
                GameCtrl.GetInstance().OpenToastUI($"广告播放过于频繁，请稍后{GameManager.GetInstance().downTime}s后再试", "");
                cbFail?.Invoke("视频未看");
                return;
            }
        }
        else if (GameManager.GetInstance().downTime > 0)//视频广告在冷却时间内
        {
            GameCtrl.GetInstance().OpenToastUI($"广告播放过于频繁，请稍后{GameManager.GetInstance().downTime}s后再试", "");
            cbFail?.Invoke("视频未看");
            return;
        }

        // cbFail is also passed straight to ShowRewardAd, so ad-side failures reach the caller
        // without going through this lambda.
        AdController.GetInstance().ShowRewardAd(res =>
        {
            if (res["is_complete"].b)
            {
                // The count rises on any completed view, before the server report. It therefore
                // counts even if the later PostRequest fails.
                GameManager.GetInstance().GetGameData().data.cur_ad_count += 1;
                Debug.Log("视频广告已看完");
                // data must not be null here, since HasField is called on it. "pos" falls back to
                // "pos_unknown", and "is_complete" is removed so it is not sent to the server.
                res.AddField("pos", data.HasField("pos") ? data["pos"].str : "pos_unknown");
                res.AddField("trans_uuid", ADManager.GetInstance().reward_trace_uuid);
                res.AddField("slot_id", ADManager.GetInstance().slot_id);
                res.RemoveField("is_complete");

                // Positions that Constant.ADVideoIsSpecial flags skip the server report and
                // complete at once with an empty JSON object.
                bool isSpecial = Constant.ADVideoIsSpecial(res["pos"].ToString());

                if (!isSpecial)
                {
                    // On success the caller receives the response's own "data" field. Any request
                    // failure is reduced to "视频未看" and the server's error text is dropped.
                    PostRequest("ad/reward", res, json => { cbComplete?.Invoke(json["data"]); }, jo => { cbFail?.Invoke("视频未看"); });
                }
                else
                {
                    cbComplete?.Invoke(new JSONObject());
                }
            }
            else
            {
                Debug.Log("视频广告未看完");
                cbFail?.Invoke("视频未看完");
            }
        }, cbFail);
    }

    /// <summary>
    /// 观看全屏视频广告
    /// </summary>
    public void ShowFullVideoAd(JSONObject data, Action cbComplete = null, Action<string> cbFail = null)
    {
        // No daily cap or cooldown checks apply here. Only a result with "is_complete" true calls
        // cbComplete; anything else calls cbFail.
        AdController.GetInstance().ShowFullScreenAd(res1 =>
        {
            Debug.Log(res1.ToString());
            if (res1["is_complete"].b)
            {
                Debug.Log("全屏视频广告已看完(不是激励视频)");
                cbComplete?.Invoke();
            }
            else
            {
                Debug.Log("全屏视频广告未看完");
                cbFail?.Invoke("全屏视频广告未看完");
            }
        });
    }

    /// <summary>
    /// 向TD上报行为日志
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="channel"></param>
    /// <param name="adtype"></param>
    /// <param name="slot_id"></param>
    /// <param name="page"></param>
    public void reportAppLog(string pos, string channel = null, string adtype = null, string slot_id = null, string page = null)
    {
        JSONObject jo;
        // When isApprove is false, the native base request body is the starting point and group,
        // page, plan, channel and td_device_id are overwritten. Each is removed before it is
        // added, so each key appears once. When isApprove is true, an empty object is sent.
        if (!GameManager.GetInstance().isApprove) {
            jo = new JSONObject(GetReqBaseBean());
            if (jo.HasField("group"))
            {
                jo.RemoveField("group");
            }
            jo.AddField("group", GameManager.GetInstance().GetGameData().playerInfo.group);
            if (jo.HasField("page"))
            {
                jo.RemoveField("page");
            }
            jo.AddField("page", page);
            if (jo.HasField("plan"))
            {
                jo.RemoveField("plan");
            }
            jo.AddField("plan", GameManager.GetInstance().GetGameData().playerInfo.aid);
            if (jo.HasField("channel"))
            {
                jo.RemoveField("channel");
            }
            jo.AddField("channel", GameManager.GetInstance().GetGameData().playerInfo.group);

            if (jo.HasField("td_device_id"))
            {
                jo.RemoveField("td_device_id");
            }
            jo.AddField("td_device_id", TalkingDataGA.GetDeviceId());
        }
        else
        {
            jo = new JSONObject();
        }

        // channel, adtype and slot_id are passed to OnEvent as separate arguments and are not
        // written into the JSON.
        TDManager.GetInstance().OnEvent(pos, jo, channel, adtype, slot_id);
    }
    
    /// <summary>
    /// 请求app安装权限
    /// </summary>
    /// <param name="pos"></param>
    public void RequestInstallPersmission(string pos)
    {
        // Same message shape as CallAndroidNativeAsyncFunc, but no new handler is registered. Any
        // reply lands on the persistent no-op entry and leaves no one-shot entry behind.
        var objData = new JSONObject();
        objData.AddField("pos", pos);

        var jsonMsg = new JSONObject();
        jsonMsg.AddField("action_name", "requestInstallPersmission");
        // Uses _strNativeTaskSuccessHandlerKey, the persistent handler that Init registers.
        jsonMsg.AddField("handler", _strNativeTaskSuccessHandlerKey);
        jsonMsg.AddField("params_data", objData);

        new AndroidJavaClass(UnityBridgeClass).CallStatic("postMessage", jsonMsg.ToString());
    }
    
    /// <summary>
    /// 请求下载任务的信息
    /// </summary>
    /// <param name="cbSuccess"></param>
    public void CheckDownloadTaskFromLocal(Action<JSONObject> cbSuccess)
    {
        // Only a success callback is given. A failure reply still finds the entry and removes it,
        // but nothing is notified.
        CallAndroidNativeAsyncFunc("checkDownloadTaskFromLocal", cbSuccess);
    }

    /// <summary>
    /// 分享APP
    /// </summary>
    /// <param name="type">1是微信朋友圈，2是微信群，3是qq</param>
    /// <param name="imagePath">分享图片路径</param>
    public void ShareApp(int type, string imagePath)
    {
        var objData = new JSONObject();
        objData.AddField("icon", imagePath); // 分享图标
        objData.AddField("type", type); // 1是微信朋友圈，2是微信群，3是qq
        objData.AddField("content_type", 2); // 1是网页，2是图片
        // No callbacks are given, so the one-shot entry only serves to match the reply and is then
        // removed. CopyText and SaveImageToAlbum follow the same pattern.
        CallAndroidNativeAsyncFunc("shareApp", null, null, objData);
    }

    /// <summary>
    /// 复制文本到粘贴板
    /// </summary>
    /// <param name="text">复制的可粘贴的文本内容</param>
    public void CopyText(string text)
    {
        var objData = new JSONObject();
        objData.AddField("text", text);
        CallAndroidNativeAsyncFunc("copyText", null, null, objData);
    }

    /// <summary>
    /// 保存图片在相册中
    /// </summary>
    public void SaveImageToAlbum(string imagePath)
    {
        var objData = new JSONObject();
        objData.AddField("pic_path", imagePath);
        CallAndroidNativeAsyncFunc("saveImageToAlbum", null, null, objData);
    }

    /// <summary>
    /// 获取微信appID
    /// </summary>
    /// <returns></returns>
    public string GetWxAppId()
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getWxAppId");
    }

    /// <summary>
    /// Every type reports not ready while isApprove is true. Type strings are compared to the
    /// AdType enum names, for example "reward", and an unrecognised string returns false.
    /// </summary>
    public bool isReadyToShow(string adType)
    {
        if (GameManager.GetInstance().isApprove) {
            return false;
        }
        if (adType.Equals(EnumClass.AdType.instl.ToString()))
        {
            return AdController.GetInstance().interAd.AdvPlaIsRead();
        }
        if (adType.Equals(EnumClass.AdType.flow.ToString()))
        {
            return AdController.GetInstance().flowAd.AdvPlaIsRead();
        }
        if (adType.Equals(EnumClass.AdType.reward.ToString()))
        {
            return AdController.GetInstance().rewardAd.AdvPlaIsRead();
        }
        if (adType.Equals(EnumClass.AdType.fullvideo.ToString()))
        {
            return AdController.GetInstance().fullScreenAd.AdvPlaIsRead();
        }
        return false;
    }

    /// <summary>
    /// 将请求体字符串转换对应的新字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string GetEncrypteMsgBody(string str)
    {
        // SendPost passes the request body through this when IsEncypte is true, and passes the
        // response through GetDecrypteMsgBody.
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getencrypteMsgBody", str);
    }

    /// <summary>
    /// 将api服务接口返回的字符串转换对应的新字符串
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string GetDecrypteMsgBody(string str)
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getdecrypteMsgBody", str);
    }

    public string GetAdPlatform()
    {
        return "Topon";
    }

    /// <summary>
    /// Calls the bridge's taskJump directly instead of postMessage, with the persistent handler key
    /// embedded in the same JSON as the task fields.
    /// </summary>
    public void TaskJump(string action_type, string action, string pos)
    {
        Debug.Log($"TaskJump, action_type: {action_type}, action: {action}, pos: {pos}");
        var objData = new JSONObject();
        objData.AddField("action_type", action_type);
        objData.AddField("action", action);
        objData.AddField("pos", pos);
        objData.AddField("handler", _strNativeTaskSuccessHandlerKey);
        new AndroidJavaClass(UnityBridgeClass).CallStatic("taskJump", objData.ToString());
    }

    public void ShowMgxq(Action<JSONObject> cbSuccess)
    {
    }
    
    public void ShowCBD()
    {
    }

    public void ShowXianWan()
    {
    }

    public void ShowToastMsg(string data)
    {
    }

    /// <summary>
    /// 获取配置
    /// </summary>
    /// <returns></returns>
    public JSONObject GetConfig()
    {
        return new JSONObject();
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    /// <returns></returns>
    public GameData.PlayerInfo GetUserInfo()
    {
        return GameManager.GetInstance().GetGameData().playerInfo;
    }

    public void SetVibrator(long time)
    {
    }

    /// <summary>
    /// 获取服务端的用户身份token
    /// </summary>
    /// <returns></returns>
    public string GetUserToken()
    {
        // Reads playerInfo.token. SendPost instead takes its auth header from GameData.token.
        return GameManager.GetInstance().GetGameData().playerInfo.token;
    }

    public bool IsAdPermission()
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<bool>("isAdPermission");
    }

    public bool IsActiveAppAdPermission()
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<bool>("isActiveAppAdPermission");
    }

    public void RequestActivePersmission(string pos)
    {
        new AndroidJavaClass(UnityBridgeClass).CallStatic("requestActivePersmission", pos);
    }

    public bool IsLogin()
    {
        return true;
    }

    public void SetMaxLevel(int level)
    {
        new AndroidJavaClass(UnityBridgeClass).CallStatic("setMaxLevel", level);
    }

    public void AppExit()
    {
        new AndroidJavaClass(UnityBridgeClass).CallStatic("appExit");
    }

    public void RemoveAccount(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        CallAndroidNativeAsyncFunc("removeAccount", cbSuccess, cbFail);
    }

    public void LogOut(Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        CallAndroidNativeAsyncFunc("logOut", cbSuccess, cbFail);
    }
    
    /// <summary>
    /// 展示插屏广告
    /// </summary>
    /// <param name="pos">代码位</param>
    public void ShowInsterAd(string pos, Action<JSONObject> cbClose)
    {
        Debug.Log("----------------ShowInsterAd--pos " + pos);
        // While isApprove is true nothing is shown and cbClose is never called, so callers waiting
        // on it get no signal.
        if (!GameManager.GetInstance().isApprove)
        {
            AdController.GetInstance().ShowInterAd(cbClose);
        }
    }
    
    /// <summary>
    /// Same approval gate as above, without a close callback.
    /// </summary>
    public void ShowInsterAd(string pos = "")
    {
        Debug.Log("----------------ShowInsterAd--pos ");
        if (!GameManager.GetInstance().isApprove)
        {
            AdController.GetInstance().ShowInterAd(null);
        }
    }

    /// <summary>
    /// 展示信息流广告
    /// </summary>
    /// <param name="data"></param>
    public void ShowFlowAd(string data = "")
    {
        if (!GameManager.GetInstance().isApprove) {
            // Passes 0 to ShowFlowAd regardless of the data string.
            AdController.GetInstance().ShowFlowAd(0);
        }
    }

    /// <summary>
    /// 关闭信息流广告
    /// </summary>
    public void HideFlowAd(string data = "")
    {
        if (!GameManager.GetInstance().isApprove)
        {
            AdController.GetInstance().CloseFlowAd();
        }
    }

    /// <summary>
    /// 展示banner广告
    /// </summary>
    /// <param name="data"></param>
    public void ShowBannerAd(string data = "")
    {
    }

    /// <summary>
    /// 关闭banner广告
    /// </summary>
    public void HideBannerAd(string data = "")
    {
    }

    /// <summary>
    /// 展示开屏广告
    /// </summary>
    public void ShowSplashAd(string data = "")
    {
    }

    /// <summary>
    /// 关闭开屏广告
    /// </summary>
    public void HideSplash()
    {
    }

    public void ReportAppLog(string eventName, string data = null)
    {
    }

    public string IsRedConfig(string data)
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("isRedConfig", data);
    }
    
    public string GetUrl()
    {
        // Base address that PostRequest joins directly to the relative path, with no separator
        // added between them.
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<string>("getUrl");
    }

    /// <summary>
    /// 获取环境配置
    /// </summary>
    /// <returns></returns>
    public bool IsDebug() 
    {
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<bool>("isDeBug");
    }
    
    /// <summary>
    /// 是否加密通信
    /// </summary>
    /// <returns></returns>
    public bool IsEncypte()
    {
        // SendPost queries this separately for the request body and for the response.
        return new AndroidJavaClass(UnityBridgeClass).CallStatic<bool>("isEncypte");
    }

    //使用微信登录
    public void LoginWX()
    {
        // Results go out through EventBus rather than callbacks. On failure WX_LOGIN_FAIL is
        // emitted with a null payload, so the error text is lost.
        var strHandlerKey = AddMessageHandler(res =>
        {
            EventBus.GetInstance().Emit(EventDef.WX_LOGIN_SUCCESS, res);
        }, err => { EventBus.GetInstance().Emit(EventDef.WX_LOGIN_FAIL, null); });
        var jsonMsg = new JSONObject();
        jsonMsg.AddField("action_name", "loginWx");
        jsonMsg.AddField("handler", strHandlerKey);
        new AndroidJavaClass(UnityBridgeClass).CallStatic("postMessage", jsonMsg.ToString());
    }

    /// <summary>
    /// 发送Post请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="cbSuccess"></param>
    /// <param name="cbFail"></param>
    public void PostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess = null, Action<string> cbFail = null)
    {
        Debug.Log($"PostRequest, url: {url}, data: {(data != null ? data.ToString() : "null")}   ts ");
        
        // For example, PostRequest("ad/reward", ...) posts to GetUrl() + "ad/reward". The base URL
        // is read at call time.
        StartCoroutine(SendPost(GetUrl() + url, data, cbSuccess, cbFail));
    }
    
    /// <summary>
    /// 以POST请求发送数据
    /// </summary>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="cbSuccess"></param>
    /// <param name="cbFail"></param>
    /// <returns></returns>
    private IEnumerator<UnityWebRequestAsyncOperation> SendPost(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        UploadHandler uHandler;
        // The body is the JSON text as UTF-8, first transformed by the native side when IsEncypte
        // is true.
        if (IsEncypte()) {
            uHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(GetEncrypteMsgBody(data.ToString())));
        }
        else {
            uHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data.ToString()));
        }
        Debug.Log($"SendPost, url: {url}, data: {data.ToString()}");

        using var unityWeb = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
        unityWeb.uploadHandler = uHandler;
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        unityWeb.SetRequestHeader("X-Debug-Secret", "YOUR_DEBUG_SECRET");
        // The auth header is added only when GameData.token is non-empty.
        if (!Constant.IsNullStr(GameManager.GetInstance().GetGameData().token))
        {
            unityWeb.SetRequestHeader("X-Auth-Token", GameManager.GetInstance().GetGameData().token);
        }

        // The coroutine resumes here once the request has finished or failed.
        yield return unityWeb.SendWebRequest();

        // The handler is registered only after the response arrives and is resolved at once
        // through OnMessageReceive. HTTP results reach callers by the same route as native
        // replies, and the one-shot entry is removed immediately.
        var strHandlerKey = AddMessageHandler(cbSuccess, cbFail);
        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                // Only status 200 counts as success. Any other status that arrives without an
                // error string becomes an error such as "[204]".
                if (unityWeb.responseCode == 200)
                {
                    string responseJson;
                    if(IsEncypte()) {
                        responseJson = GetDecrypteMsgBody(unityWeb.downloadHandler.text);
                    }
                    else {
                        responseJson = unityWeb.downloadHandler.text;
                    }
                    
                    Debug.Log($"SendPost success, URL: {url}, response: {responseJson}");

                    var objData = new JSONObject();
                    objData.AddField("handler", strHandlerKey);
                    // The whole response body becomes "data", so cbSuccess receives the full
                    // response object. ADVideo then reads json["data"] from inside that object.
                    objData.AddField("data", new JSONObject(responseJson));

                    OnMessageReceive(objData.ToString());
                }
                else
                {
                    Debug.Log($"SendPost fail, URL: {url}, responseCode: [{unityWeb.responseCode}]");
                    var objData = new JSONObject();
                    objData.AddField("handler", strHandlerKey);

                    objData.AddField("error", $"[{unityWeb.responseCode}]");

                    OnMessageReceive(objData.ToString());
                }
            }
            else
            {
                Debug.Log($"SendPost fail, URL: {url}, error: {unityWeb.error}");

                var objData = new JSONObject();
                objData.AddField("handler", strHandlerKey);

                // A transport or HTTP error string from UnityWebRequest goes to cbFail unchanged.
                objData.AddField("error", unityWeb.error);

                OnMessageReceive(objData.ToString());
            }
        }
    }

    /// <summary>
    /// 以Android原生POST请求发送数据
    /// </summary>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="cbSuccess"></param>
    /// <param name="cbFail"></param>
    private void AndroidPostRequest(string url, JSONObject data, Action<JSONObject> cbSuccess, Action<string> cbFail)
    {
        // Sends the request through the native side instead of UnityWebRequest. "route_path"
        // carries the relative url, and the reply returns through OnMessageReceive with this
        // one-shot key.
        var strHandlerKey = AddMessageHandler(cbSuccess, cbFail);
        var jsonMsg = new JSONObject();
        jsonMsg.AddField("action_name", "requestNet");
        jsonMsg.AddField("route_path", url);
        jsonMsg.AddField("handler", strHandlerKey);

        if (data != null)
        {
            jsonMsg.AddField("params_data", data);
        }

        new AndroidJavaClass(UnityBridgeClass).CallStatic("postMessage", jsonMsg.ToString());
    }

    /// <summary>
    /// 从指定URL加载远程图片，并将图片以精灵的形式回调
    /// </summary>
    /// <param name="url"></param>
    /// <param name="onComplete"></param>
    public void LoadImageByURL(string url, Action<Sprite> onComplete)
    {
        StartCoroutine(LoadImage(url, onComplete));
    }
    
    /// <summary>
    /// 从指定URL加载远程图片，并将图片以精灵的形式回调
    /// </summary>
    /// <param name="url"></param>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    private IEnumerator<UnityWebRequestAsyncOperation> LoadImage(string url, Action<Sprite> onComplete)
    {
        // Used only for the elapsed-time log on success.
        var startTime = Time.time;
        using var unityWeb = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        unityWeb.downloadHandler = new DownloadHandlerTexture();

        yield return unityWeb.SendWebRequest();

        if (unityWeb.isDone)
        {
            if (unityWeb.error == null)
            {
                if (unityWeb.responseCode == 200)
                {
                    Debug.Log($"LoadImage success, URL: {url}, used time: {Math.Ceiling((Time.time - startTime) * 1000)}ms");
                    
                    Texture2D tex2D = ((DownloadHandlerTexture)unityWeb.downloadHandler).texture;
                    // The sprite covers the whole texture with a centre pivot. On any failure only
                    // a log is written and onComplete is never called.
                    var img = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                    onComplete?.Invoke(img);
                }
                else
                {
                    Debug.Log($"LoadImage fail，URL: {url}, responseCode: [{unityWeb.responseCode}]");
                }
            }
            else
            {
                Debug.Log($"LoadImage fail，URL: {url}, error: {unityWeb.error}");
            }
        }
    }
    
    /// <summary>
    /// 安装Apk(此方法的方法名不能修改)
    /// </summary>
    public void InstallApk(AndroidJavaObject obj, string path)
    {
        new AndroidJavaClass(UnityBridgeClass).CallStatic("installAPK", obj, path);
    }
}
