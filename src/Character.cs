/*
 * A tutorial character of the level's cut-scene: it shows with an emotion, speaks in its bubble
 * and hides.
 */
using TMPro;
using UnityEngine;

public class Character : MonoBehaviour
{
    public GameObject bubble;
    public TextMeshProUGUI bubbleText;

    public void Show(string emotionName)
    {
        gameObject.SetActive(true);
        Debug.Log(name + " shows " + emotionName);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Say(string text)
    {
        gameObject.SetActive(true);
        bubble.SetActive(true);
        bubbleText.text = text;
        Debug.Log(name + " says: " + text);
    }

    public void HideBubble()
    {
        bubble.SetActive(false);
    }
}
