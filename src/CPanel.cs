/*
 * A page or panel of the UI, shown and hidden by UIAssistant. Hiding plays the panel's hide
 * animation, which here ends with the frame; uiAnimation counts the animations under way, and
 * callers wait for it to drop to zero.
 */
using System.Collections;
using UnityEngine;

public class CPanel : MonoBehaviour
{
    public static int uiAnimation = 0;

    bool hiding;

    public void SetVisible(bool visible)
    {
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
