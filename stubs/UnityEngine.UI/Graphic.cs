// Stand-in for UnityEngine.UI.Graphic (Unity UI): colour and raycast flag, no rendering.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color colorValue = Color.white;
        [SerializeField] bool raycastTargetValue = true;
        [SerializeField] Material materialValue;

        public virtual Color color { get => colorValue; set => colorValue = value; }
        public bool raycastTarget { get => raycastTargetValue; set => raycastTargetValue = value; }
        /// <summary>
        /// Unset, this gives null; Unity gives the default material.
        /// </summary>
        public virtual Material material { get => materialValue; set => materialValue = value; }
    }
}
