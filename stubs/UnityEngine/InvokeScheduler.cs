// Stand-in for the Unity engine's Invoke timers: plain, no rendering.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class InvokeScheduler
    {
        sealed class Entry
        {
            public MonoBehaviour target;
            public string methodName;
            public double due;
            public bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();
        public static void Reset() => entries.Clear();

        public static void Add(MonoBehaviour target, string methodName, float time) =>
            entries.Add(new Entry { target = target, methodName = methodName, due = Time.timeAsDouble + time });

        public static void Cancel(MonoBehaviour target, string methodName)
        {
            foreach (Entry entry in entries)
                if (entry.target == (object)target && (methodName == null || entry.methodName == methodName))
                    entry.cancelled = true;
        }

        // Calls the timers that are due (the frame's invoke step).
        public static void RunDue()
        {
            foreach (Entry entry in entries.ToArray())
            {
                if (entry.cancelled || Time.timeAsDouble + 1e-5 < entry.due)
                    continue;
                if (entry.target == null)
                {
                    entry.cancelled = true;
                    continue;
                }
                entry.cancelled = true;
                MethodInfo method = Messages.Find(entry.target.GetType(), entry.methodName);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + entry.target.GetType().Name + "." + entry.methodName + " couldn't be called.");
                else
                    Messages.Call(entry.target, method, null);
            }
            entries.RemoveAll(entry => entry.cancelled);
        }
    }
}
