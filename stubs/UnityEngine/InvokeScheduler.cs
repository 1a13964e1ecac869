// Stand-in for the Unity engine's Invoke / InvokeRepeating timers: plain, no rendering.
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
            public float repeatRate;
            public bool cancelled;
        }

        static readonly List<Entry> entries = new List<Entry>();
        public static void Reset() => entries.Clear();

        public static void Add(MonoBehaviour target, string methodName, float time, float repeatRate) =>
            entries.Add(new Entry { target = target, methodName = methodName, due = Time.timeAsDouble + time, repeatRate = repeatRate });

        public static void Cancel(MonoBehaviour target, string methodName)
        {
            foreach (Entry entry in entries)
                if (entry.target == (object)target && (methodName == null || entry.methodName == methodName))
                    entry.cancelled = true;
        }

        public static bool IsInvoking(MonoBehaviour target, string methodName) =>
            entries.Exists(entry => !entry.cancelled && entry.target == (object)target
                && (methodName == null || entry.methodName == methodName));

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
                if (entry.repeatRate > 0f)
                    entry.due += entry.repeatRate;
                else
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
