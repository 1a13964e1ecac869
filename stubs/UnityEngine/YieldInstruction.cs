// Stand-in for the Unity engine's coroutine yield instructions: plain, no rendering.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // An operation that is already done when it is handed out: a yield on it waits one frame.
    public class AsyncOperation : YieldInstruction
    {
    }
}
