/*
 * Shows a toast with an optional title, fits each text to a maximum width, and fades the toast out
 * three seconds after it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastUI : MonoBehaviour
{
    public int titleMaxWidth;
    public int contentMaxWidth;
    public Text textTitle;
    public Text textContent;
    public GameObject toast;

    public void Init(string msg, string title = "")
    {
        SetText(ref textTitle, title, ref titleMaxWidth);
        SetText(ref textContent, msg, ref contentMaxWidth);
        LayoutRebuilder.ForceRebuildLayoutImmediate(toast.GetComponent<RectTransform>());
    }

    private void OnEnable()
    {
        Invoke("DoClose", 3f);
    }

    /// <summary>
    /// An empty string hides the text. Otherwise the text sizes to its preferred width, capped at
    /// maxWidth: with maxWidth 600 and preferred width 800, the fitter is switched off and the
    /// width is fixed at 600.
    /// </summary>
    private void SetText(ref Text textCtrl, string textStr, ref int maxWidth)
    {
        if (textStr != "")
        {
            textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            textCtrl.text = textStr;
            if (textCtrl.preferredWidth > maxWidth)
            {
                textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth, 0f);
            }
            textCtrl.gameObject.SetActive(true);
        }
        else
        {
            textCtrl.gameObject.SetActive(false);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(textCtrl.rectTransform);
    }

    private void DoClose()
    {

        // Fades the CanvasGroup alpha from 1 to 0 over 0.4 seconds, then hands the toast to
        // GameCtrl to close.
        LeanTween.value(toast, val =>
        {
            toast.GetComponent<CanvasGroup>().alpha = val;
        }, 1f, 0f, 400 * 0.001f).setEaseOutQuart().setOnComplete(() =>
        {
            GameCtrl.GetInstance().CloseToastUI(toast);
        });
    }
}
