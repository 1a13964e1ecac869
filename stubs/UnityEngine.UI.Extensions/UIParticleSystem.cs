// Stand-in for UnityEngine.UI.Extensions.UIParticleSystem (Unity UI Extensions): a UI graphic for particles, no particles, no rendering.
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class UIParticleSystem : MaskableGraphic
    {
    }
}
