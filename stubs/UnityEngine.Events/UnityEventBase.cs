// Stand-in for UnityEngine.Events.UnityEventBase (Unity engine): a plain list of listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
                listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            int index = listeners.FindIndex(existing => existing.Equals(listener));
            if (index >= 0)
                listeners.RemoveAt(index);
        }

        public void RemoveAllListeners() => listeners.Clear();
        protected Delegate[] Snapshot() => listeners.ToArray();

        // A copy with the same listeners; mapTarget points a listener's target at its counterpart (Instantiate).
        internal UnityEventBase CloneWith(Func<object, object> mapTarget)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate listener in listeners)
            {
                object target = listener.Target == null ? null : mapTarget(listener.Target);
                copy.listeners.Add(target == listener.Target
                    ? listener
                    : Delegate.CreateDelegate(listener.GetType(), target, listener.Method));
            }
            return copy;
        }
    }
}
