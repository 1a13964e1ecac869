/*
 * Marks one saved notification counter as active with 1 or cleared with -1 and saves at once;
 * badges pick up the change on their next UpdateCounter.
 */
using UnityEngine;

public class NotificationCounterChanger : MonoBehaviour
{
    public NotificationCounterNames CounterName;
    public void ActivateCounter()
    {
        ProfileAssistant.main.local_profile.NotificationCounters[CounterName] = 1;
        UserProfileUtils.WriteElementStates(true);
    }

    public void DeactivateCounter()
    {
        ProfileAssistant.main.local_profile.NotificationCounters[CounterName] = -1;
        UserProfileUtils.WriteElementStates(true);
    }

}
