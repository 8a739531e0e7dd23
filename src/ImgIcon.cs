/*
 * Sets its money icon once in Start, using the same isApprove choice as AddMoneyText.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImgIcon : MonoBehaviour
{
    public Image moneyIcon;
    public Sprite[] moneySps;

    private void Start()
    {
        SetMoneyImg();
    }

    private void SetMoneyImg()
    {
        if (GameManager.GetInstance().isApprove)
        {
            moneyIcon.sprite = moneySps[1];
            moneyIcon.SetNativeSize();
        }
        else
        {
            moneyIcon.sprite = moneySps[0];
            // The unapproved sprite is enlarged to 1.5 times its rect size, so 40×40 becomes
            // 60×60.
            moneyIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(moneySps[0].rect.width * 1.5f, moneySps[0].rect.height * 1.5f);
        }
    }
}
