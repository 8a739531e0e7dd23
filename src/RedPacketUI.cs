/*
 * Red-packet popup that plays a rewarded video when the get button is pressed; on success it runs
 * the caller's action and closes. InitData either sets surprise mode through UIParams or a
 * numbered source with an action. OnClickGetBtn turns that choice into a pos field for the ad
 * request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RedPacketUI : MonoBehaviour
{
    public Button giveupBtn;
    public Button getBtn;

    private UIParams _uiParams;
    public Sprite[] titleSpriteArr;

    public Sprite[] raidersSpriteArr;
    public Image titleImg;
    public Image methodImage;
    /// <summary>
    /// Source index set by InitData(int, Action): 1 is sent as login, 2 as windfall, 3 as bubble,
    /// and index minus one picks the title sprite.
    /// </summary>
    private int _index;
    bool isAd = false;
    private string nickName;
    private Action _action;
    int openRedPacketUICount;

    private void Start()
    {
        giveupBtn.onClick.AddListener(OnClickGiveUpBtn);
        getBtn.onClick.AddListener(OnClickGetBtn);
    }

    /// <summary>
    /// The get button ignores taps for 0.6 seconds after each opening. The method image cycles with
    /// each opening: the first uses raidersSpriteArr[1], then [2], then [0].
    /// </summary>
    private void OnEnable()
    {
        getBtn.GetComponent<Image>().raycastTarget = false;
        GameCtrl.GetInstance().CheckShowInsterAD();
        methodImage.gameObject.SetActive(true);
        openRedPacketUICount++;
        methodImage.sprite = raidersSpriteArr[openRedPacketUICount % 3];
        methodImage.SetNativeSize();
        LeanTween.delayedCall(0.6f, res => { getBtn.GetComponent<Image>().raycastTarget = true; });
    }

    private void OnClickGetBtn()
    {
        {
            JSONObject jo = new JSONObject();

            // A non-null _uiParams takes precedence over _index; any other index sends no pos
            // field.
            if (_uiParams != null)
            {
                jo.AddField("pos", "surprise");
            }
            else if (_index == 1)
            {
                jo.AddField("pos", "login");

            }
            else if (_index == 2)
            {
                jo.AddField("pos", "windfall");

            }
            else if (_index == 3)
            {
                jo.AddField("pos", "bubble");

            }
            MySentManager.GetInstance().ADVideo(jo, VideoRedPacketSuccess, err =>
        {
        });
        }
    }

    public void InitData(UIParams cyp, string nickname = null)
    {
        _uiParams = cyp;
        nickName = nickname;
        titleImg.sprite = titleSpriteArr[3];

        // Reported only while the flag is 0. It is then set to 1 and saved, and TDManager zeroes
        // it when its stored date differs from today.
        if (!Convert.ToBoolean(TDManager.GetInstance().isParttakeSurpurse))
        {
            TDManager.GetInstance().isParttakeSurpurse = 1;
            PlayerPrefs.SetInt("isParttakeSurpurse", TDManager.GetInstance().isParttakeSurpurse);
            MySentManager.GetInstance().reportAppLog("parttake_surpurse");
        }
    }

    public void InitData(int index, Action action)
    {
        _action = action;
        _index = index;
        titleImg.sprite = titleSpriteArr[index - 1];

        _uiParams = null;
    }

    private void VideoRedPacketSuccess(JSONObject json)
    {
        isAd = true;
        _action?.Invoke();
        GameCtrl.GetInstance().CloseRedPacketUI();
    }

    private void Success(JSONObject js)
    {
    }

    private void OnClickGiveUpBtn()
    {
        GameCtrl.GetInstance().CloseRedPacketUI();
    }
}
