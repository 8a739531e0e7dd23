/*
 * Forwards pointer down, up and click events received by this object to target1, but only when a
 * fresh raycast at the same pointer position still hits target1; otherwise the event goes no
 * further.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;

public class EventPermeate : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    [HideInInspector]
    public GameObject target1 = null;
    [HideInInspector]
    public GameObject target2 = null;

    public void OnPointerDown(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);
    }
    
    /// <summary>
    /// Raycasts through every raycaster known to the current EventSystem and runs the handler on
    /// target1 as soon as it appears among the hits, returning after the first match; if target1 is
    /// not hit, no handler runs.
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
        where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < results.Count; i++)
        {
            {
                if (target1 == results[i].gameObject)
                {
                    ExecuteEvents.Execute(results[i].gameObject, data, function);
                    return;
                }
            }
        }
    }
}
