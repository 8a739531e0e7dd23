/*
 * Wires a login panel's two buttons. One quits the application, and the other opens the main UI,
 * loads the saved level and emits START_GAME.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginUI : MonoBehaviour
{
    public Button loginBtn;
    public Button exitBtn;

    // Start is called before the first frame update
    void Start()
    {
        loginBtn.onClick.AddListener(OnClickLoginBtn);    
        exitBtn.onClick.AddListener(OnClickExitBtn);
    }

    private void OnClickExitBtn()
    {
        Application.Quit();
    }


    private void OnClickLoginBtn()
    {
        // Does the same work as GameManager.StartGame without its mainUI check, then hides this
        // panel.
        GameCtrl.instance.mainUI.SetActive(true);
        GameManager.GetInstance().lv = CacheDataMgr.GetInstance().GetInt("cur_lv", 1);
        EventBus.GetInstance().Emit(EventDef.START_GAME, GameManager.GetInstance().lv);
        this.gameObject.SetActive(false);
    }
}
