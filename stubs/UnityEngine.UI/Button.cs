// Stand-in for UnityEngine.UI.Button (Unity UI): a click on an interactable, enabled button calls onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent onClickValue = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => onClickValue; set => onClickValue = value; }

        /// <summary>
        /// Unity also fires onClick on submit; here only a pointer click does.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                onClickValue.Invoke();
        }
    }
}
