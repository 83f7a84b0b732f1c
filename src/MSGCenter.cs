using System;
using System.Collections.Generic;

// Message hub: listeners by message name.
public class MSGCenter : BaseAllSceneSingleton<MSGCenter>
{
    private Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

    public void Register(string name, Action<object> listener)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(name, out list))
        {
            list = new List<Action<object>>();
            listeners[name] = list;
        }
        list.Add(listener);
    }

    public void Remove(string name, Action<object> listener)
    {
        List<Action<object>> list;
        if (listeners.TryGetValue(name, out list))
        {
            list.Remove(listener);
        }
    }

    // Runs over a copy, so listeners may register or remove during the call; one removed meanwhile is skipped.
    public void RunListener(string name, object data = null)
    {
        List<Action<object>> list;
        if (!listeners.TryGetValue(name, out list))
        {
            return;
        }
        foreach (Action<object> l in list.ToArray())
        {
            if (list.Contains(l))
            {
                l(data);
            }
        }
    }
}
