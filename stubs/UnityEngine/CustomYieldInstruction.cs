// Stand-in for the Unity engine's CustomYieldInstruction and its kinds (WaitUntil, WaitWhile, WaitForSecondsRealtime): plain.
using System;
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => predicate();
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float waitUntil;

        public WaitForSecondsRealtime(float time) => waitUntil = Time.realtimeSinceStartup + time;
        public override bool keepWaiting => Time.realtimeSinceStartup + 1e-4f < waitUntil;
    }
}
