/*
 * Named events that any object can listen to.
 */
using System;
using System.Collections.Generic;

public static class Messenger
{
    /// <summary>
    /// Each event name maps to one multicast delegate that combines every listener added under that
    /// name.
    /// </summary>
    static Dictionary<string, Action> listeners = new Dictionary<string, Action>();

    public static void AddListener(string eventName, Action listener)
    {
        Action current;
        listeners.TryGetValue(eventName, out current);
        // Adding to a missing (null) delegate yields just the listener, so a name's first add
        // needs no special case.
        listeners[eventName] = current + listener;
    }

    public static void RemoveListener(string eventName, Action listener)
    {
        Action current;
        // Removing the last listener leaves null under the name; the key stays.
        if (listeners.TryGetValue(eventName, out current))
            listeners[eventName] = current - listener;
    }
}
