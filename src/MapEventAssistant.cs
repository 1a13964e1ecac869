/*
 * Runs queued map-screen events one at a time, always starting an event with the lowest Priority
 * number first, with earlier-added events winning ties. The running event stays in the list and is
 * named by currEventName until RemoveEvent is called with its name, usually by the event's own
 * callback. That removal restores input, if the event blocked it, and starts the next event. When
 * the queue empties, NextEvent turns global interaction back on and clears the temporary profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Berry.Utils;
using System.Collections;
using MEC;

public class MapEventAssistant : MonoBehaviour
{
    public static MapEventAssistant main;

    /// <summary>
    /// Holds both pending events and the running one.
    /// </summary>
    List<MapEvent> mEvents = new List<MapEvent>();

    /// <summary>
    /// None means no event is running, so a newly added event may start at once.
    /// </summary>
    MapEventNames currEventName = MapEventNames.None;

    /// <summary>
    /// The running event's entry, set with currEventName.
    /// </summary>
    MapEvent currEvent;

    private void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Queues a callback that takes no arguments. With replaceIfExists, the first queued event of
    /// the same name is dropped first.
    /// </summary>
    public void AddEvent(MapEventNames name, Action action, int priority = 0, bool replaceIfExists = false, bool autoLaunch = true, bool blockInteraction = true)
    {
        MapEvent newEvent = new MapEvent
        {
            EventName = name,
            Priority = priority,
            CallbackActionEmpty = action,
            BlockInteraction = blockInteraction
        };

        AddEvent(newEvent, replaceIfExists, autoLaunch);

    }

    /// <summary>
    /// Queues a callback that is passed param when it runs. AddDelay uses this overload.
    /// </summary>
    public void AddEvent(MapEventNames name, Action<object> action, int priority = 0, object param = null, bool replaceIfExists = false, bool autoLaunch = true, bool blockInteraction = true)
    {
        MapEvent newEvent = new MapEvent
        {
            EventName = name,
            Priority = priority,
            CallbackActionWithParam = action,
            Param = param,
            BlockInteraction = blockInteraction
        };

        AddEvent(newEvent, replaceIfExists, autoLaunch);
    }

    /// <summary>
    /// With autoLaunch false the event only waits. It starts later, when NextEvent is called or
    /// another event is removed.
    /// </summary>
    private void AddEvent(MapEvent newEvent, bool replaceIfExists = false, bool autoLaunch = true)
    {
        if (replaceIfExists)
        {
            MapEvent removingElem = mEvents.Find(x => x.EventName == newEvent.EventName);
            if (removingElem != null)
            {
                mEvents.Remove(removingElem);
            }
        }

        mEvents.Add(newEvent);
        DebugHelper.LogFormat(DebugName.MapEventAssistant, "+++++++ MapEventAssistant: AddEvent <<< {0} >>> COUNT = {1}", newEvent.EventName, mEvents.Count);

        if (autoLaunch)
        {
            // Start at once only when the queue was empty or nothing is running, so a new event
            // never interrupts the current one.
            if (mEvents.Count == 1 || currEventName == MapEventNames.None)
            {
                NextEvent();
            }    
        }
    }

    /// <summary>
    /// Removes the running event when it has this name and is still queued, else the first event
    /// with this name. When that was the current event, it restores input and, with autoContinue,
    /// starts the next one.
    /// </summary>
    public void RemoveEvent(MapEventNames eventName, bool autoContinue = true)
    {
        MapEvent removingNode = currEventName == eventName && mEvents.Contains(currEvent) ? currEvent : mEvents.Find(x => x.EventName == eventName);
        if (removingNode != null)
        {
            // Input is restored only for the running event, because NextEvent disables it only
            // when an event starts.
            if (removingNode.BlockInteraction && currEventName == eventName)
            {
                ZXInteraction.SetGlobalInteraction(true);
                DebugHelper.LogFormat(DebugName.MapEventAssistant, "ZXInteraction true. Counter {0}", ZXInteraction.EnableCounter);
            }
            mEvents.Remove(removingNode);
        }

        DebugHelper.LogFormat(DebugName.MapEventAssistant, "------- MapEventAssistant: RemoveEvent <<< {0} >>> COUNT = {1}", eventName, mEvents.Count);

        // The current name is cleared even when no matching entry was found, so the queue cannot
        // stay stuck on it.
        if (currEventName == eventName)
        {
            currEventName = MapEventNames.None;
        }

        if (autoContinue && currEventName == MapEventNames.None)
        {
            NextEvent();
        }
    }

    /// <summary>
    /// Acts only when this name is queued and also running.
    /// </summary>
    public void RemovePendingEvents(MapEventNames eventName)
    {
        List<MapEvent> removingElems = mEvents.FindAll(x => x.EventName == eventName);

        if (removingElems.Count > 0)
        {
            if (currEventName == eventName)
            {
                mEvents.Remove(currEvent);
            }
        }
    }

    public void NextEvent()
    {
        if (mEvents.Count > 0)
        {
            // Recomputes the minimum priority for each element. Ties keep list order, so the first
            // is the earliest-added event with the lowest priority number.
            List<MapEvent> firstEvents = mEvents.FindAll(x => x.Priority == mEvents.Min(m => m.Priority));
            if (firstEvents.Count > 0)
            {
                MapEvent eventInfo = firstEvents[0];
                // Set before the callback runs, so a callback that calls RemoveEvent on itself
                // right away clears the right event and moves on.
                currEventName = eventInfo.EventName;
                currEvent = eventInfo;
                DebugHelper.LogFormat(DebugName.MapEventAssistant, ">>>>>>> MapEventAssistant: NextEvent <<< {0} >>> COUNT = {1}", currEventName, mEvents.Count);

                if (eventInfo.BlockInteraction)
                {
                    ZXInteraction.SetGlobalInteraction(false);
                    DebugHelper.LogFormat(DebugName.MapEventAssistant, "ZXInteraction false. Counter {0}", ZXInteraction.EnableCounter);
                }

                // The parameter callback takes precedence when both are set.
                if (eventInfo.CallbackActionWithParam != null)
                {
                    eventInfo.CallbackActionWithParam(eventInfo.Param);
                }
                else if (eventInfo.CallbackActionEmpty != null)
                {
                    eventInfo.CallbackActionEmpty();
                }
            }
        }
        else
        {
            // An empty queue means the map is idle, so input is enabled and the temporary profile
            // is dropped.
            ZXInteraction.SetGlobalInteraction(true, true);
            ProfileAssistant.main.TempProfileUsed = false;
            ProfileAssistant.main.ClearTempProfile();
        }
    }

    /// <summary>
    /// Drops every event without running callbacks or restoring input per event.
    /// </summary>
    public void Clear()
    {
        mEvents.Clear();
        currEventName = MapEventNames.None;
        ProfileAssistant.main.TempProfileUsed = false;
        ProfileAssistant.main.ClearTempProfile();
    }

    public bool EventExists(MapEventNames eventName)
    {
        return mEvents.Exists(x => x.EventName == eventName);
    }

    /// <summary>
    /// None when no event is running.
    /// </summary>
    public MapEventNames CurrentEvent
    {
        get
        {
            return currEventName;
        }
    }

    #region DELAY METHODS
    /// <summary>
    /// Queues a pause that ends itself after delay seconds, so events with higher priority numbers
    /// wait behind it.
    /// </summary>
    public void AddDelay(float delay, int priority = 0, bool autoLaunch = true, bool blockInteraction = true)
    {
        AddEvent(MapEventNames.Delay, DelayEvent, priority,  delay, autoLaunch : autoLaunch, blockInteraction : blockInteraction);
    }

    private void DelayEvent(object objParam)
    {
        // The float is boxed by AddDelay, so this unboxing cast matches it.
        float delay = (float)objParam;
        Timing.RunCoroutine(DelayEventRoutine(delay));
    }

    IEnumerator<float> DelayEventRoutine(float delay)
    {
        yield return Timing.WaitForSeconds(delay);

        // Ending the pause removes the Delay event, which lets the next event start.
        main.RemoveEvent(MapEventNames.Delay);
    }
    #endregion

    #region MAPEVENTS CLASSESS

    /// <summary>
    /// A queue entry. Only one of its two callbacks is expected, and Param goes only to
    /// CallbackActionWithParam.
    /// </summary>
    private class MapEvent
    {
        public int Priority;
        public MapEventNames EventName;
        public object Param;
        public Action<object> CallbackActionWithParam;
        public Action CallbackActionEmpty;
        public bool BlockInteraction;
    }

    public class MapEventArgs : EventArgs
    {
        public MapEventArgs()
        { }

        public object Param
        {
            get;
            set;
        }
    }
    #endregion
}
