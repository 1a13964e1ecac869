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

        // The calls a prefab holds with a fixed argument (set in the editor), called before the others.
        internal readonly List<KeyValuePair<Delegate, object>> persistentCalls = new List<KeyValuePair<Delegate, object>>();

        internal void AddPersistentCall(Delegate call, object argument) => persistentCalls.Add(new KeyValuePair<Delegate, object>(call, argument));

        protected void InvokePersistentCalls()
        {
            foreach (KeyValuePair<Delegate, object> call in persistentCalls.ToArray())
                call.Key.DynamicInvoke(call.Value);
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
            foreach (KeyValuePair<Delegate, object> call in persistentCalls)
                copy.AddPersistentCall(Delegate.CreateDelegate(call.Key.GetType(), mapTarget(call.Key.Target), call.Key.Method), call.Value);
            return copy;
        }
    }
}
