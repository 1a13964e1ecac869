// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): a scroll view that src only finds and holds; no scrolling, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
    }
}
