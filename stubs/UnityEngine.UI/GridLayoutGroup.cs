// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity UI): a grid of children that src only finds by type; no layout, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
    }
}
