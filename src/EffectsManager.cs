/*
 * Plays reward effects on the UI. Energy balls come from ObjectPool, a coin or egg icon flies by
 * LeanTween to MainUI's red money text, and a rising "+N" label appears. The singleton is set in
 * Awake, so GetInstance returns null until then. Targets are reached through GameCtrl's canvas and
 * mainUI, which must already be set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特效：能量球释放、金币/蛋飞向红包金额、"+N" 金额飘字
/// </summary>
public class EffectsManager : MonoBehaviour
{
    private static EffectsManager instance;
    public GameObject energyPrefab;//能量球(Energy + Image)
    public GameObject coinPrefab;//飞行的金币(Image)
    public Sprite eggSprite;
    public GameObject moneyTextPrefab;//金额飘字(AddMoneyText + Text)

    public static EffectsManager GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private Transform GetCanvas()
    {
        return GameCtrl.GetInstance().canvas.transform;
    }

    private Transform GetRedMoneyText()
    {
        return GameCtrl.GetInstance().mainUI.GetComponent<MainUI>().redMoneyText.transform;
    }

    //能量球释放，Energy 2秒后自己回收
    public void PlayEnergyReleaseAni(Vector3 pos)
    {
        for (int i = 0; i < 5; i++)
        {
            // Each call takes five balls from the pool, placed at pos under the canvas.
            GameObject energy = ObjectPool.instance.GetObject(energyPrefab, pos, Quaternion.identity, GetCanvas());
            energy.AddComponent<Rigidbody>();
        }
    }

    //金币或蛋从 from 飞到红包金额处，回收后回调
    public void PlayFlyEggOrCoin(Vector3 from, bool isCoin, Action onComplete)
    {
        GameObject fly = ObjectPool.instance.GetObject(coinPrefab, from, Quaternion.identity, GetCanvas());
        fly.GetComponent<Image>().sprite = isCoin ? coinPrefab.GetComponent<Image>().sprite : eggSprite;
        // The target is read once, so if the money text moves during the flight, the icon still
        // lands on its old position.
        Vector3 to = GetRedMoneyText().position;
        LeanTween.value(fly, (float t) =>
        {
            // Linear interpolation over 0.5 s: at t = 0.5 the icon is halfway between from and to.
            fly.transform.position = from + (to - from) * t;
        }, 0f, 1f, 0.5f).setOnComplete(() =>
        {
            // The icon goes back to the pool before the callback runs.
            ObjectPool.instance.PutObject(fly, 0f);
            onComplete?.Invoke();
        });
    }

    //红包金额旁飘出 "+N"
    public void PlayAddCoinTextEffect(int value)
    {
        PlayAddCoinTextEffect(GetRedMoneyText(), value);
    }

    //在指定节点下飘出 "+N"
    public void PlayAddCoinTextEffect(Transform parent, int value)
    {
        // Copies are instantiated rather than pooled. Destroy after 1 s matches the 1-second rise
        // of 100 units.
        GameObject moneyText = Instantiate(moneyTextPrefab, parent);
        moneyText.GetComponent<Text>().text = "+" + value;
        LeanTweenExt.LeanMoveLocalY(moneyText, moneyText.transform.localPosition.y + 100f, 1f);
        AudioCtrl.GetInstance().PlayRewardAudio();
        Destroy(moneyText, 1f);
    }
}
