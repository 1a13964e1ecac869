/*
 * Exposes AudioAssistant.Shot as a component method that animation events can call with a clip
 * name.
 */
using UnityEngine;

public class AudioEvent : MonoBehaviour
{
    public void SoundShot(string clip)
    {
        AudioAssistant.Shot(clip);
    }
}
