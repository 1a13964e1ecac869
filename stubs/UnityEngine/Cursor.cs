// Stand-in for UnityEngine.Cursor (Unity engine): nothing is drawn, so setting the cursor does nothing.
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }
}
