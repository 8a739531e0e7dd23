/*
 * Debounces a UI Button: each click plays the click sound, disables the button and starts a timer
 * that Update advances past intervalV seconds before re-enabling it. The listener is attached on
 * enable and detached on disable, where the timer and interactable state are reset so a button
 * disabled mid-cooldown comes back usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonClickInterval : MonoBehaviour
{
    private Button btn;

    [HideInInspector]
    public float intervalV = 1.0f;

    private bool isClick = false;

    private float intervalTiem = 0;
    private void OnEnable()
    {
        GetBtn().onClick.AddListener(OnClickBtn);
    }

    private void OnDisable()
    {
        GetBtn().onClick.RemoveListener(OnClickBtn);
         intervalTiem= 0;
        isClick = false;
        GetBtn().interactable = true;
    }

    private void Update()
    { 
        if (isClick)
        {
            // With the default 1.0 and 0.25 s frames, four frames reach exactly 1.0, which fails
            // the strict >, so the button returns on the fifth frame at 1.25 s.
            intervalTiem += Time.deltaTime;
            if (intervalTiem > intervalV)
            {
                intervalTiem = 0;
                isClick = false;
                // btn is already cached here because OnEnable called GetBtn before any Update.
                btn.interactable = true;
            }
        }
    }

    Button GetBtn()
    {
        if(btn == null)
        {
            btn = transform.GetComponent<Button>();
        }
        return btn;
    }

    void OnClickBtn()
    {
        AudioCtrl.GetInstance().PlayClickAudio();
        GetBtn().interactable = false;
        isClick = true;
        intervalTiem = 0;
    }
}
