// Stand-in for UnityEngine.Sprite (Unity engine): a plain named holder, no image.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
