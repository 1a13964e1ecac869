/*
 * Keeps the settings controls in step with the screen and the profile. Enabling attaches handlers
 * and loads current values, disabling detaches them, and an AltEnterPressed message updates the
 * fullscreen toggle. Cursor and notification choices are saved to the profile at once, relax mode
 * and tutorial showing go through UIAssistant, and fullscreen goes through ChangeWindowMode.
 * Relax, gameplay-mode and tutorial controls are locked while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class SettingsPopup : MonoBehaviour
{
    public Toggle FullscreenToggle;
    public Toggle SystemCursorToggle;
    public Toggle NotificationsToggle;
    public Toggle RelaxModeToggle;
    public Button ChangeGameplayModeButton;
    public Toggle LevelTutorShowToggle;

    private bool mExternalFullscreenChanges = false;

    private void OnEnable()
    {
        Messenger.AddListener("AltEnterPressed", WindowModeChanged);
        UpdateUIElements();
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("AltEnterPressed", WindowModeChanged);

        if (FullscreenToggle)
        {
            FullscreenToggle.onValueChanged.RemoveListener(SwitchFullscreen);
        }

        if (SystemCursorToggle)
        {
            SystemCursorToggle.onValueChanged.RemoveListener(SwitchSystemCursorToggle);
        }

     

        if (RelaxModeToggle)
        {
            RelaxModeToggle.onValueChanged.RemoveListener(UIAssistant.main.SwitchRelaxMode);
        }

        if (LevelTutorShowToggle)
        {
            LevelTutorShowToggle.onValueChanged.RemoveListener(UIAssistant.main.RealSwitchLevelTutorialShowing);
        }
    }

    private void UpdateUIElements()
    {
        Debug.Log("UpdateUIElements message");
        if (FullscreenToggle)
        {
            // The listener is attached before isOn is set here. If the toggle's previous value
            // differs from Screen.fullScreen, SwitchFullscreen runs and reapplies the current
            // mode; the cursor toggle below works the same way and saves the profile.
            FullscreenToggle.onValueChanged.AddListener(SwitchFullscreen);
            FullscreenToggle.isOn = Screen.fullScreen;
        }

        if (SystemCursorToggle)
        {
            SystemCursorToggle.onValueChanged.AddListener(SwitchSystemCursorToggle);
            SystemCursorToggle.isOn = ProfileAssistant.main.local_profile.SystemCursor;
        }



        if (NotificationsToggle)
        {
   
            NotificationsToggle.isOn = ProfileAssistant.main.local_profile.AllowLocalNotifications;
        }

        if (RelaxModeToggle)
        {
            // The relax and tutorial toggles set isOn before attaching their handlers, so loading
            // the stored values triggers no handler.
            RelaxModeToggle.isOn = ProfileAssistant.main.local_profile.RelaxMode;
            RelaxModeToggle.onValueChanged.AddListener(UIAssistant.main.SwitchRelaxMode);

            RelaxModeToggle.interactable = !GamePauseController.main.IsGamePaused();
        }

        if (ChangeGameplayModeButton)
        {
            // Turning the Button component off stops it handling clicks when the game variant
            // forbids mode changes; interactable also reflects the pause state.
            ChangeGameplayModeButton.enabled = GameVariant.main.CanUserChangeMode;
            ChangeGameplayModeButton.interactable = !GamePauseController.main.IsGamePaused();
        }



        if (LevelTutorShowToggle)
        {
            LevelTutorShowToggle.isOn = ProfileAssistant.main.local_profile.LevelTutorialShowing;
            LevelTutorShowToggle.onValueChanged.AddListener(UIAssistant.main.RealSwitchLevelTutorialShowing);

            LevelTutorShowToggle.interactable = !GamePauseController.main.IsGamePaused();
        }
    }

    public void SwitchFullscreen(bool enbl)
    {
        Debug.LogFormat("SwitchFullscreen {0}, ExternalFullscreenChanges {1}", enbl, mExternalFullscreenChanges);
        ChangeWindowMode(enbl);
    }

    public void SwitchSystemCursorToggle(bool enbl)
    {
        Debug.LogFormat("SwitchSystemCursorToggle {0}", enbl);
        ProfileAssistant.main.local_profile.SystemCursor = enbl; ProfileAssistant.main.SaveUserInventory();
        UIAssistant.main.SetCursor();
    }

    

   

    public void SwitchNotificationToggle(bool enbl)
    {

        Debug.LogFormat("AllowLocalNotifications {0}", enbl);
        ProfileAssistant.main.local_profile.AllowLocalNotifications = enbl; ProfileAssistant.main.SaveUserInventory();
    }

    void WindowModeChanged()
    {
        mExternalFullscreenChanges = true;
        Debug.LogFormat("WindowModeChanged {0}", Screen.fullScreen);
        // Sets the toggle to the inverse of Screen.fullScreen as read now. Because
        // SwitchFullscreen is attached, a changed value applies that mode through
        // ChangeWindowMode.
        FullscreenToggle.isOn = !Screen.fullScreen;
    }

    /// <summary>
    /// Fullscreen uses the desktop's current resolution from Screen.currentResolution; windowed
    /// mode always uses a fixed 1366 by 768 window.
    /// </summary>
    public static void ChangeWindowMode(bool enbl)
    {
        if (enbl)
        {
            Resolution fscreenResolution = Screen.currentResolution;
            Screen.SetResolution(fscreenResolution.width, fscreenResolution.height, true);
        }
        else
        {
            Screen.SetResolution(1366, 768, false);
        }
    }
}
