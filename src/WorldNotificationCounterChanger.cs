/*
 * Sets one world notification counter to 1 and saves at once; subclasses override ActivateCounter
 * to add conditions.
 */
using UnityEngine;

public class WorldNotificationCounterChanger : MonoBehaviour
{
    public NotificationCounterNames CounterName;

    public virtual void ActivateCounter()
    {
        ProfileAssistant.main.RealLocalProfile.WorldNotificationCounters[CounterName] = 1;
        UserProfileUtils.WriteElementStates(true);
    }
}
