// Stand-in for Unity's UnityEngine.UI widgets and UnityEngine.Events (plain replacement for the engine,
// not Unity's code). Nothing is drawn: widgets hold their state. Text.preferredWidth is estimated
// (0.6 x fontSize per character below U+2E80, 1 x fontSize for CJK and other wide characters).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners run in order, each through a try/catch that hands exceptions to FrameDriver.Report.
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var l in listeners.ToArray())
            {
                try
                {
                    l();
                }
                catch (Exception e)
                {
                    FrameDriver.Report(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 30;

        public float preferredWidth
        {
            get
            {
                float widest = 0, line = 0;
                foreach (char c in text ?? "")
                {
                    if (c == '\n') line = 0;
                    else line += (c < '\u2E80' ? 0.6f : 1f) * fontSize;
                    widest = Math.Max(widest, line);
                }
                return widest;
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    // A pointer click on an active, interactable button invokes onClick.
    public class Button : Selectable, UnityEngine.EventSystems.IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners are added at run time, so a clone starts with none (not serialized).
        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => clicked;

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                clicked.Invoke();
            }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField]
        float m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }

    public class Slider : Selectable
    {
        public float value;
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Toggle : Selectable
    {
        public bool isOn = true;
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit = FitMode.Unconstrained;
    }

    // Applies horizontal ContentSizeFitters (PreferredSize on a Text) in the active tree under the rect.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (var fitter in layoutRoot.gameObject.GetComponentsInChildren<ContentSizeFitter>())
            {
                Text t = fitter.GetComponent<Text>();
                if (fitter.horizontalFit != ContentSizeFitter.FitMode.PreferredSize || t == null) continue;
                t.rectTransform.sizeDelta = new Vector2(t.preferredWidth, t.rectTransform.sizeDelta.y);
            }
        }
    }
}
