// Stand-in for UnityEditor.Events.UnityEventTools (Unity editor): the persistent call with a fixed
// argument that the inspector puts on a prefab's event.
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
        {
            unityEvent.AddPersistentCall(call, argument);
        }
    }
}
