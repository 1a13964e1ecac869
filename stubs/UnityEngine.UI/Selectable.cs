// Stand-in for UnityEngine.UI.Selectable (Unity UI): the interactable flag, no transitions.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool interactableValue = true;

        public bool interactable { get => interactableValue; set => interactableValue = value; }

        public virtual bool IsInteractable() => interactableValue;
    }
}
