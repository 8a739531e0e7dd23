using UnityEngine;
using UnityEngine.UI;

/**
 *星星类
 */
public class Star : MonoBehaviour
{
    public int row;//行
    public int col;//列
    public Image image;
    public Button btn;

    private void Start()
    {
        //添加点击事件
        btn.onClick.AddListener(OnClickStar);
        //设置星星位置
        SetPos();
    }


    /**
     * 点击星星
     */
    void OnClickStar()
    {
        StarManager.instance.DesSameColorStar(this);  //销毁相同颜色的星星

        // This runs after the clear and collapse, so it checks the settled board.
        if (!GameManager.GetInstance().IsHaveSameColor())
        {
            EventBus.GetInstance().Emit("--no-obj-eliminate--", null);
        }

        AudioCtrl.GetInstance().PlaySelectAudio();
    }


    /**
     * 设置星星位置
     */
    public void SetPos()
    {
        // Cells are 104 units apart from the corner (-490, 490), with row 0 at the top, e.g. row
        // 2, col 3 goes to (-155.5, 259.5).
        LeanTweenExt.LeanMoveLocal(transform, new Vector3(-490 + col * 104 + 22.5f, 490 - row * 104 - 22.5f, 0f), 0.5f);
    }

    public void Clear()
    {
        LeanTweenExt.LeanScale(transform, Vector3.zero, 0.3f);
        // The Star component goes at once, so its cell reads as empty; the GameObject stays to
        // finish the scale-out and is destroyed after it.
        Destroy(this);
        Destroy(gameObject, 0.3f);
    }
}
