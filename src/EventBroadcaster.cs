using System;
using System.Collections.Generic;

/// <summary>
/// The event bus behind IListenable: listeners per event key, fired in the order they were added.
/// A listener may add or remove listeners while it is being fired.
/// </summary>
/// <typeparam name="TEventKey">Type of the event key.</typeparam>
public class EventBroadcaster<TEventKey>
{
    private readonly Dictionary<TEventKey, List<Action<TEventKey, object>>> listeners = new Dictionary<TEventKey, List<Action<TEventKey, object>>>();

    public void ResetListeners()
    {
        listeners.Clear();
    }

    public void AddListener(TEventKey eventType, Action<TEventKey, object> callBack)
    {
        List<Action<TEventKey, object>> list;
        if (!listeners.TryGetValue(eventType, out list))
        {
            list = new List<Action<TEventKey, object>>();
            listeners[eventType] = list;
        }
        list.Add(callBack);
    }

    public void RemoveListener(TEventKey eventType, Action<TEventKey, object> callBack)
    {
        List<Action<TEventKey, object>> list;
        if (listeners.TryGetValue(eventType, out list))
            list.Remove(callBack);
    }

    public void FireListeners(TEventKey eventType, object optionalData = null)
    {
        List<Action<TEventKey, object>> list;
        if (!listeners.TryGetValue(eventType, out list))
            return;

        foreach (var callBack in list.ToArray())
            callBack(eventType, optionalData);
    }
}
