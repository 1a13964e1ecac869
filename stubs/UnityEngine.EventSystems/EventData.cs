// Stand-in for the Unity UI event data (BaseEventData, PointerEventData): plain values.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }
}
