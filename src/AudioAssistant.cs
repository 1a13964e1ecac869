/*
 * The game's sound. There is no sound output here: Shot plays nothing. Keeps the mute state,
 * saved on the device, and shows it on every MuteIcon.
 */
using UnityEngine;

public class AudioAssistant : MonoBehaviour
{
    public static AudioAssistant main;

    const string MuteKey = "Mute";

    public bool mute
    {
        get
        {
            return PlayerPrefs.GetInt(MuteKey, 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt(MuteKey, value ? 1 : 0);
            PlayerPrefs.Save();
            UpdateMuteIcons();
        }
    }

    void Awake()
    {
        main = this;
    }

    void Start()
    {
        UpdateMuteIcons();
    }

    public static void Shot(string clip)
    {
    }

    void UpdateMuteIcons()
    {
        foreach (MuteIcon icon in FindObjectsOfType<MuteIcon>(true))
            icon.UpdateIcon();
    }
}
