/*
 * Validates a name and ID number form, then closes it through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class CertificationUI : MonoBehaviour
{
    public GameObject tips;
    public Button agreeBtn;
    public InputField nameInput;
    public InputField numInput;
    public Toggle toggle;

    private void Start()
    {
        agreeBtn.onClick.AddListener(OnClickAgreeBtn);
    }

    /// <summary>
    /// Checks run in order and stop at the first failure. An empty name, a non-Chinese name, an
    /// empty ID or a malformed ID each show a toast. An unchecked agreement toggle shows the tips
    /// object instead.
    /// </summary>
    private void OnClickAgreeBtn()
    {

        if (Constant.IsNullStr(nameInput.text))
        {
            GameCtrl.GetInstance().OpenToastUI("姓名不可为空！！！");
            return;
        }

        if (!Constant.IsChineseCharacter(nameInput.text))
        {
            GameCtrl.GetInstance().OpenToastUI("姓名格式不正确！！！");
            return;
        }

        if (Constant.IsNullStr(numInput.text))
        {
            GameCtrl.GetInstance().OpenToastUI("身份证号码不可为空");
            return;
        }

        if (!Constant.IsIDCard(numInput.text))
        {
            GameCtrl.GetInstance().OpenToastUI("身份证号码格式不正确！！！");
            return;
        }

        if (!toggle.isOn)
        {
            tips.gameObject.SetActive(true);
            return;
        }

        // VerifySuccess does not read its argument, so null is passed.
        VerifySuccess(null);
    }

    private void VerifyFail(string obj)
    {

    }

    private void VerifySuccess(JSONObject obj)
    {
        GameCtrl.GetInstance().CloseCerificationUI();
    }
}
