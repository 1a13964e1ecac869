// Stand-in for UnityEngine.UI.Toggle (Unity UI): isOn, its change event and its group; a click flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool isOnValue = true;
        [SerializeField] ToggleGroup groupValue;
        [SerializeField] ToggleEvent onValueChangedValue = new ToggleEvent();

        public ToggleEvent onValueChanged { get => onValueChangedValue; set => onValueChangedValue = value; }

        public bool isOn
        {
            get => isOnValue;
            set
            {
                bool previous = isOnValue;
                isOnValue = value;
                // Unlike Unity, only this toggle's active state is checked, not the group's own.
                if (groupValue != null && IsActive() && (isOnValue || (!groupValue.AnyTogglesOn() && !groupValue.allowSwitchOff)))
                {
                    isOnValue = true;
                    groupValue.NotifyToggleOn(this);
                }
                if (isOnValue != previous)
                    onValueChangedValue.Invoke(isOnValue);
            }
        }

        public ToggleGroup group
        {
            get => groupValue;
            set
            {
                if (groupValue != null)
                    groupValue.UnregisterToggle(this);
                groupValue = value;
                if (groupValue != null && IsActive())
                {
                    groupValue.RegisterToggle(this);
                    if (isOnValue)
                        groupValue.NotifyToggleOn(this);
                }
            }
        }

        void OnEnable()
        {
            // Enabling only rejoins the group; a toggle that is on does not switch the others off,
            // as Unity's does.
            if (groupValue != null)
                groupValue.RegisterToggle(this);
        }

        void OnDisable()
        {
            if (groupValue != null)
                groupValue.UnregisterToggle(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }
}
