/*
 * Drives the acceleration tips popup. InitUI chooses between the red-packet panel and the plain
 * tip panel from the acc_tips_state of AccelerateManager's current reward. The amount it displays
 * comes from the reward passed in. Both buttons, and AddEnergySuccess, only ask GameCtrl to close
 * the popup. The two sprite lookups map manualAcceletateTipsType to title and content sprites.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccelerateTipsUI : MonoBehaviour
{
    public Image titleImg;
    public Image tipsTypeImg;
    public Text tipsTypeValueText;
    public Button sureGetBtn;
    public Button sureBtn;
    public Sprite titleGetRedPacketSp;
    public Sprite titleLayingProgressSp;
    public Sprite contentGetRedPacketSp;
    public Sprite contentLayingProgressSp;
    [HideInInspector]
    public EnumClass.ManualAccelerateTipsType manualAcceletateTipsType;
    public GameObject redOrProObj;
    public GameObject tipObj;
    public Sprite[] contentSp;

    /// <summary>
    /// Counts InitUI calls over this component's life; it alternates the content sprite when no
    /// reward is current.
    /// </summary>
    int count = 0;

    public Image contentImg;
    private ReceiveRewards popupReward;
    private int value;

    private void Start()
    {
        sureGetBtn.onClick.AddListener(OnClickSureGetBtn);
        sureBtn.onClick.AddListener(OnClickSureBtn);
    }

    private void OnClickSureGetBtn()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
    }
    void AddEnergySuccess()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
    }

    //重置手动加速提示类型
    public void ResetManualAccelerateTipsType()
    {
        manualAcceletateTipsType = EnumClass.ManualAccelerateTipsType.NoInterface;
    }

    private void OnClickSureBtn()
    {
        GameCtrl.GetInstance().CloseAccelerateTipsUI();
    }

    /// <summary>
    /// popupReward must be non-null when the current state is 1, since its rewards value is shown;
    /// a state other than 0, 1 or 2 leaves both panels as they were.
    /// </summary>
    public void InitUI(ReceiveRewards popupReward)
    {
        this.popupReward = popupReward;
        count++;
        if (AccelerateManager.GetInstance().CurReceoveRewards != null)
        {
            if (AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state == 1)
            {
                redOrProObj.SetActive(true);
                tipObj.SetActive(false);
                tipsTypeValueText.text = popupReward.rewards.ToString();
            }
            else if (AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state == 0 || AccelerateManager.GetInstance().CurReceoveRewards.acc_tips_state == 2)
            {
                tipObj.SetActive(true);
                redOrProObj.SetActive(false);
                // States 0 and 2 (acceleration) change the sprite only while rewards remain.
                if (GameManager.GetInstance().GetGameData().data.cur_receive_count < GameManager.GetInstance().GetGameData().finger_tap.Count)
                {
                    contentImg.sprite = contentSp[1];
                }
            }
        }
        else
        {
            tipObj.SetActive(true);
            redOrProObj.SetActive(false);
            // Alternates with each call: the first call uses contentSp[1], the second
            // contentSp[0], and so on, so contentSp needs at least two sprites.
            contentImg.sprite = contentSp[count % 2];

        }

    }

    /// <summary>
    /// Throws for any type other than RewardRedPacket or LayingProgress, including NoInterface,
    /// which ResetManualAccelerateTipsType sets.
    /// </summary>
    private Sprite GetTitleImgByValue()
    {
        switch (manualAcceletateTipsType)
        {
            case EnumClass.ManualAccelerateTipsType.RewardRedPacket:
                return titleGetRedPacketSp;
            case EnumClass.ManualAccelerateTipsType.LayingProgress:
                return titleLayingProgressSp;
            default:
                throw new Exception("Unsupported sign in status.");
        }
    }


    /// <summary>
    /// Same mapping as the title lookup, with the same exception for unsupported types.
    /// </summary>
    private Sprite GetContentImgByValue()
    {
        switch (manualAcceletateTipsType)
        {
            case EnumClass.ManualAccelerateTipsType.RewardRedPacket:
                return contentGetRedPacketSp;
            case EnumClass.ManualAccelerateTipsType.LayingProgress:
                return contentLayingProgressSp;
            default:
                throw new Exception("Unsupported sign in status.");
        }
    }


}
