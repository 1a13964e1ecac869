/*
 * Binds a relax-mode toggle. On enable it shows the profile's RelaxMode, attaches
 * UIAssistant.SwitchRelaxMode and locks the toggle while the game is paused; on disable it
 * detaches the handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelaxModeButton : MonoBehaviour
{
    public Toggle RelaxModeToggle;

    private void OnEnable()
    {
        UpdateUIElements();
    }

    private void OnDisable()
    {
        if (RelaxModeToggle)
        {
            RelaxModeToggle.onValueChanged.RemoveListener(UIAssistant.main.SwitchRelaxMode);
        }
    }

    private void UpdateUIElements()
    {
        if (RelaxModeToggle)
        {
            // isOn is set before the listener is attached, so showing the stored value does not
            // call SwitchRelaxMode.
            RelaxModeToggle.isOn = ProfileAssistant.main.local_profile.RelaxMode;
            RelaxModeToggle.onValueChanged.AddListener(UIAssistant.main.SwitchRelaxMode);

            RelaxModeToggle.interactable = !GamePauseController.main.IsGamePaused();
        }
    }
}
