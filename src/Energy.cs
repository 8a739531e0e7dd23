/*
 * A pooled energy pickup that picks a random sprite when first started and returns itself to the
 * pool two seconds after each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Energy : MonoBehaviour
{
    public Image image;
    public Sprite[] spriteArr;

    private void Start()
    {
        image.sprite = spriteArr[Random.Range(0, spriteArr.Length)];
    }

    private void OnEnable()
    {
        LeanTween.rotate(gameObject, new Vector3(0, 0, Random.Range(-90, 90)), 1f);
        // Cancelling first keeps only one pending HideObj per enable.
        if (IsInvoking("HideObj"))
        {
            CancelInvoke("HideObj");
        }
        Invoke("HideObj", 2f);
    }

    void HideObj()
    {
        ObjectPool.instance.PutObject(gameObject, 0.5f);
        Destroy(gameObject.GetComponent<Rigidbody>());
    }

}
