/*
 * Shows the privacy policy text from Resources at Data/privacyPolicy, with its {gamename}
 * placeholder filled in.
 */
using UnityEngine;
using UnityEngine.UI;


public class PrivacyPolicyUI : MonoBehaviour
{
    public Button closeBtns;
    public RectTransform content;
    public Text infoText;

    private void OnEnable()
    {
        closeBtns.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().ClosePrivacyPolicyUI();
        });
        infoText.text = Resources.Load<TextAsset>("Data/privacyPolicy").text.Replace("{gamename}", "爷爷爱消消");
    }

    private void OnDisable()
    {
        // Removing the listener here stops each re-enable from adding another close handler.
        closeBtns.onClick.RemoveAllListeners();
    }
}
