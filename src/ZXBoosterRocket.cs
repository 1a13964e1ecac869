/*
 * Runs the rocket booster as a coroutine: it waits until the session allows input, then polls for
 * a tap until the player picks a slot whose chip is not Sugar. The chosen column is cleared in two
 * passes along sides: first every reached chip is marked busy through Freez, then Crush destroys
 * chips, blocks and jelly cell by cell outward with a short pause per step, spreading the target
 * chip's jam type. The target chip is destroyed last, the rocket animation is awaited, and
 * FinishingBoosterLogic restores the normal swap handler and hides the booster.
 */
using System.Collections;
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

/// <summary>
/// Логика работы бустера ракета
/// </summary>
public class ZXBoosterRocket : IBoosterLogic
{
    public Animation rocket;
    // направления ракеты
    public Side[] sides;

    #region Bootstrap

    public override IEnumerator Logic()
    {
        ShowHelpIfCutScenaAllows();

        // Overwrites any inspector value, so the rocket always strikes along Top and Bottom only.
        sides = new[] {Side.Top, Side.Bottom};

        rocket.gameObject.SetActive(false);
        yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

        Slot target = null;
        while (true)
        {
            // Taps are polled every frame; a tap that yields no slot keeps the loop waiting.
            if (Input.GetMouseButtonDown(0) ||
                Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                target = ControlAssistant.main.GetSlotFromTouch();
            if (target != null)
            {
                // Sugar chips cannot be targeted; such a tap is ignored and polling resumes.
                if (!target.chip || target.chip.chipType != "Sugar")
                {
                    SessionAssistant.main.CriticalOperation = true;
                    AudioAssistant.Shot("RocketHit");
                    rocket.transform.position = target.transform.position;
                    rocket.gameObject.SetActive(true);
                    rocket.Play();
                    // uiAnimation is raised for the whole strike and lowered only after the rocket
                    // animation stops playing.
                    CPanel.uiAnimation++;
                    if (target.chip)
                        target.chip.busy = true;
                    yield return new WaitForSeconds(0.91f);

                    bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
                    // Free boosters are not deducted from the rocket stock in the local profile.
                    if (!freeBooster)
                        ProfileAssistant.main.local_profile["rocket"]--;

                    BoosterSuccess();
                    ItemCounter.RefreshAll();

                    FieldAssistant.main.CrushBlockAndJelly(target.coord, false, DestroyByWho.BombExplotion);

                    SessionAssistant.main.EventCounter();
                    var center = target.coord;

                    // Each pass moves one cell further out in both directions; count tallies the
                    // directions for which Freez still returns true, and the loop ends once
                    // neither does. count starts at 4 only so the first pass runs.
                    for (int count = 4, path = 1; count > 0; path++)
                    {
                        count = 0;
                        foreach (var direction in sides)
                        {
                            if (Freez(center + Utils.SideOffset(direction)*path))
                                count++;
                        }
                    }
                    for (int count = 4, path = 1; count > 0; path++)
                    {
                        count = 0;
                        // The 0.02 s wait per step makes the destruction travel outward from the
                        // target one ring at a time.
                        yield return new WaitForSeconds(0.02f);
                        foreach (var direction in sides)
                        {
                            // path starts at 1, so this guard only keeps the target cell out of
                            // the sweep; that cell is handled separately below.
                            if (center + Utils.SideOffset(direction)*path == target.coord)
                                continue;
                            var jamType = target.chip == null ? string.Empty : target.chip.jamType;
                            if (Crush(center + Utils.SideOffset(direction)*path, jamType))
                                count++;
                        }
                    }
					// The target chip was kept busy during the sweep; it is released, given the
					// jam type of its slot and destroyed only now.
					if (target.chip)
					{
						target.chip.busy = false;
						target.chip.jamType = Jam.GetType(target);
						target.chip.DestroyChip();
					}
					while (rocket.isPlaying)
                    {						
                        yield return 0;
                    }
                    CPanel.uiAnimation--;
                    break;
                }
            }
            yield return 0;
        }
        SessionAssistant.main.CriticalOperation = false;
        FinishingBoosterLogic();
    }

    public override void FinishingBoosterLogic()
    {
        boosterButton.HandleBackButtLight(string.Empty);
        rocket.gameObject.SetActive(false);

        ControlAssistant.swap = Chip.Swap;
        gameObject.SetActive(false);
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false, false);
    }
    #endregion

    #region Main Functions

    /// <summary>
    /// Marks the chip busy only when it is idle, destroyable and not inside a block that can hold
    /// chips; the return value is IsItHit against the rectangle from (0,0) to (width-1, height-1),
    /// which drives the caller's loop.
    /// </summary>
    public static bool Freez(int2 coord)
    {
        Slot slot = Slot.GetSlot(coord);
        if (slot && slot.chip && !slot.chip.busy && slot.chip.destroyable &&
            (!slot.block || !slot.block.CanItContainChip))
        {
            slot.chip.busy = true;
        }

        return coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
    }

    public static bool Crush(int2 coord, string jamType = "")
    {
        Slot slot = Slot.GetSlot(coord);
        // Blocks and jelly are crushed even when no chip is present, and the slot is jammed before
        // its chip is destroyed.
        FieldAssistant.main.CrushBlockAndJelly(coord, false, DestroyByWho.BombExplotion);
        if (slot)
        {
            Jam.JamIt(slot, jamType);
        }

        if (slot && slot.chip)
        {
            Chip target = slot.chip;
            target.logic.SetScoreForShow(DestroyByWho.Booster, 1);
            target.jamType = jamType;
            target.DestroyChip();
            AnimationAssistant.main.Explode(slot.transform.position, 3f, 20f);
        }

        return coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
    }

    #endregion
}
