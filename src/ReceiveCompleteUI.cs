/*
 * Shows the reward-received dialog and credits the amount to total_packet when confirmed. Callers
 * pick a layout through one of the two Init overloads, and both set price. OnEnable shows an
 * interstitial if one is ready, otherwise a flow ad after 0.6 seconds. Confirming starts the
 * shrink-out animation, adds price to the total and asks GameCtrl to close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReceiveCompleteUI : MonoBehaviour
{
    public Image imgTitle;
    public GameObject objReceiveInfo;
    public Image imgReceiveIcon;
    public Text textReceiveNum;
    public Button sureBtn;
    public GameObject extraObj;
    public GameObject goldBullionObj;
    public Text extraText;
    public Text goldBullionText;

    public Image content, fg;
    public Sprite[] spRates;
    /// <summary>
    /// Amount as text. OnClickSureBtn parses it, so it must hold plain digits without the "x "
    /// prefix used for display.
    /// </summary>
    private string price;
    public GameObject dlg;
    public Sprite[] moneySps;

    private void Start()
    {
        sureBtn.onClick.AddListener(OnClickSureBtn);
        SetMoneyImg();
    }

    /// <summary>
    /// Runs only from Start, so the icon is chosen once per object: approved uses the second sprite
    /// at native size, otherwise the first sprite at 1.5 times its rect.
    /// </summary>
    private void SetMoneyImg()
    {
        if (GameManager.GetInstance().isApprove)
        {
            imgReceiveIcon.sprite = moneySps[1];
            imgReceiveIcon.SetNativeSize();
        }
        else
        {
            imgReceiveIcon.sprite = moneySps[0];
            imgReceiveIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(moneySps[0].rect.width * 1.5f, moneySps[0].rect.height * 1.5f);
        }
    }

    private void OnEnable()
    {
        if (MySentManager.GetInstance().isReadyToShow("instl"))
        {
            GameCtrl.GetInstance().CheckShowInsterAD("receive");
        }
        else
        {
            LeanTween.delayedCall(.6f, () =>
            {
                MySentManager.GetInstance().ShowFlowAd();
            });
        }
    }

    /// <summary>
    /// The total is updated right away, before the 0.3 second close animation finishes.
    /// </summary>
    private void OnClickSureBtn()
    {
        DoClose();
        // int.Parse needs price to be set by Init and to hold a whole number.
        GameManager.GetInstance().GetGameData().data.total_packet += int.Parse(price);
        GameCtrl.GetInstance().CloseReceiveUI();
    }

    /// <summary>
    /// price is stored before SpecialSet because the special layout copies it into both amount
    /// texts.
    /// </summary>
    public void Init(string jo, bool isSpecial)
    {
        price = jo;
        SpecialSet(isSpecial);
    }

    public void Init(string jo)
    {
        // This overload shows the fixed amounts 50 and 60 with its own layout; confirming adds
        // the 50 shown.
        textReceiveNum.text = 50.ToString();
        goldBullionText.text = 60.ToString();
        price = textReceiveNum.text;
        SetContextSize();

    }

    private void DoClose()
    {
        // Requires a child named "dlg", which shrinks to zero over 0.3 seconds before the close
        // call, and is back at full size for the next opening.
        LeanTween.scale(transform.Find("dlg").gameObject, Vector3.zero, 0.3f).setOnComplete(() =>
        {
            GameCtrl.GetInstance().CloseReceiveUI();
            dlg.transform.localScale = Vector3.one;
        });
    }


    /// <summary>
    /// Moves the dialog down by half the screen height when isOpen, else by a quarter; with
    /// Screen.height 1920 that is -960 or -480.
    /// </summary>
    public void MovePos(bool isOpen)
    {
        if (isOpen)
        {
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(Screen.height / 2f));
        }
        else
        {
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -(Screen.height / 4f));
        }
    }

    /// <summary>
    /// Always hides the gold bullion row. The special layout adds the extra row showing the same
    /// price, uses taller content (676 against 624) and sits the dialog lower (-660 against -539).
    /// </summary>
    private void SpecialSet(bool isSpecial)
    {
        goldBullionObj.SetActive(false);
        if (isSpecial)
        {
            extraObj.SetActive(true);
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -660);
            content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 676);
            fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 370.4f);
            objReceiveInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 103);
            extraObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -45);
            sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -227);
            extraText.text = "x " + price;
            textReceiveNum.text = "x " + price;
        }
        else
        {
            extraObj.SetActive(false);
            dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -539);
            content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 624);
            fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 266.9f);
            objReceiveInfo.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 47);
            sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -183);
            textReceiveNum.text = "x " + price;
        }

    }


    /// <summary>
    /// Layout for the fixed-amount overload: hides the extra row and uses the tallest content
    /// height, 686, with the dialog at -539.
    /// </summary>
    private void SetContextSize()
    {
        extraObj.SetActive(false);
        dlg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -539);
        content.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 686);
        fg.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 372);
        sureBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -234);
    }

}
