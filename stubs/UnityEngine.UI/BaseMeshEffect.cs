// Stand-in for UnityEngine.UI.BaseMeshEffect (Unity UI): a component that changes a graphic's mesh; nothing is drawn, so only a direct ModifyMesh call runs it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
