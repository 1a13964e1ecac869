/*
 * The base of a booster's logic: the button that started it, its target selector, and the cut
 * scene's hooks that a booster tutorial waits on.
 */
using UnityEngine;

public abstract class IBoosterLogicPrimitive : MonoBehaviour
{
    public BoosterButton boosterButton;
    protected TargetSelectorBase mTargetSelector;

    protected void InitTargetSelector()
    {
        mTargetSelector = GetComponent<TargetSelectorBase>();
    }

    /// <summary>
    /// The booster has been used: the help is hidden and the use is logged.
    /// </summary>
    protected void BoosterSuccess()
    {
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false, false);
        Debug.Log("Booster used: " + boosterButton.boosterItemId);
    }

    protected void ShowHelpIfCutScenaAllows()
    {
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", true, false);
    }
}
