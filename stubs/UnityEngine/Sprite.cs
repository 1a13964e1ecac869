// Stand-in for UnityEngine.Sprite (Unity engine): a plain named holder, no image; its art is blank, one unit square.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f));
    }
}
