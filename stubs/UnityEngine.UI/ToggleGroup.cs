// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): at most one toggle of the group on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool allowSwitchOffValue;
        readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get => allowSwitchOffValue; set => allowSwitchOffValue = value; }

        public void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
                toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle) => toggles.Remove(toggle);

        /// <summary>
        /// A toggle outside the group passes here, unlike Unity, which throws ArgumentException.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray())
                if (other != toggle)
                    other.isOn = false;
        }

        public bool AnyTogglesOn() => toggles.Exists(toggle => toggle.isOn);
    }
}
