// Stand-in for UnityEngine.GUIUtility (Unity engine): no GUI matrix is set, so GUI and screen points are the same.
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static Vector2 ScreenToGUIPoint(Vector2 screenPoint) => screenPoint;
    }
}
