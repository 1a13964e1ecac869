// Stand-in for TMPro.TMP_Dropdown (TextMeshPro): options and the chosen value, shown on the caption label; a click opens the list of items as a child "Dropdown List", a click on an item picks it. No rendering.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string textValue;

            public OptionData(string text) => textValue = text;

            public string text { get => textValue; set => textValue = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        const string ListName = "Dropdown List";

        [SerializeField] List<OptionData> optionsValue = new List<OptionData>();
        [SerializeField] int valueValue;
        [SerializeField] DropdownEvent onValueChangedValue = new DropdownEvent();
        [SerializeField] TMP_Text captionTextValue;
        [SerializeField] RectTransform templateValue;

        public List<OptionData> options { get => optionsValue; set => optionsValue = value ?? new List<OptionData>(); }
        public DropdownEvent onValueChanged { get => onValueChangedValue; set => onValueChangedValue = value; }

        // The label that shows the chosen option.
        public TMP_Text captionText { get => captionTextValue; set => captionTextValue = value; }

        // The item that the open list copies for each option.
        public RectTransform template { get => templateValue; set => templateValue = value; }

        // Clamped to the options; a change calls onValueChanged.
        public int value
        {
            get => valueValue;
            set
            {
                int clamped = optionsValue.Count == 0 ? 0 : Mathf.Clamp(value, 0, optionsValue.Count - 1);
                if (clamped == valueValue)
                    return;
                valueValue = clamped;
                if (captionTextValue != null && optionsValue.Count > 0)
                    captionTextValue.text = optionsValue[valueValue].text;
                onValueChangedValue.Invoke(valueValue);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
                return;
            if (transform.Find(ListName) != null)
                Hide();
            else
                Show();
        }

        // Closes the list if it is open.
        public void Hide()
        {
            Transform list = transform.Find(ListName);
            if (list != null)
                Destroy(list.gameObject);
        }

        // One item an option, "Item N: TEXT", each a toggle (on for the current value) with a label: a copy of the template's
        // item when there is a template.
        void Show()
        {
            var list = new GameObject(ListName);
            list.AddComponent<RectTransform>();
            list.transform.SetParent(transform, false);
            for (int index = 0; index < optionsValue.Count; index++)
            {
                GameObject item;
                TMP_Text label;
                if (template != null)
                {
                    // A copy of the template's item, its first label holding the option's text.
                    item = Instantiate(template.gameObject, list.transform);
                    item.SetActive(true);
                    label = item.GetComponentInChildren<TMP_Text>(true);
                }
                else
                {
                    item = new GameObject();
                    item.transform.SetParent(list.transform, false);
                    label = new GameObject("Item Label").AddComponent<TextMeshProUGUI>();
                    label.transform.SetParent(item.transform, false);
                }
                item.name = "Item " + index + ": " + optionsValue[index].text;
                label.text = optionsValue[index].text;
                var toggle = item.GetComponent<Toggle>() ?? item.AddComponent<Toggle>();
                toggle.isOn = index == valueValue;
                int picked = index;
                toggle.onValueChanged.AddListener(isOn => Pick(picked, list));
            }
        }

        void Pick(int index, GameObject list)
        {
            value = index;
            Destroy(list);
        }
    }
}
