// Stand-in for the Unity engine's coroutine runner (StartCoroutine and its yields): plain, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineScheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        public static void Reset() => running.Clear();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the routine is null!");
                return null;
            }
            if (!Lifecycle.IsLiveAndActive(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, methodName = methodName };
            coroutine.stack.Push(routine);
            running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        public static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in running)
                if (coroutine.owner == (object)owner && match(coroutine))
                    coroutine.done = true;
        }

        // Runs the coroutine to its next yield and records what it waits for.
        static void Step(Coroutine coroutine)
        {
            coroutine.waitInstruction = null;
            coroutine.waitCoroutine = null;
            coroutine.wakeTime = 0;
            coroutine.wakeFrame = Time.frameCount + 1;
            while (!coroutine.done)
            {
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    coroutine.done = true;
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.done || coroutine.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is CustomYieldInstruction instruction)
                    coroutine.waitInstruction = instruction;
                else if (yielded is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                else if (yielded is Coroutine other)
                    coroutine.waitCoroutine = other;
                else if (yielded is WaitForSeconds wait)
                    coroutine.wakeTime = Time.timeAsDouble + wait.seconds;
                else if (yielded is WaitForEndOfFrame)
                    coroutine.endOfFrame = EngineHost.BeforeEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                // Any other yielded value, null or not, just waits until the next frame, as set at
                // the top of Step; Unity gives some types, such as AsyncOperation, a wait of their
                // own.
                return;
            }
        }

        static bool IsWaiting(Coroutine coroutine)
        {
            if (Time.frameCount < coroutine.wakeFrame || Time.timeAsDouble + 1e-5 < coroutine.wakeTime)
                return true;
            if (coroutine.waitCoroutine != null && !coroutine.waitCoroutine.done)
                return true;
            return coroutine.waitInstruction != null && coroutine.waitInstruction.keepWaiting;
        }

        // Resumes the coroutines whose wait is over (the frame's coroutine step).
        public static void ResumeDue()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.done || coroutine.endOfFrame >= 0)
                    continue;
                bool waiting;
                try
                {
                    waiting = IsWaiting(coroutine);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    coroutine.done = true;
                    continue;
                }
                if (!waiting)
                    Step(coroutine);
            }
            running.RemoveAll(coroutine => coroutine.done);
        }

        public static void ResumeEndOfFrame()
        {
            foreach (Coroutine coroutine in running.ToArray())
                if (!coroutine.done && coroutine.endOfFrame >= 0 && coroutine.endOfFrame <= Time.frameCount)
                {
                    coroutine.endOfFrame = -1;
                    Step(coroutine);
                }
            running.RemoveAll(coroutine => coroutine.done);
        }
    }
}
