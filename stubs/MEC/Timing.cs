// Stand-in for MEC.Timing (More Effective Coroutines): IEnumerator<float> coroutines on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public static class Timing
    {
        sealed class Routine
        {
            public int id;
            public IEnumerator<float> body;
            public string tag;
            public int? layer;
            public float resumeAt = float.NegativeInfinity;
            public int steppedFrame = -1;
            public CoroutineHandle? waitFor;
            public bool done;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static Routine current;
        static int nextId = 1;
        public const float WaitForOneFrame = float.NegativeInfinity;
        public static float LocalTime => Time.time;

        // The LocalTime to resume at.
        public static float WaitForSeconds(float seconds) => LocalTime + seconds;
        /// <summary>
        /// Unlike MEC, which has overloads taking a Segment (Update, FixedUpdate, LateUpdate and
        /// others), this stub has no segments: every coroutine resumes in the one per-frame
        /// RunSegment step.
        /// </summary>
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => Run(coroutine, null, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag) => Run(coroutine, null, tag);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, int layer, string tag) => Run(coroutine, layer, tag);

        static CoroutineHandle Run(IEnumerator<float> coroutine, int? layer, string tag)
        {
            if (coroutine == null)
                return new CoroutineHandle();
            var routine = new Routine { id = nextId++, body = coroutine, layer = layer, tag = tag };
            routines.Add(routine);
            Step(routine);
            return new CoroutineHandle(routine.id);
        }

        // Pauses the running coroutine until the other one ends (yield return the result).
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (current == null || !IsRunning(otherCoroutine))
                return WaitForOneFrame;
            current.waitFor = otherCoroutine;
            return float.NaN;
        }

        public static float WaitUntilDone(IEnumerator<float> newCoroutine) => WaitUntilDone(RunCoroutine(newCoroutine));

        public static float WaitUntilDone(IEnumerator<float> newCoroutine, int layer, string tag) =>
            WaitUntilDone(RunCoroutine(newCoroutine, layer, tag));

        // Pauses the running coroutine until the request has its answer.
        public static float WaitUntilDone(WWW wwwObject) => WaitUntilFalse(() => wwwObject.keepWaiting);

        public static float WaitUntilFalse(Func<bool> evaluatorFunc) => WaitUntilDone(WaitWhileTrue(evaluatorFunc));

        static IEnumerator<float> WaitWhileTrue(Func<bool> condition)
        {
            while (condition())
                yield return WaitForOneFrame;
        }

        public static bool IsRunning(CoroutineHandle handle) => routines.Exists(routine => routine.id == handle.id && !routine.done);
        public static int KillCoroutines(CoroutineHandle handle) => Kill(routine => routine.id == handle.id);
        public static int KillCoroutines(string tag) => Kill(routine => routine.tag == tag);
        public static int KillCoroutines(int layer, string tag) => Kill(routine => routine.layer == layer && routine.tag == tag);

        static int Kill(Predicate<Routine> match)
        {
            int killed = 0;
            foreach (Routine routine in routines)
                if (!routine.done && match(routine))
                {
                    routine.done = true;
                    killed++;
                }
            return killed;
        }

        static void Step(Routine routine)
        {
            routine.steppedFrame = Time.frameCount;
            routine.waitFor = null;
            Routine previous = current;
            current = routine;
            try
            {
                bool moved = routine.body.MoveNext();
                if (!moved)
                    routine.done = true;
                else if (!float.IsNaN(routine.body.Current))
                {
                    routine.waitFor = null;
                    routine.resumeAt = routine.body.Current;
                }
                else if (routine.waitFor == null)
                    routine.resumeAt = WaitForOneFrame;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                routine.done = true;
            }
            finally
            {
                current = previous;
            }
        }

        // Resumes the coroutines that are due (the frame's MEC step).
        internal static void RunSegment()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.done || routine.steppedFrame == Time.frameCount)
                    continue;
                if (routine.waitFor != null ? IsRunning(routine.waitFor.Value) : routine.resumeAt > LocalTime + 1e-4f)
                    continue;
                Step(routine);
            }
            routines.RemoveAll(routine => routine.done);
        }

        internal static void Reset()
        {
            routines.Clear();
            current = null;
        }
    }
}
