// Stand-in for UnityEngine.Cursor (Unity engine): visibility and the cursor texture last set, nothing is drawn.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        // Host-only (not Unity's API): the texture last given to SetCursor (null: the system cursor).
        public static Texture2D CurrentTexture { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => CurrentTexture = texture;

        internal static void Reset()
        {
            visible = true;
            CurrentTexture = null;
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }
}
