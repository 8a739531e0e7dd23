/*
 * Drives start-up for a star-matching game. Awake sets the singleton and allocates the star grid,
 * then Start runs registration, WeChat binding and login through RequestUtils callbacks before
 * fetching remote config and showing the main UI. Player, token and config data all go into one
 * GameData object, which callers reach through GetGameData. Login and the binding path each run a
 * loading-bar tween, and StartGame returns early once mainUI is active, so a second completion
 * does nothing. The rest builds, scans and clears a MAX_ROW by MAX_COL grid of randomly coloured
 * stars, animates a guide hand and runs a one-second countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
    public int MAX_ROW;
    public int MAX_COL;
    public Transform starGrid;
    /// <summary>
    /// Indexed [row, col] and allocated in Awake from the inspector values of MAX_ROW and MAX_COL,
    /// so changing those at run time does not resize it. Every scan below skips null cells.
    /// </summary>
    public Star[,] StarList;
    public GameObject redStarPrefab;
    public GameObject blueStarPrefab;
    public GameObject yellowStarPrefab;
    public GameObject purpleStarPrefab;
    public GameObject greenStarPrefab;
    public GameObject guideHand;
    /// <summary>
    /// Set in Awake. GetInstance returns null before then, and the last GameManager to wake
    /// replaces any earlier one.
    /// </summary>
    private static GameManager instance;
    private MySentManager SentManager;  //自己封装广告
    [HideInInspector]//是否授权
    public bool isApprove;
    [HideInInspector]//记录总得钱
    public int score;
    [HideInInspector]
    public int lv;
    public Button flowCloseBtn;

    #region  数据
    GameData gameData;
    #endregion

    public GameObject hand;
    [HideInInspector]
    public bool isClickVideo;
    [HideInInspector]
    public int downTime;//倒计时

    /// <summary>
    /// Kept so that OnDestroy can remove the same delegate that WxBind registered.
    /// </summary>
    private Action<object> wxLoginListener;

    public GameData GetGameData()
    {
        return this.gameData;
    }

    public static GameManager GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
        AddBtnListener();
        // MAX_ROW and MAX_COL must already be set in the inspector, because the grid is sized only
        // here.
        StarList = new Star[MAX_ROW, MAX_COL];
        this.isApprove = true;
        this.gameData = new GameData();
        CashDataManager.GetInstance();
        AdController.GetInstance();
        // Requires a scene object named MySentManager that carries this component. Init runs
        // before IsDebug is queried.
        SentManager = GameObject.Find("MySentManager").GetComponent<MySentManager>();
        SentManager.Init();
        // Logging through Debug is switched off entirely unless IsDebug reports true.
        if (SentManager.IsDebug()) {
            Debug.unityLogger.logEnabled = true;
        }
        else {
            Debug.unityLogger.logEnabled = false;
        }
    }
    
    //微信绑定成功
    public void WxBindSuccess(JSONObject obj)
    {
        // A stored cur_player_info other than "0" wins over the incoming obj, which is used and
        // saved only when nothing has been stored. The stored text is parsed and re-serialized
        // before JsonUtility reads it.
        if (SharedPreUtils.GetInstance().getstring("cur_player_info") != "0")
        {
            string jsonPlayerInfo = new JSONObject(SharedPreUtils.GetInstance().getstring("cur_player_info")).ToString();
            this.gameData.playerInfo = JsonUtility.FromJson<GameData.PlayerInfo>(jsonPlayerInfo);
        }
        else
        {
            SharedPreUtils.GetInstance().putstring("cur_player_info", obj.ToString());
            this.gameData.playerInfo = JsonUtility.FromJson<GameData.PlayerInfo>(obj.ToString());
        }
        // The token comes from whichever record was chosen and is persisted before the login
        // request.
        this.gameData.token = this.gameData.playerInfo.token;
        SharedPreUtils.GetInstance().putstring("token", this.gameData.token);
        RequestUtils.UserLogin("user/login", LoginSuccess, (err, msg) =>
        {
            GameCtrl.GetInstance().OpenToastUI(msg);
        });
    }

    /// <summary>
    /// Does the same work as the success callback in Login, for logins started from WxBindSuccess.
    /// A change to one needs the same change in the other.
    /// </summary>
    private void LoginSuccess(JSONObject obj)
    {
        // Each string field is read with its double quotes stripped. A missing or empty group or
        // aid falls back to a fixed placeholder, and a missing create_time falls back to the
        // current timestamp.
        if (obj.HasField("group") && !Constant.IsNullStr(obj["group"].ToString().Replace("\"", "")))
        {
            this.gameData.playerInfo.group = obj["group"].ToString().Replace("\"", "");
        }
        else
        {
            this.gameData.playerInfo.group = "common_xxxxx";
        }
        if (obj.HasField("aid") && !Constant.IsNullStr(obj["aid"].ToString().Replace("\"", "")))
        {
            this.gameData.playerInfo.aid = obj["aid"].ToString().Replace("\"", "");
        }
        else
        {
            this.gameData.playerInfo.aid = "common_xxxxx";
        }
        if (obj.HasField("create_time") && !Constant.IsNullStr(obj["create_time"].ToString().Replace("\"", "")))
        {
            this.gameData.playerInfo.create_time = obj["create_time"].ToString().Replace("\"", "");
        }
        else
        {
            this.gameData.playerInfo.create_time = Constant.GetTimeStamp().ToString();
        }
        // reward_today_count and remain_packet are read without a HasField check, unlike the
        // fields above.
        this.gameData.data.cur_ad_count = obj["reward_today_count"].ToInt();
        this.gameData.data.total_packet =  obj["remain_packet"].ToInt();
        EventBus.GetInstance().Emit("--refresh-money-count--", null);
        // Config is fetched only after the login data has been stored and the money display
        // refreshed.
        InitData();
    }

    private void InitData()
    {
        // The success callback's parameter, named err, holds the response. Entries are appended to
        // gameData.finger_tap and gameData.wheel_term, and nothing here clears those lists first.
        RequestUtils.GameGetConf("game/getConf", (JSONObject err) =>
        {
            this.gameData.config = JsonUtility.FromJson<GameData.Config>(err["conf"].ToString());
            for(int i = 0; i < err["finger_tap"].Count; i++)
            {
                ReceiveRewards receData = new ReceiveRewards();
                // A reward written as a range such as "10-20" gives a random value from 10 to 20,
                // because the +1 makes the exclusive upper bound of Range inclusive. Any other
                // value is read as a plain integer.
                if(err["finger_tap"][i][0].ToString().Replace("\"","").Contains("-")) {
                    receData.rewards = UnityEngine.Random.Range(int.Parse(err["finger_tap"][i][0].ToString().Replace("\"","").Split('-')[0]),int.Parse(err["finger_tap"][i][0].ToString().Replace("\"","").Split('-')[1]) + 1);
                } else {
                    receData.rewards = err["finger_tap"][i][0].ToInt();
                }
                // Each further element is a "state-weight" pair. With three or more elements, only
                // elements 1 and 2 are weighed. GetIndex picks between their weights, and the
                // result is shifted by one because element 0 holds the reward.
                if(err["finger_tap"][i].list.Count > 2) {
                    List<int> randomArr = new List<int>();
                    randomArr.Add(int.Parse(err["finger_tap"][i][1].ToString().Replace("\"","").Split('-')[1]));
                    randomArr.Add(int.Parse(err["finger_tap"][i][2].ToString().Replace("\"","").Split('-')[1]));
                    int index = Constant.GetIndex(randomArr);
                    receData.acc_tips_state = int.Parse(err["finger_tap"][i][index + 1].ToString().Replace("\"","").Split('-')[0]);
                } else {
                    // With a single "state-weight" entry, the state is applied when a roll from 0
                    // to 99 is below the weight. For example, a weight of 30 succeeds on 30 of 100
                    // rolls.
                    if(UnityEngine.Random.Range(0,100) < int.Parse(err["finger_tap"][i][1].ToString().Replace("\"","").Split('-')[1])) {
                        receData.acc_tips_state = int.Parse(err["finger_tap"][i][1].ToString().Replace("\"","").Split('-')[0]);
                    }
                }
                // acc_tips_state keeps its default when the single-entry roll fails.
                this.gameData.finger_tap.Add(receData);
            }
            // Runs after all finger_tap rewards exist and before the wheel terms are read.
            AccelerateManager.GetInstance().InitPopupReward(true);
            for(int j = 0; j < err["wheel_term"].Count; j++) {
                GameData.Wheel wheelNode = new GameData.Wheel();
                // Each wheel entry is a two-element array holding a lower and an upper value.
                wheelNode.downValue = err["wheel_term"][j][0].ToInt();
                wheelNode.upValue = err["wheel_term"][j][1].ToInt();
                this.gameData.wheel_term.Add(wheelNode);
            }
            AdSettings adsettings = JsonUtility.FromJson<AdSettings>(err["adconf"].ToString());
            ADManager.GetInstance().SetAdSetting(adsettings);
            // The quotes around the URL string are stripped before it is stored.
            CoerceUpdate.DownLoadApkUrl = err["ver_url"].ToString().Replace("\"","");
        }, (errcode, err) =>
        {
            GameCtrl.GetInstance().OpenToastUI(err);
        });
    }

    private void EditorInitData()
    {
        TextAsset confText = Resources.Load<TextAsset>("Data/conf");
        // The Replace calls unwrap arrays stored as quoted strings, turning "[ and ]" into bare
        // brackets so they parse as JSON arrays. Only config and ad settings are loaded here, not
        // finger_tap or the wheel terms.
        JSONObject confObj = new JSONObject(confText.ToString().Replace("\"[", "[").Replace("]\"", "]"));
        this.gameData.config = JsonUtility.FromJson<GameData.Config>(confObj["conf"].ToString());

        TextAsset adconfText = Resources.Load<TextAsset>("Data/adconf");
        JSONObject adconfObj = new JSONObject(adconfText.ToString().Replace("\"[", "[").Replace("]\"", "]"));
        AdSettings adSettings = JsonUtility.FromJson<AdSettings>(adconfObj["adconf"].ToString());
        ADManager.GetInstance().SetAdSetting(adSettings);
    }

    void Register()
    {
        // The presence check uses PlayerPrefs directly, while the value is read through
        // SharedPreUtils. On both branches WxBind follows once gameData holds a token.
        if (PlayerPrefs.HasKey("token"))
        {
            this.gameData.token = SharedPreUtils.GetInstance().getstring("token");
            WxBind();
        } else {
            RequestUtils.UserRegister("user/register", (JSONObject res) => {
                Debug.Log("注册成功");
                this.gameData.token = res["token"].ToString().Replace("\"", "");
                SharedPreUtils.GetInstance().putstring("token", this.gameData.token);
                WxBind();
            }, (int code, string str) => {
                // After a failed registration, no binding, login or game start follows from here.
                Debug.Log("注册失败");
            });
        }
    }

    void WxBind()
    {
        // While the account is unbound, the binding waits for the WX_LOGIN_SUCCESS event. The
        // listener is removed in OnDestroy.
        if(SharedPreUtils.GetInstance().getInt("isbindwx") == 0)
        {
            GameCtrl.GetInstance().OpenWXLoadingUI();
            EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, wxLoginListener = (object p) =>
            {
                // The event payload must be a JSONObject with a code field. Its ToString is passed
                // on without stripping quotes.
                RequestUtils.UserWxBind("user/wxbind", ((JSONObject)p)["code"].ToString(), (JSONObject res) => {
                    SharedPreUtils.GetInstance().putInt("isbindwx", 1);
                    // A successful bind replaces the whole playerInfo with the response.
                    this.gameData.playerInfo = JsonUtility.FromJson<GameData.PlayerInfo>(res.ToString());
                    GameCtrl.GetInstance().CloseWXLoadingUI();
                    CloseLoading();
                },
                (int code, string err) => {
                    Debug.Log(err);
                });
            });
        } else {
            GameCtrl.GetInstance().CloseWXLoadingUI();
            CloseLoading();
        }
        // Login is called at once on both branches without waiting for the bind to finish, so its
        // tween and the tween in CloseLoading may run together.
        Login();
    }

    void Login()
    {
        // Handles the fields the same way as LoginSuccess.
        RequestUtils.UserLogin("user/login", (JSONObject obj) => {
            if (obj.HasField("group") && !Constant.IsNullStr(obj["group"].ToString().Replace("\"", "")))
            {
                this.gameData.playerInfo.group = obj["group"].ToString().Replace("\"", "");
            }
            else
            {
                this.gameData.playerInfo.group = "common_xxxxx";
            }
            if (obj.HasField("aid") && !Constant.IsNullStr(obj["aid"].ToString().Replace("\"", "")))
            {
                this.gameData.playerInfo.aid = obj["aid"].ToString().Replace("\"", "");
            }
            else
            {
                this.gameData.playerInfo.aid = "common_xxxxx";
            }
            if (obj.HasField("create_time") && !Constant.IsNullStr(obj["create_time"].ToString().Replace("\"", "")))
            {
                this.gameData.playerInfo.create_time = obj["create_time"].ToString().Replace("\"", "");
            }
            else
            {
                this.gameData.playerInfo.create_time = Constant.GetTimeStamp().ToString();
            }
            this.gameData.data.cur_ad_count = obj["reward_today_count"].ToInt();
            this.gameData.data.total_packet = obj["remain_packet"].ToInt();
            EventBus.GetInstance().Emit("--refresh-money-count--", null);
            InitData();
            // The bar is animated from its current value to full over 1 second before play begins.
            // StartGame also runs from CloseLoading; whichever bar ends first starts the game.
            LeanTween.value(GameCtrl.GetInstance().loadingUI, GameCtrl.GetInstance().GetLoadingProgress(), 1f, 1f).setOnUpdate((float val) => {
                GameCtrl.GetInstance().SetLoadingProgress(val);
            }).setOnComplete(()=>{
                StartGame();
                GameCtrl.GetInstance().CloseLoadingUI();
            });
        }, (int code, string str) => {
            Debug.Log("登录失败");
        });
    }

    public void CloseLoading()
    {
        // Always animates from 0 to full over 5 seconds, whatever the bar currently shows. It
        // closes the loading UI before StartGame, the reverse of the order used in Login.
        LeanTween.value(GameCtrl.GetInstance().loadingUI, 0f, 1f, 5f).setOnUpdate((float val) => {
            GameCtrl.GetInstance().SetLoadingProgress( val);
        }).setOnComplete(()=>{
            GameCtrl.GetInstance().CloseLoadingUI();
            StartGame();
        });
    }

    
    void StartGame()
    {
        // This guard makes later calls, from the other tween or after LoginUI has shown the main
        // UI, return without emitting START_GAME again.
        if (GameCtrl.instance.mainUI.activeSelf)
        {
            return;
        }
        GameCtrl.instance.mainUI.SetActive(true);
        // 1 is passed as the fallback for cur_lv.
        lv = CacheDataMgr.GetInstance().GetInt("cur_lv", 1);
        EventBus.GetInstance().Emit(EventDef.START_GAME, lv);
    }


    void AddBtnListener()
    {
        flowCloseBtn.onClick.AddListener(OnClickFlowCloseBtn);
    }

    //显示流量关闭按钮
    public void ShowFlowCloseBtn()
    {
        flowCloseBtn.gameObject.SetActive(true);
        // The button is moved to a fixed local position each time it is shown.
        flowCloseBtn.transform.localPosition = new Vector3(515, -235);
    }
    //隐藏按钮
    public void HideFlowCloseBtn()
    {
        flowCloseBtn.gameObject.SetActive(false);
    }

    private void OnClickFlowCloseBtn()
    {
        flowCloseBtn.gameObject.SetActive(false);
        // Closing hides the button and destroys the current flow ad through AdController.
        AdController.GetInstance().flowAd.DestroyFlowAd();
    }


    
    
    //创建关卡星星
    public void CreateStarList()
    {
        for (int i = 0; i < MAX_ROW; i++)
        {
            for (int j = 0; j < MAX_COL; j++)
            {
                // Fills every cell with a new star, overwriting whatever reference the cell held.
                GameObject starObj = Instantiate(GetRandomPrefab(), Vector3.zero, Quaternion.identity);
                starObj.transform.SetParent(starGrid);
                // Scale is reset after parenting so that the star keeps a unit local scale under
                // starGrid.
                starObj.transform.localScale = Vector3.one;
                Star star = starObj.GetComponent<Star>();
                star.row = i;
                star.col = j;
                star.SetPos();
                StarList[i, j] = star;
            }
        }
    }

    private GameObject GetRandomPrefab()
    {
        // The integer Range excludes 5, so rand is 0 to 4, one for each colour.
        int rand = UnityEngine.Random.Range(0, 5);
        GameObject starPrefab = redStarPrefab;

        switch (rand)
        {
            case 0:
                starPrefab = redStarPrefab;
                break;
            case 1:
                starPrefab = blueStarPrefab;
                break;
            case 2:
                starPrefab = yellowStarPrefab;
                break;
            case 3:
                starPrefab = purpleStarPrefab;
                break;
            case 4:
                starPrefab = greenStarPrefab;
                break;
        }
        return starPrefab;
    }

    /// <summary>
    /// Returns true as soon as any star's same-colour group from StarDataManager has more than one
    /// member. It returns false for a grid with no stars or with no such group.
    /// </summary>
    public bool IsHaveSameColor()
    {
        for (int i = 0; i < StarList.GetLength(0); i++)
        {
            for (int j = 0; j < StarList.GetLength(1); j++)
            {
                if (StarList[i, j] != null)
                {
                    if (StarDataManager.GetInstance().getBlocksInSameColor(StarList[i, j]).Count > 1)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the non-null cells. On a 10 by 10 grid with 7 cells emptied it returns 93.
    /// </summary>
    public int HaveStar()
    {
        int cnt = 0;
        for (int i = 0; i < StarList.GetLength(0); i++)
        {
            for (int j = 0; j < StarList.GetLength(1); j++)
            {
                if (StarList[i, j] != null)
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    public void DestoryStars()
    {
        // Started by name, so StopCoroutine with the same string can halt it.
        StartCoroutine("DestoryStar");
    }

    IEnumerator DestoryStar()
    {
        for (int i = 0; i < StarList.GetLength(0); i++)
        {
            for (int j = 0; j < StarList.GetLength(1); j++)
            {
                if (StarList[i, j] != null)
                {
                    // The wait comes before each Clear, so stars go one at a time. With 100 stars
                    // the sweep takes at least about one second, since each wait lasts at least a
                    // frame.
                    yield return new WaitForSeconds(0.01f);
                    StarList[i, j].Clear();
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        GameCtrl.GetInstance().Init();
        // AudioCtrl is created only when no object with that tag exists, so an existing one is
        // reused rather than duplicated.
        if (GameObject.FindGameObjectWithTag("AudioCtrl") == null)
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/Audio/AudioCtrl"));
        }
        Register();
    }

    private void OnDestroy()
    {
        EventBus.GetInstance().RemoveListener(EventDef.WX_LOGIN_SUCCESS, wxLoginListener);
    }

    public void FingerShowOrHide(bool isShow) {
        if(isShow) {
            LeanTween.scale(hand, Vector3.one, 0.2f);
        } else {
            LeanTween.scale(hand, Vector3.zero, 0.2f);
            // After the 0.2 second shrink, any tween still on the hand, including the
            // PlayFingerAnimation loop, is cancelled and the scale is forced to zero. The null
            // check covers a hand destroyed in the meantime.
            LeanTween.delayedCall(0.2f, () => {
                if(hand != null) {
                    LeanTween.cancel(hand);
                    hand.transform.localScale = Vector3.zero;
                }
            });
        }
    }

    void PlayFingerAnimation() {
        // Cancelling first keeps the loops from stacking. Each cycle grows the hand to 1.2 over 1
        // second, returns it to 1 over 1 second, then calls itself, so it runs until cancelled.
        LeanTween.cancel(hand);
        LeanTween.scale(hand, Vector3.one * 1.2f, 1f).setOnComplete(() => {
            LeanTween.scale(hand, Vector3.one, 1f).setOnComplete(() => {
                PlayFingerAnimation();
            });
        });
    }

    public void SetDownTime(int interval) {
        downTime = interval;
    }

    public void StartDownTime() {
        // The first tick fires at once, so a downTime of 3 reaches 2 immediately, then 1 and 0 one
        // and two seconds later, when the repeat stops. Each call adds another repeating invoke.
        InvokeRepeating("DownTime", 0f, 1f);
    }

    void DownTime() {
        downTime--;
        // Using <= stops the repeat even when downTime starts at zero or below.
        if(downTime <= 0) {
            CancelInvoke("DownTime");
        }
    }
}
