// Stand-in for UnityEngine.Events.UnityEvent and its generic kinds (Unity engine): listeners called in order.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (Delegate listener in Snapshot())
                ((UnityAction)listener)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        /// <summary>
        /// Only the run-time listeners are called here; persistent calls are skipped, unlike Unity,
        /// which runs them for every event kind.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Snapshot())
                ((UnityAction<T0>)listener)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate listener in Snapshot())
                ((UnityAction<T0, T1>)listener)(arg0, arg1);
        }
    }
}
