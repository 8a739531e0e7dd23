/*
 * A lazily created singleton maps event names to callback lists. AddListener appends,
 * RemoveListener drops a match, and Emit passes param to each callback.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 事件总线：按事件名保存监听；Emit 调用列表的副本，所以监听里可以增删监听。
/// </summary>
public class EventBus
{
    private static EventBus instance;
    private Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    public static EventBus GetInstance()
    {
        if (instance == null)
        {
            instance = new EventBus();
        }
        return instance;
    }

    public void AddListener(string eventName, Action<object> listener)
    {
        if (!listeners.TryGetValue(eventName, out List<Action<object>> list))
        {
            list = new List<Action<object>>();
            listeners.Add(eventName, list);
        }
        // No duplicate check: a listener added twice is called twice per Emit.
        list.Add(listener);
    }

    public void RemoveListener(string eventName, Action<object> listener)
    {
        if (listeners.TryGetValue(eventName, out List<Action<object>> list))
        {
            // List.Remove drops only the first matching entry.
            list.Remove(listener);
        }
    }

    public void Emit(string eventName, object param)
    {
        // An unknown name does nothing. An exception in a listener stops the remaining ones for
        // that Emit.
        if (listeners.TryGetValue(eventName, out List<Action<object>> list))
        {
            foreach (Action<object> listener in list.ToArray())
            {
                listener(param);
            }
        }
    }
}
