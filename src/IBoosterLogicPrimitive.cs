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
    /// The booster has been used: the help is hidden, the use is logged and counted in the achievements.
    /// </summary>
    protected void BoosterSuccess()
    {
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false, false);
        if (AnalyticsAssistant.main && AnalyticsAssistant.main.LevelInfo != null)
            AnalyticsAssistant.main.LevelInfo.SetBonusesUsed(boosterButton.boosterItemId);
        Debug.Log("Booster used: " + boosterButton.boosterItemId);
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.UseBooster, string.Empty, string.Empty, 1);
    }

    protected void ShowHelpIfCutScenaAllows()
    {
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", true, false);
    }

    /// <summary>
    /// A tutorial's booster step goes on once the booster has been applied.
    /// </summary>
    protected void CutScenaGoOn(bool value)
    {
        if (value && CutScene.IsPlaying)
            CutScene.main.Continue();
    }

    /// <summary>
    /// During a tutorial only its unlocked slots take a booster.
    /// </summary>
    protected bool DoesCutScenaAllowPressThisSlot(Slot slot)
    {
        return CutScene.IsFreePlaying || slot != null && CutScene.main.IsSlotUnlocked(slot);
    }
}
