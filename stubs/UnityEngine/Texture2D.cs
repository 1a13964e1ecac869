// Stand-in for UnityEngine.Texture2D (Unity engine): a plain named holder, no pixels.
namespace UnityEngine
{
    public class Texture2D : Object
    {
    }
}
