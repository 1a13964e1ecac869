// Stand-in for UnityEngine.UI.MaskableGraphic (Unity UI): no rendering.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
