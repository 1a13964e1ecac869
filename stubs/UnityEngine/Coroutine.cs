// Stand-in for UnityEngine.Coroutine (Unity engine): the state of one running coroutine, plain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int wakeFrame;
        internal double wakeTime;
        internal CustomYieldInstruction waitInstruction;
        internal Coroutine waitCoroutine;
        internal int endOfFrame = -1;

        internal Coroutine()
        {
        }
    }
}
