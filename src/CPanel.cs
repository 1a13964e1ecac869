/*
 * A page or panel of the UI, shown and hidden by UIAssistant. Hiding plays the panel's hide
 * animation (currentClip tells which was played last), which here ends with the frame; uiAnimation counts the animations under way, and
 * callers wait for it to drop to zero.
 */
using System.Collections;
using UnityEngine;

public class CPanel : MonoBehaviour
{
    public static int uiAnimation = 0;

    /// <summary>
    /// The names of the show and hide animations, and the one played last.
    /// </summary>
    public string show = "Show";
    public string hide = "Hide";
    public string currentClip;

    bool hiding;

    public void SetVisible(bool visible)
    {
        currentClip = visible ? show : hide;
        if (hiding)
        {
            StopAllCoroutines();
            hiding = false;
            uiAnimation--;
        }
        if (visible)
            gameObject.SetActive(true);
        else if (gameObject.activeInHierarchy)
            StartCoroutine(Hide());
    }

    IEnumerator Hide()
    {
        hiding = true;
        uiAnimation++;
        yield return new WaitForEndOfFrame();
        hiding = false;
        uiAnimation--;
        gameObject.SetActive(false);
    }
}
