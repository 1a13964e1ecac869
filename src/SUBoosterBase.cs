/*
 * A start-level booster: it lands on the field at the level's start and acts there; the power-ups
 * it brings (powerups) are dropped onto the field by the bandit's flyer.
 */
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

    protected abstract void BoosterActivation();

    protected void BoosterSuccess()
    {
        Debug.Log("Start-level booster used: " + GetType().Name);
    }
}
