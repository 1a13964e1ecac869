/*
 * Shows the off sprite on its Image when AudioAssistant reports mute and the on sprite otherwise,
 * fetching the Image on first use.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class MuteIcon : MonoBehaviour
{
    Image image;
    public Sprite on;
    public Sprite off;

    public void UpdateIcon()
    {
        if (!image)
        {
            image = GetComponent<Image>();
        }

        image.sprite = AudioAssistant.main.mute ? off : on;
    }
}
