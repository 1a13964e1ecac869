// Stand-in for UnityEngine.Touch and TouchPhase (Unity engine): plain values.
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }
}
