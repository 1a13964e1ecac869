// Stand-in for UnityEngine.UIVertex (Unity engine): a UI mesh vertex's position and colour, plain value type.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
