/*
 * Adds up the saved world notification counters named in CounterNames onto one label for world
 * buildings and hides its children when nothing is pending. Instances subscribe to the static
 * RefreshEvent while enabled, so RefreshAll redraws every active badge.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WorldNotificationCounter : MonoBehaviour
{
    public NotificationCounterNames[] CounterNames;
    public TextMeshProUGUI Label;

    public delegate void RefreshDelegate();
    public static event RefreshDelegate RefreshEvent;

    private Dictionary<NotificationCounterNames, IntClonable> mNotifications = new Dictionary<NotificationCounterNames, IntClonable>();

    void Awake()
    {

    }

    void OnEnable()
    {
        RefreshEvent += UpdateCounter;
        UpdateCounter();
    }

    void OnDisable()
    {
        RefreshEvent -= UpdateCounter;
    }

    public void UpdateCounter()
    {
        if (Label)
        {
            mNotifications.Clear();
            foreach (NotificationCounterNames counter in CounterNames)
            {
                // A name listed twice in CounterNames makes Dictionary.Add throw.
                mNotifications.Add(counter, ProfileAssistant.main.RealLocalProfile.WorldNotificationCounters[counter]);
            }

            int total = 0;
            foreach (KeyValuePair<NotificationCounterNames, IntClonable> kvp in mNotifications)
            {
                // Negative entries count as zero, so counters set to -1 by ClearCounter add
                // nothing: -1 and 1 give a total of 1.
                total += Mathf.Max(0, kvp.Value);
            }
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(total > 0);
            }
            Label.text = total.ToString();
        }
    }

    /// <summary>
    /// Resets each listed counter to -1, saves, and then redraws only this badge; other badges wait
    /// for RefreshAll.
    /// </summary>
    public void ClearCounter()
    {
        foreach (NotificationCounterNames counter in CounterNames)
        {
            ProfileAssistant.main.local_profile.WorldNotificationCounters[counter] = -1;
        }
        UserProfileUtils.WriteElementStates(true);
        UpdateCounter();
    }

    public static void RefreshAll()
    {
        if (RefreshEvent != null)
        {
            RefreshEvent.Invoke();
        }
    }
}
