/*
 * Scene-wide singleton that holds the panels under the Canvas, shows and hides them by toggling
 * their active state, and requests interstitial and flow ads through MySentManager alongside some
 * of them. Awake publishes the instance, and Init must run afterwards, before any panel method,
 * because it looks up the panels by name and fills someUIList, which HasOpenSomeUI scans.
 * Interstitial requests pass through the shared pos and action fields, which a delayed call reads
 * later. The nested Handlers type keeps string-keyed callbacks in eventDictionary, and every one
 * of its static helpers reaches that dictionary through the singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameCtrl : MonoBehaviour
{
    [HideInInspector]
    public GameObject canvas, mainUI,withdrawUI,taskUI,howToPlayUI,withdrawalsRecordUI,receiveCompleteUI,wXLoadingUI
        ,userAgreementUI,privacyPolicyUI,luckyTurntableUI,loadingUI,redPacketUI,accelerateTipsUI,clockInUI,guideMask,
        versionUpdateUI,certificationUI;
    
    /// <summary>
    /// Panels counted by HasOpenSomeUI; MainUI is not added, so it never counts as an open panel.
    /// </summary>
    private List<GameObject> someUIList = new List<GameObject>();
    public GameObject toastUIPrf;
    /// <summary>
    /// Set in Awake and read through GetInstance, so the static helpers below only work after this
    /// component has awoken.
    /// </summary>
    public static GameCtrl instance;
    /// <summary>
    /// Interstitial placement and completion callback, written by CheckShowInsterAD and read when
    /// the delayed ShowInsterAd fires.
    /// </summary>
    private string pos;
    private Action action;
    
    private bool isMenuMove;
    /// <summary>
    /// Most recently spawned toast, kept so OpenToastUI can remove it before spawning another.
    /// </summary>
    private GameObject laseToastUI;
    /// <summary>
    /// Callback registry keyed by string, maintained by the static Handlers helpers.
    /// </summary>
    public Dictionary<string, Handlers> eventDictionary = new Dictionary<string, Handlers>();

    private float moveTime = 0.3f;
    private float screenWidth = 1080;
    

    public static GameCtrl GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
         // Each Find result is dereferenced at once, so a missing Canvas or child name throws a
         // NullReferenceException and stops the rest of Init.
         canvas = GameObject.Find("Canvas").gameObject;
         mainUI = canvas.transform.Find("MainUI").gameObject;
         withdrawUI = canvas.transform.Find("WithdrawUI").gameObject;
         someUIList.Add(withdrawUI);
         loadingUI = canvas.transform.Find("LoadingUI").gameObject;
         someUIList.Add(loadingUI);
         luckyTurntableUI = canvas.transform.Find("TurntableUI").gameObject;
         someUIList.Add(luckyTurntableUI);
         certificationUI = canvas.transform.Find("CertificationUI").gameObject;
         someUIList.Add(certificationUI);
         wXLoadingUI = canvas.transform.Find("WXLoadingUI").gameObject;
         someUIList.Add(wXLoadingUI);
         redPacketUI = canvas.transform.Find("RedPacketUI").gameObject;
         someUIList.Add(redPacketUI);
         versionUpdateUI = canvas.transform.Find("UpdateVersionUI").gameObject;
         someUIList.Add(versionUpdateUI);
         receiveCompleteUI = canvas.transform.Find("ReceiveCompleteUI").gameObject;
         someUIList.Add(receiveCompleteUI);
         accelerateTipsUI = canvas.transform.Find("AccelerateTipsUI").gameObject;
         someUIList.Add(accelerateTipsUI);
         privacyPolicyUI = canvas.transform.Find("PrivacyPolicyUI").gameObject;
         someUIList.Add(privacyPolicyUI);
         userAgreementUI = canvas.transform.Find("UserAgreementUI").gameObject;
         someUIList.Add(userAgreementUI);
         withdrawalsRecordUI = canvas.transform.Find("WithdrawalsRecordUI").gameObject;
         someUIList.Add(withdrawalsRecordUI);

         
    }
    
    /// <summary>
    /// Defers the interstitial by a random 0.2 to 0.5 seconds. Calling again before it fires
    /// overwrites pos and action and schedules a second call, so every pending call uses the latest
    /// values; HideInsterAd cancels all of them.
    /// </summary>
    public void CheckShowInsterAD(string pos = null,Action action = null)
    {
        this.pos = pos;
        this.action = action;
        Invoke(nameof(ShowInsterAd),UnityEngine.Random.Range(0.2f, 0.5f));
    }
    
    /// <summary>
    /// With no placement the ad is requested with an empty placement and no callback, so the stored
    /// action never runs. Otherwise, once the ad reports back, the action runs and a flow ad is
    /// shown if the receive panel is still open at that moment.
    /// </summary>
    public void ShowInsterAd()
    {
        if(string.IsNullOrEmpty(pos))
        {
            MySentManager.GetInstance().ShowInsterAd("");
            return;
        }
       
        MySentManager.GetInstance().ShowInsterAd(pos, (res) =>
        {
            action?.Invoke();
            if (receiveCompleteUI.activeSelf)
            {
                MySentManager.GetInstance().ShowFlowAd("");
            }
        });
        
    }
    
    /// <summary>
    /// Cancels any ShowInsterAd still waiting on its delay; an ad already requested is not
    /// affected.
    /// </summary>
    public void HideInsterAd()
    {
        if(IsInvoking(nameof(ShowInsterAd)))
        {
            CancelInvoke(nameof(ShowInsterAd));
        }
    }
    
    /// <summary>
    /// Registers a PLAY_INSTER_AD listener only when data carries a true show_instl flag; a false
    /// flag does nothing and a missing one only logs. The lambda captures pos, so each registration
    /// shows the ad for its own placement.
    /// </summary>
    public static void CheckAddListenerInsterAD(JSONObject data,string pos)
    {
        if(data.HasField("show_instl"))
        {
            if(data["show_instl"].b)
            {
                EventBus.GetInstance().AddListener(EventDef.PLAY_INSTER_AD, e =>
                {

                    MySentManager.GetInstance().ShowInsterAd(pos);
                });
            }
        }
        else
        {
            Debug.Log($"---------------CheckAddListenerInsterAD---no show_instl ");
        }
    }
    /// <summary>
    /// Uses activeSelf, so a registered panel counts as open even when its parent is inactive.
    /// </summary>
    public bool HasOpenSomeUI()
    {
        foreach (var go in someUIList)
        {
            if (go.activeSelf)
                return true;
        }
        return false;
    }
    

    public void OpenMainUI()
    {
        mainUI.SetActive(true);
    }

    public void CloseMainUI()
    {
        mainUI.SetActive(false);
    }
    
    private void StartShowMenuMove()
    {
        isMenuMove = true;
    }
    
    private void StopShowMenuMove()
    {
        isMenuMove = false;
    }
    
    
    
     public void OpenCerificationUI()
    {
       certificationUI.SetActive(true);
    }

    public void CloseCerificationUI()
    {
        certificationUI.SetActive(false);
    }
    
    /// <summary>
    /// acc_tips_state picks the outcome: 4 shows only an interstitial, 0 does nothing, and any
    /// other value opens the panel, shows a flow ad and passes info to the panel.
    /// </summary>
    public void OpenAccelerateTipsUI(ReceiveRewards info)
    
    {
        if(info.acc_tips_state == 4)
        {
            MySentManager.GetInstance().ShowInsterAd("");
            
            return;
        }
        else if (info.acc_tips_state == 0)
        {
            return;
        }
        
        
        accelerateTipsUI.gameObject.SetActive(true);
        MySentManager.GetInstance().ShowFlowAd("");
        accelerateTipsUI.GetComponent<AccelerateTipsUI>().InitUI(info);
    }
    
    /// <summary>
    /// Also hides the flow ad that OpenAccelerateTipsUI shows.
    /// </summary>
    public void CloseAccelerateTipsUI()
    {
        accelerateTipsUI.gameObject.SetActive(false);
        MySentManager.GetInstance().HideFlowAd("");
    }
    
    public void OpenVersionUpdateUI()
    {
        versionUpdateUI.SetActive(true);
    }

    public void CloseVersionUpdateUI()
    {
        versionUpdateUI.SetActive(false);
    }
    
    public void OpenClockInUI()
    {
        clockInUI.SetActive(true);
    }
    public void CloseClockInUI()
    {
        clockInUI.SetActive(false);
    }
    
    /// <summary>
    /// The panel is activated before InitData, so its enable logic runs first and the data arrives
    /// afterwards; the overload below follows the same order.
    /// </summary>
    public void OpenRedPacketUI(UIParams cyp = null)
    {
        redPacketUI.SetActive(true);
        redPacketUI.GetComponent<RedPacketUI>().InitData(cyp);
    }
    
    public void OpenRedPacketUI(int index,Action action = null)
    {
        redPacketUI.SetActive(true);
        redPacketUI.GetComponent<RedPacketUI>().InitData(index, action);
    }
    
    public void CloseRedPacketUI()
    {
        redPacketUI.gameObject.SetActive(false);
    }
    
    public void OpenLoadingUI()
    {
        loadingUI.SetActive(true);
    }

    public void CloseLoadingUI()
    {
        loadingUI.SetActive(false);
    }
    
    /// <summary>
    /// Reads the bar's size from the first active Scrollbar under loadingUI; unlike
    /// SetLoadingProgress it skips inactive children.
    /// </summary>
    public float GetLoadingProgress()
    {
        return loadingUI.transform.GetComponentInChildren<Scrollbar>().size;
    }
    
    /// <summary>
    /// Scrollbar size is a 0 to 1 fraction, so 0.5 fills half the bar; inactive children are
    /// searched too, so progress can be set while the panel is hidden.
    /// </summary>
    public void SetLoadingProgress(float p)
    {
        loadingUI.transform.GetComponentInChildren<Scrollbar>(true).size = p;
    }
    
    public void OpenLuckyTurntableUI()
    {
        luckyTurntableUI.SetActive(true);
    }
    
    public void CloseLuckyTurntableUI()
    {
        luckyTurntableUI.SetActive(false);
    }
    
    
    /// <summary>
    /// Keeps at most one toast: the previous one is destroyed immediately, not at frame end, so it
    /// is gone before the new one is created under the Canvas. A toast already removed through
    /// CloseToastUI compares equal to null and is skipped.
    /// </summary>
    public void OpenToastUI(string msg,string title = "")
    {
        if(laseToastUI != null)
        {
            DestroyImmediate(laseToastUI);
        }
        laseToastUI = GameObject.Instantiate(toastUIPrf, canvas.transform);
        laseToastUI.GetComponent<ToastUI>().Init(msg,title);
    }
    

    /// <summary>
    /// Destroys the given toast at the end of the frame; laseToastUI still refers to it until the
    /// next OpenToastUI.
    /// </summary>
    public void CloseToastUI(GameObject obj)
    {
        Destroy(obj);
    }
    
    
    
    
   
    /// <summary>
    /// Activates the receive panel, then hands it the raw string and the special flag through
    /// ReceiveCompleteUI.Init.
    /// </summary>
    public void OpenReceiveUI(string jo,bool isSpecial = false)
    {
        receiveCompleteUI.SetActive(true);
        receiveCompleteUI.GetComponent<ReceiveCompleteUI>().Init(jo, isSpecial);
    }
    
    
    /// <summary>
    /// Also hides the flow ad and cancels any interstitial still waiting on its random delay.
    /// </summary>
    public void CloseReceiveUI()
    {
        receiveCompleteUI.SetActive(false);

        MySentManager.GetInstance().HideFlowAd("");
        HideInsterAd();
    }
    
    public void OpenUserAgreementUI()
    {
        userAgreementUI.SetActive(true);
    }

    public void CloseUserAgreementUI()
    {
        userAgreementUI.SetActive(false);
    }

    
    public void OpenPrivacyPolicyUI()
    {
        privacyPolicyUI.SetActive(true);
    }

    public void ClosePrivacyPolicyUI()
    {
        privacyPolicyUI.SetActive(false);
    }

    
    
    public void OpenWXLoadingUI()
    {
        wXLoadingUI.SetActive(true);
    }

    public void CloseWXLoadingUI()
    {
        wXLoadingUI.SetActive(false);
    }

    /// <summary>
    /// This overload only activates the panel and shows a flow ad; jo and uiType are not passed on,
    /// so the panel keeps whatever its Init last received.
    /// </summary>
    public void OpenReceiveUI(JSONObject jo,string uiType)
    {
        receiveCompleteUI.SetActive(true);
        MySentManager.GetInstance().ShowFlowAd("");
    }
    
    
    public void OpenHowToPlayUI()
    {
        howToPlayUI.SetActive(true);
    }

    public void CloseHowToPlayUI()
    {
        howToPlayUI.SetActive(false);
    }
    
    #region 提现
    
    public void OpenWithdrawUI()
    {
        withdrawUI.SetActive(true);
        
    }

    public void CloseWithdrawUI()
    {
        withdrawUI.SetActive(false);
    }
    
    public void OpenWithdrawalsRecordUI()
    {
        withdrawalsRecordUI.SetActive(true);
        
    }

    public void CloseWithdrawalsRecordUI()
    {
        withdrawalsRecordUI.SetActive(false);
    }
    
    
    #endregion

    
    #region 静态存储
    /// <summary>
    /// Entry in eventDictionary that pairs a success callback and a failure callback with optional
    /// JSON data and its type string.
    /// </summary>
    public class Handlers
    {
        private string key;
        public JSONObject data;
        public string type;
        public Action<string> successCallback;
        public Action<string> failCallback;


        public void Invoke(string data)
        {
            successCallback?.Invoke(data);
        }

        public void ErrorInvoke(string error)
        {
            failCallback?.Invoke(error);
        }


        /// <summary>
        /// One-shot dispatch: runs the success callback with data, then removes the key, and
        /// returns false if no entry existed. Because removal comes after the call, a handler
        /// registered again under the same key from inside the callback is removed too.
        /// </summary>
        public static bool InvokeKeyAndRemove(string key, string data = null)
        {
            if (GameCtrl.GetInstance().eventDictionary.TryGetValue(key, out Handlers handler))
            {
                handler.Invoke(data);
                GameCtrl.GetInstance().eventDictionary.Remove(key);
                return true;
            }
            else
            {
                return false;
            } 
        }

        /// <summary>
        /// Runs the success callback but keeps the entry, so it can fire again; an unknown key is
        /// ignored.
        /// </summary>
        public static void InvokeKey(string key, string data = null)
        {
            if (GameCtrl.GetInstance().eventDictionary.TryGetValue(key, out Handlers handler))
            {
                handler.Invoke(data);
            }
            
        }
        
        /// <summary>
        /// Removing a key that is absent does nothing.
        /// </summary>
        public static void RemoveListener(string key)
        {
            GameCtrl.GetInstance().eventDictionary.Remove(key);
        }

        /// <summary>
        /// 只增加静态的监听
        /// </summary>
        /// <param name="tempKey"></param>
        /// <param name="successCb"></param>
        /// <param name="failCb"></param>
        public static void AddStaticListener(string tempKey, Action<string> successCb, Action<string> failCb = null, JSONObject data  = null)
        {
            // An existing entry wins: a second registration under the same key is ignored, and the
            // first callbacks and data stay in place.
            if (GameCtrl.GetInstance().eventDictionary.TryGetValue(tempKey, out Handlers handler))
            {
                
            }
            else
            {
                handler = new Handlers();
                if (data != null)
                {
                    handler.data = data;
                    // type is set only when data has a type field; otherwise it stays null.
                    if (data.HasField("type"))
                    {
                        handler.type = data["type"].str;
                    }

                }

                handler.key = tempKey;
                handler.successCallback = successCb;
                handler.failCallback = failCb;


                GameCtrl.GetInstance().eventDictionary.Add(tempKey, handler);
            }
        }
    }


    #endregion
}
