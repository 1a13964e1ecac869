/*
 * A page or panel of the UI, shown and hidden by UIAssistant. uiAnimation counts the page
 * animations under way; callers wait for it to drop to zero.
 */
using UnityEngine;

public class CPanel : MonoBehaviour
{
    public static int uiAnimation = 0;
}
