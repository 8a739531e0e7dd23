/*
 * Opens the red-packet screen with argument 3 when the button is clicked and that screen is not
 * already showing. The screen's callback counts one bubble, hides this button and hands it to
 * MainUI.SetBubbleTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomRewardBtn : MonoBehaviour
{
    public Button randomRewardBtn;

    void Start()
    {
        randomRewardBtn.onClick.AddListener(OnClickRandomRewardBtn);
    }


    private void OnClickRandomRewardBtn()
    {
        // Blocks a second red-packet screen from opening while one is already active.
        if (!GameCtrl.GetInstance().redPacketUI.gameObject.activeSelf)
        {
             GameCtrl.GetInstance().OpenRedPacketUI(3, () =>
            {
                GameManager.GetInstance().GetGameData().data.cur_bubble_count++;
                gameObject.SetActive(false);
                GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().SetBubbleTime(this);
            });
        }
    }
}
