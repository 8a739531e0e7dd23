// Stand-in for Unity's UnityEngine.EventSystems: pointer handler interfaces, event data, ExecuteEvents
// and EventSystem.RaycastAll (plain replacement for the engine, not Unity's code). RaycastAll lists the
// active objects with an enabled Graphic (raycastTarget on) whose screen rect holds the pointer,
// topmost first: a later sibling or a deeper child lies on top. Screen coordinates equal world ones.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        // Calls the function on each active and enabled component of target that implements T.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool handled = false;
            foreach (var c in target.components.ToArray())
            {
                if (!(c is T h) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                handled = true;
                try
                {
                    functor(h, eventData);
                }
                catch (Exception e)
                {
                    FrameDriver.Report(e);
                }
            }
            return handled;
        }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem shared;

        public static EventSystem current { get { return shared ?? (shared = new EventSystem()); } set { shared = value; } }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var go in FrameDriver.ActiveObjects())
            {
                Graphic g = go.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget) continue;
                if (((RectTransform)go.transform).ScreenRect.Contains(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
            }
            raycastResults.Reverse();
        }
    }
}
