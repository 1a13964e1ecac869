// Stand-in for MEC's coroutine extensions (More Effective Coroutines, global namespace as in MEC): end a coroutine with its object or condition, or start it later.
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public static class MECExtensionMethods
{
    // Runs while the object exists and is active in the hierarchy.
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        while (gameObject != null && gameObject.activeInHierarchy && coroutine.MoveNext())
            yield return coroutine.Current;
    }

    // Runs while both objects exist and are active in the hierarchy.
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2)
    {
        return coroutine.CancelWith(gameObject1).CancelWith(gameObject2);
    }

    // Runs while the condition holds.
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, Func<bool> condition)
    {
        while (condition() && coroutine.MoveNext())
            yield return coroutine.Current;
    }

    // Waits that many seconds, then runs the coroutine.
    public static IEnumerator<float> Delay(this IEnumerator<float> coroutine, float timeToDelay)
    {
        yield return Timing.WaitForSeconds(timeToDelay);
        while (coroutine.MoveNext())
            yield return coroutine.Current;
    }
}
