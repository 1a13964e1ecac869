// Stand-in for UnityEngine.UI.Selectable (Unity UI): the interactable flag, no transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool interactableValue = true;

        public bool interactable { get => interactableValue; set => interactableValue = value; }

        public virtual bool IsInteractable() => interactableValue && enabled;

        // A press stops here, as on Unity's Selectable; no transitions are drawn.
        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }
}
