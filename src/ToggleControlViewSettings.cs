/*
 * Recolours the checker and text to match whether Toggle can be interacted with.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToggleControlViewSettings : MonoBehaviour
{
    public Toggle Toggle;
    public TextMeshProUGUI Text;
    public Color DisabledTextColor;
    public Color EnabledTextColor;
    public Image Checker;
    public Color DisabledCheckerColor;
    public Color EnabledCheckerColor;
    /// <summary>
    /// Starts as true, so a toggle that is interactable from the start keeps its editor colours
    /// until its state first changes.
    /// </summary>
    private bool mIsInteractable = true;
    void Update()
    {

        if (mIsInteractable != Toggle.IsInteractable())
        {
            mIsInteractable = Toggle.IsInteractable();
            Checker.color = mIsInteractable ? EnabledCheckerColor : DisabledCheckerColor;
            Text.color = mIsInteractable ? EnabledTextColor : DisabledTextColor;
        }
    }
}
