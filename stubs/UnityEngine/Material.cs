// Stand-in for UnityEngine.Material (Unity engine): a plain named holder, no shader.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
