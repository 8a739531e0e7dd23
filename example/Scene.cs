// The host's part (Unity's scene and prefabs, which these machines lack): builds the game scene of
// DESIGN.md "The start" out of the scripts in src/ on the UnityEngine stand-in. The example and the
// tests load this same scene.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene builds the game's object tree by hand. Wire then fills each script's public fields by
/// reflection, so every field that was left unset gets a child object named after that field.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The colour number given to StarPrefab indexes this array, from 0 for red to 4 for green.
    /// Board prints each tag's first letter, and these five start with distinct letters (r, b, y,
    /// p, g).
    /// </summary>
    public static readonly string[] StarTags = { "red", "blue", "yellow", "purple", "green" };

    /// <summary>
    /// The scene's root objects, in the order the host activates them.
    /// </summary>
    public static GameObject[] Build()
    {
        // Registers the audio prefab under this resource path, so that code loading it by path
        // finds it.
        Resources.Register("Prefabs/Audio/AudioCtrl", AudioPrefab());

        // The root must keep this exact name: UnityBridge delivers replies with
        // GameObject.Find("MySentManager") and throws when no such active object exists.
        GameObject sent = new GameObject("MySentManager");
        sent.AddComponent<MySentManager>();

        GameObject ctrl = new GameObject("GameCtrl");
        ctrl.AddComponent<GameCtrl>().toastUIPrf = ToastPrefab();

        GameObject canvas = new GameObject("Canvas");
        // LoadingUI is the only UI panel under Canvas that is left active here; every other panel
        // is built and then hidden.
        Panel<MainUI>(canvas, "MainUI", false);
        GameObject loading = Child(canvas, "LoadingUI");
        Child(loading, "progress").AddComponent<Scrollbar>().size = 0;
        Panel<ImgIcon>(canvas, "WithdrawUI", false);
        Child(canvas, "TurntableUI").SetActive(false);
        // tips exists only because Wire created it as a child of the panel, so it can be hidden
        // right after Panel returns.
        Panel<CertificationUI>(canvas, "CertificationUI", false).tips.SetActive(false);
        Child(canvas, "WXLoadingUI").SetActive(false);
        Panel<RedPacketUI>(canvas, "RedPacketUI", false);
        Child(canvas, "UpdateVersionUI").SetActive(false);
        ReceiveCompleteUI receive = Panel<ReceiveCompleteUI>(canvas, "ReceiveCompleteUI", false);
        receive.extraObj.SetActive(false);
        Panel<AccelerateTipsUI>(canvas, "AccelerateTipsUI", false);
        Panel<PrivacyPolicyUI>(canvas, "PrivacyPolicyUI", false);
        Child(canvas, "UserAgreementUI").SetActive(false);
        Child(canvas, "WithdrawalsRecordUI").SetActive(false);
        Panel<LoginUI>(canvas, "LoginUI", false);

        // transform.Find locates the panel even though it is inactive.
        MainUI main = canvas.transform.Find("MainUI").GetComponent<MainUI>();
        // Wire puts every field's object directly under its panel. These lines move some of them
        // under another field's object, so hiding withdrawObj or midLabs also hides what was
        // moved. Passing false keeps their local positions.
        foreach (Component money in new Component[] { main.redMoneyText, main.redCashOutBtn, main.goldMoneyText, main.goldCashOutBtn })
        {
            money.transform.SetParent(main.withdrawObj.transform, false);
        }
        main.midLevelLab.transform.SetParent(main.midLabs.transform, false);
        main.midTargetLab.transform.SetParent(main.midLabs.transform, false);
        main.hand.SetActive(false);
        main.taskBtn.gameObject.AddComponent<ButtonClickInterval>();
        main.redMethodBtn.gameObject.AddComponent<ButtonClickInterval>();
        main.clickToReceiveBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -700);
        main.clickToReceiveBtn.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
        GameObject guideMask = Child(canvas, "guideMask");
        guideMask.AddComponent<Image>();
        guideMask.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        guideMask.AddComponent<EventPermeate>().target1 = main.clickToReceiveBtn.gameObject;
        guideMask.SetActive(false);
        GameObject clearEffect = Child(canvas, "clearEffect");
        clearEffect.AddComponent<ParticleSystem>();
        clearEffect.AddComponent<AutoDestroyParticle>();
        main.receiveScroll.gameObject.SetActive(false);
        // Wire made four entries (bubbleArr0 to bubbleArr3). Each one is moved under bubbleParent
        // and starts hidden.
        foreach (RandomRewardBtn bubble in main.bubbleArr)
        {
            bubble.transform.SetParent(main.bubbleParent.transform, false);
            bubble.gameObject.SetActive(false);
        }

        GameObject managers = new GameObject("GameManager");
        GameManager game = managers.AddComponent<GameManager>();
        // Board and the StarList indices in Program are bounded by these sizes, which gives a 10
        // by 10 grid.
        game.MAX_ROW = 10;
        game.MAX_COL = 10;
        game.redStarPrefab = StarPrefab(0);
        game.blueStarPrefab = StarPrefab(1);
        game.yellowStarPrefab = StarPrefab(2);
        game.purpleStarPrefab = StarPrefab(3);
        game.greenStarPrefab = StarPrefab(4);
        // starGrid and guideHand hang under the MainUI object, so they are shown only while MainUI
        // is active.
        game.starGrid = Child(main.gameObject, "starGrid").transform;
        // This is the same object as main.hand, which was already hidden above.
        game.hand = main.hand;
        game.guideHand = Child(main.gameObject, "guideHand");
        game.flowCloseBtn = Child(canvas, "flowCloseBtn").AddComponent<Button>();
        game.flowCloseBtn.gameObject.AddComponent<Image>();
        game.flowCloseBtn.gameObject.SetActive(false);
        // These components are added without Wire. EffectsManager depends on ObjectPool.instance
        // being set.
        managers.AddComponent<StarManager>();
        managers.AddComponent<EcpmDataMgr>();
        managers.AddComponent<ObjectPool>();
        // The prefab fields are set before the Wire call below, so Wire skips them as already set.
        // It fills only what is still empty, such as eggSprite, which gets a blank sprite.
        EffectsManager effects = managers.AddComponent<EffectsManager>();
        effects.energyPrefab = Prefab<Energy>("Energy");
        // Points Energy.image at an Image on the prefab's own object, overriding whatever Wire
        // assigned when Prefab ran.
        effects.energyPrefab.GetComponent<Energy>().image = effects.energyPrefab.AddComponent<Image>();
        effects.coinPrefab = Prefab<Image>("Coin").gameObject;
        effects.coinPrefab.GetComponent<Image>().sprite = Sprite.CreateBlank(40, 40);
        effects.moneyTextPrefab = Prefab<AddMoneyText>("MoneyText");
        // Starts at "0"; EffectsManager overwrites it with "+N" on each copy.
        effects.moneyTextPrefab.AddComponent<Text>().text = "0";
        Wire(effects);

        return new[] { sent, ctrl, canvas, managers };
    }

    /// <summary>
    /// Passing false to SetParent keeps the child's local position, rotation and scale as they are
    /// instead of converting its world ones.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>
    /// Wire runs before SetActive, so every field child is created under the panel and is then
    /// hidden or shown together with it.
    /// </summary>
    private static T Panel<T>(GameObject canvas, string name, bool active) where T : Component
    {
        GameObject panel = Child(canvas, name);
        T component = panel.AddComponent<T>();
        Wire(component);
        panel.SetActive(active);
        return component;
    }

    /// <summary>
    /// The prefab is never parented or returned among the roots; it serves only as a template for
    /// pooling or Instantiate.
    /// </summary>
    private static GameObject Prefab<T>(string name) where T : Component
    {
        GameObject prefab = new GameObject(name);
        Wire(prefab.AddComponent<T>());
        return prefab;
    }

    /// <summary>
    /// The tag is what Board prints. Star's image and btn sit on the prefab's own object, and
    /// Program's tap command clicks star.btn.
    /// </summary>
    private static GameObject StarPrefab(int color)
    {
        GameObject prefab = new GameObject(StarTags[color] + "Star");
        prefab.tag = StarTags[color];
        Star star = prefab.AddComponent<Star>();
        star.image = prefab.AddComponent<Image>();
        star.btn = prefab.AddComponent<Button>();
        prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
        return prefab;
    }

    private static GameObject ToastPrefab()
    {
        GameObject prefab = new GameObject("ToastUI");
        prefab.AddComponent<CanvasGroup>();
        ToastUI toast = prefab.AddComponent<ToastUI>();
        // The toast field refers to the prefab's own root.
        toast.toast = prefab;
        toast.titleMaxWidth = 600;
        toast.contentMaxWidth = 800;
        // Wire runs after these assignments, so it creates only the still-empty fields, such as
        // the textTitle and textContent texts that get size fitters next.
        Wire(toast);
        toast.textTitle.gameObject.AddComponent<ContentSizeFitter>();
        toast.textContent.gameObject.AddComponent<ContentSizeFitter>();
        return prefab;
    }

    private static GameObject AudioPrefab()
    {
        GameObject prefab = new GameObject("AudioCtrl");
        prefab.tag = "AudioCtrl";
        AudioCtrl audio = prefab.AddComponent<AudioCtrl>();
        Wire(audio);
        // Wire created onClickAS as a child with an empty clip, because it recurses only into the
        // game's own types. A 0.2-second blank clip is given here instead.
        audio.onClickAS.clip = AudioClip.CreateBlank("click", 0.2f);
        return prefab;
    }

    /// <summary>
    /// Fills each unset inspector field of a game component: a child named after the field
    /// (arrays: four), Buttons with an Image, blank sprites and clips, texts starting at "0".
    /// </summary>
    public static void Wire(Component component)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Skips HideInInspector fields and fields that already hold a value. A
            // UnityEngine.Object that compares equal to null under Unity's overloaded ==, such as
            // a destroyed object, counts as unset and is refilled.
            if (field.IsDefined(typeof(HideInInspector)) || field.GetValue(component) != null && !(field.GetValue(component) is UnityEngine.Object o && o == null))
            {
                continue;
            }
            Type type = field.FieldType;
            // For an array, it first tries to make element 0, named field name plus "0". If Make
            // returns null, as for an int[], the array field is left untouched.
            object first = type.IsArray ? Make(type.GetElementType(), component.gameObject, field.Name + 0) : null;
            if (first != null)
            {
                // Every array gets exactly four elements, whatever length the script expects.
                Array array = Array.CreateInstance(type.GetElementType(), 4);
                array.SetValue(first, 0);
                for (int i = 1; i < 4; i++)
                {
                    array.SetValue(Make(type.GetElementType(), component.gameObject, field.Name + i), i);
                }
                field.SetValue(component, array);
            }
            else if (!type.IsArray)
            {
                // A null result means Make cannot build this type (string, number, enum and the
                // like), so the field keeps its value.
                object value = Make(type, component.gameObject, field.Name);
                if (value != null)
                {
                    field.SetValue(component, value);
                }
            }
        }
    }

    private static object Make(Type type, GameObject parent, string name)
    {
        if (type == typeof(Sprite))
        {
            return Sprite.CreateBlank(40, 40);
        }
        if (type == typeof(AudioClip))
        {
            return AudioClip.CreateBlank(name, 1f);
        }
        if (type == typeof(GameObject))
        {
            return Child(parent, name);
        }
        // Handled before the Component branch so that a Transform is never added as a second
        // component; the new child's own transform is returned.
        if (type == typeof(Transform) || type == typeof(RectTransform))
        {
            return Child(parent, name).transform;
        }
        // Types that are not components are not filled by Wire.
        if (!typeof(Component).IsAssignableFrom(type))
        {
            return null;
        }
        GameObject child = Child(parent, name);
        Component component = child.AddComponent(type);
        if (component is Button)
        {
            child.AddComponent<Image>();
        }
        if (component is Text text)
        {
            text.text = "0";
        }
        if (component is Scrollbar bar)
        {
            bar.size = 0;
        }
        if (component is Toggle toggle)
        {
            toggle.isOn = false;
        }
        // Recurses only into the game's own component types (those in GameManager's assembly), so
        // nested game scripts get wired while library components such as Text stay as configured
        // above.
        if (type.Assembly == typeof(GameManager).Assembly)
        {
            Wire(component);
        }
        return component;
    }
}
