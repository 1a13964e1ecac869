/*
 * A start-level booster: it lands on the field at the level's start and acts there; the power-ups
 * it brings (powerups) are dropped onto the field by the bandit's flyer.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SUBoosterBase : MonoBehaviour
{
    public string[] powerups = new string[0];

    /// <summary>
    /// What carries the booster's objects from the UI to the field.
    /// </summary>
    public Launcher Launcher;

    void Start()
    {
        BoosterActivation();
    }

    /// <summary>
    /// By default the booster drops its power-ups onto the field where it stands.
    /// </summary>
    protected virtual void BoosterActivation()
    {
        var chips = new List<Chip>();
        foreach (var powerup in powerups)
            chips.Add(FieldAssistant.main.AddPowerupFromPosition(powerup, transform.position));
        SessionAssistant.main.CollapsePowerupsAndContinue(chips, true);
        BoosterSuccess();
        Destroy(gameObject);
    }

    protected void BoosterSuccess()
    {
        Debug.Log("Start-level booster used: " + GetType().Name);
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.UseBooster, string.Empty, string.Empty, 1);
    }
}
