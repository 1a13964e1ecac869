// Stand-in for MEC's CancelWith extensions (More Effective Coroutines): end a coroutine with its object or condition.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public static class MECExtensionMethods
    {
        // Runs while the object exists and is active in the hierarchy.
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
        {
            while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
                yield return coroutine.Current;
        }

        // Runs while the condition holds.
        public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, Func<bool> condition)
        {
            while (condition() && coroutine.MoveNext())
                yield return coroutine.Current;
        }
    }
}
