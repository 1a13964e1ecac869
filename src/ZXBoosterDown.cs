/*
 * Turns a tap on any board slot into a downward blast from every sugar chip on the board. Each
 * sugar crushes up to three slots along its Bottom side, one step at a time, and plays a cloned
 * downLocator animation at the sugar. Logic starts BoosterDownActivation, which polls input,
 * collects the sugar chips and starts one DoDownEffect coroutine per chip, each with a matching
 * index into animatedObjs. It then waits on mDoDownEffectCount before clearing
 * SessionAssistant.main.CriticalOperation. The item is charged only when CheckNecessity finds a
 * sugar with a live slot to hit.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;

public class ZXBoosterDown : IBoosterLogic
{
    public GameObject downLocator;
    private Animation boosterDownAnim;
    private GameObject[] animatedObjs;
    private Side[] sides;
    private BoosterButton booster;
    /// <summary>
    /// Static, so it is shared by all instances of this class. It is set once a slot is tapped and
    /// cleared right after ItemCounter.RefreshAll, before the blast coroutines have finished.
    /// </summary>
    public static bool busy = false;
    /// <summary>
    /// Filled from the CheckNecessity results; it decides whether the "down" item is taken from the
    /// profile.
    /// </summary>
    private bool mNeedDownEffect;


    void Awake()
    {
        InitTargetSelector();
    }

    //Boosterstart
    public override IEnumerator Logic()
    {
        if (busy)
        {
            yield break;
        }
        // Only the Bottom side is walked by CheckNecessity and DoDownEffect, so each sugar blasts
        // in one direction.
        sides = new Side[] { Side.Bottom };
        mNeedDownEffect = false;
        // Started as a separate coroutine, so Logic finishes at once while the activation keeps
        // polling input.
        StartCoroutine(BoosterDownActivation());
    }
    IEnumerator BoosterDownActivation()
    {
        yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));
        yield return new WaitForEndOfFrame();
        ShowHelpIfCutScenaAllows();
        while (true)
        {
            // Polled once per frame: a mouse release or the end of the first touch counts as a
            // tap.
            if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                var _slot = ControlAssistant.main.GetSlotFromTouch();
                if (!_slot)
                {
                    // A tap off the board cancels the booster. The exception is a tutorial
                    // cutscene for this same booster playing outside free mode, where the tap is
                    // ignored and polling goes on.
                    if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId)
                        break;

                    yield return null;
                    continue;
                }
                CutScenaGoOn(true);                            //Add for CutScena tutorial

                SessionAssistant.main.CriticalOperation = true;
                DebugHelper.Log(DebugName.MUBoosters, "  **BoosterDown** SessionAssistant.main.CriticalOperation = true");
                busy = true;
                yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));
                // The tapped slot only has to be non-null; the blast comes from every sugar chip
                // on the board.
                var sugarAll = SessionAssistant.main.FindSugar();
                animatedObjs = new GameObject[sugarAll.Count];
                for (int i = 0; i < sugarAll.Count; i++)
                {
                    // One clone per sugar, indexed like sugarAll, parked far off screen until
                    // DoDownEffect moves it onto its sugar at the first hit.
                    animatedObjs[i] = Instantiate(downLocator);
                    animatedObjs[i].transform.position = new Vector3(-10000, -10000, -10000);
                }

                if (sugarAll.Count > 0)
                {
                    int gameObjListItr = 0;
                    // This bracket covers only the starting of the effect coroutines; it is
                    // decremented right after they start, not when they end.
                    CPanel.uiAnimation++;
                    AudioAssistant.Shot("BDownHit");
                    // Every sugar is checked before any effect starts, so the charge decision is
                    // made before anything is crushed; one positive result is enough.
                    foreach (var item in sugarAll)
                    {
                        if (CheckNecessity(item, gameObjListItr))
                            mNeedDownEffect = true;
                    }
                    foreach (var item in sugarAll)
                    {
                        // The index ties each coroutine to its clone in animatedObjs; the
                        // coroutines run side by side.
                        StartCoroutine(DoDownEffect(item, gameObjListItr));
                        gameObjListItr++;
                    }
                    CPanel.uiAnimation--;
                    if (mNeedDownEffect)
                    {
                        bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
                        if (!freeBooster)
                            ProfileAssistant.main.local_profile["down"]--;
                    }
                    // Reported as a success even when no sugar had anything to hit and nothing was
                    // charged.
                    BoosterSuccess();
                }
                else
                {
                    // No sugar on the board: the button gives its useless-click feedback and
                    // nothing is charged.
                    boosterButton.UselessBoosterClick();
                }
                yield return 0;
                ItemCounter.RefreshAll();
                busy = false;
                // Each DoDownEffect increments mDoDownEffectCount on start and decrements it on
                // exit, so this loop waits for every blast before the critical operation is
                // released.
                while (mDoDownEffectCount > 0)
                    yield return 0;
                SessionAssistant.main.CriticalOperation = false;
                DebugHelper.Log(DebugName.MUBoosters, " *BoosterDown* SessionAssistant.main.CriticalOperation = false");

                break;
            }

            yield return null;
        }
        
		// Reached both after a finished blast and after a cancelling tap.
		FinishingBoosterLogic();
    }
    #region FinishingBoosterLogic
    public override void FinishingBoosterLogic()
    {
        boosterButton.HandleBackButtLight();
        // Deactivation stops coroutines running on this component; on the success path it happens
        // only after mDoDownEffectCount is back to zero.
        if (gameObject.activeInHierarchy)        
            StartCoroutine(Dissapearing());

        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
    }

    IEnumerator Dissapearing()
    {
        gameObject.SetActive(false);
        yield return 0;
    }

    /// <summary>
    /// Marks the chip at coord busy if it is not busy yet, is destroyable, and its slot has no
    /// block or one that can't contain a chip. The return value ignores all of that and only tells
    /// whether coord lies inside the board rectangle 0..width-1 by 0..height-1.
    /// </summary>
    public bool Freez(int2 coord)
    {
        var slot = Slot.GetSlot(coord);
        if (slot && slot.chip && !slot.chip.busy && slot.chip.destroyable)
        {
            if (!slot.block || !slot.block.CanItContainChip)
                slot.chip.busy = true;
        }

        return coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
    }


    /// <summary>
    /// Destroys what is at coord and tells the blast whether to go on. If the top field object
    /// passes the booster's selector and is not on its ignore list, blocks and jelly are crushed
    /// first. A chip left with no block is then jammed, scored and destroyed, and the result is
    /// true only for an in-board, active slot. Otherwise nothing is destroyed and the result is
    /// just the in-board test, so a rejected object on the board still lets the blast pass.
    /// </summary>
    public bool Crush(int2 coord, string jamType = "")
    {
        var slot = Slot.GetSlot(coord);
        FieldObject fieldObject = slot != null ? slot.GetTopFieldObject() : null;
        List<string> ignoreObjects = mTargetSelector.SearchSettings.IgnoreList;
        if (slot && fieldObject != null && TargetSelectorBase.CanSelectObject(boosterButton.boosterItemId, fieldObject, true) && !ignoreObjects.Contains(fieldObject.ObjectName))
        {
            //crush block and jelly
            FieldAssistant.main.CrushBlockAndJelly(coord, false, DestroyByWho.BombExplotion);
            
            // The slot is re-read after CrushBlockAndJelly: the chip is destroyed only if no block
            // remains over it.
            if (slot && !slot.block && slot.chip)
            {
                Jam.JamIt(slot, jamType);
                var chip = slot.chip;
                chip.logic.SetScoreForShow(DestroyByWho.Booster, 1);
				chip.jamType = jamType;
                chip.DestroyChip();
                AnimationAssistant.main.Explode(slot.transform.position, 3.0f, 20f);
            }
            

            var is_slot_exist_result = coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
            var is_slot_isActiveAndEnabled = slot && slot.isActiveAndEnabled;
            return (is_slot_exist_result && is_slot_isActiveAndEnabled);
        }

        return coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
    }

    /// <summary>
    /// Tells whether a sugar has a live slot to hit. Count is reset to zero at each step and a hit
    /// returns at once, so the loop never gets past path 1. For a sugar at coord c, only c plus the
    /// Bottom offset is tested, and the result is true when that slot is inside the board and
    /// active and enabled.
    /// </summary>
    bool CheckNecessity(SugarChip item, int ind)
    {
        Slot target = item.chip.slot;
        if (target != null && target.chip.chipType == "Sugar")
        {
            var currSlotCoord = target.coord;
            int count = 4;
            int path = 1;
            {
                for (; count > 0 && path <= 3; path++)
                {
                    count = 0;
                    foreach (var _side in sides)
                    {
                        var slotCoord = currSlotCoord + Utils.SideOffset(_side) * path;
                        var slot = Slot.GetSlot(slotCoord);
                        if (slotCoord != target.coord)
                        {
                            var is_slot_exist_result = slotCoord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
                            var is_slot_isActiveAndEnabled = slot && slot.isActiveAndEnabled;
                            if (is_slot_exist_result && is_slot_isActiveAndEnabled)
                            {
                                count++;
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

	int mDoDownEffectCount = 0;
    /// <summary>
    /// Blasts from one sugar. After a 0.91 s delay it walks up to three slots along each side,
    /// waiting 0.02 s per step, and goes on only while the last step crushed something. Example:
    /// with path 1 and 2 on the board and active and path 3 off it, Crush gives true, true, false,
    /// so the walk ends with two hits. Every hit restarts the clone's animation at the sugar.
    /// </summary>
    IEnumerator DoDownEffect(SugarChip item, int ind)
    {
        mDoDownEffectCount++;

        DebugHelper.Log(DebugName.MUBoosters, " **BoosterDown** mDoDownEffectCount++ => "+ mDoDownEffectCount);
        Slot target = item.chip.slot;
        if (target != null && target.chip.chipType == "Sugar")
        {
            // Keeps the sugar busy for the whole walk; it is released after the loop.
            if (target.chip)
                target.chip.busy = true;

            yield return new WaitForSeconds(0.79f + 0.12f);
            SessionAssistant.main.EventCounter();

			var currSlotCoord = target.coord;
			// Passed to Crush so the crushed chips take the sugar's jam type.
			var targChJamType = Jam.GetType(target);

            int count = 4;
            int path = 1;
            for (; count > 0 && path <= 3; path++)
            {
                count = 0;
                yield return new WaitForSeconds(0.02f);
                foreach (var _side in sides)
                {
                    var slotCoord = currSlotCoord + Utils.SideOffset(_side) * path;
                    if (slotCoord != target.coord)
                    {
						if (Crush(slotCoord, targChJamType))
						{
							// If the sugar had no jam type, the first crushed slot that has one
							// supplies it for the rest of the walk.
							if (string.IsNullOrEmpty(targChJamType))
							{
								var slot = Slot.GetSlot(slotCoord);
								if(slot)
								{
									targChJamType = Jam.GetType(slot);
								}
							}
                            count++;
							animatedObjs[ind].transform.position = target.transform.position;
							animatedObjs[ind].gameObject.SetActive(true);
							animatedObjs[ind].GetComponent<Animation>().Play();
						}
                    }
                }
            }

            if (target.chip)
                target.chip.busy = false;
            // The clone is destroyed only after its last restarted animation has ended.
            while (animatedObjs[ind].GetComponent<Animation>().isPlaying)
                yield return 0;
            animatedObjs[ind].SetActive(false);
            Destroy(animatedObjs[ind]);
            mDoDownEffectCount--;
            DebugHelper.Log(DebugName.MUBoosters, " *BoosterDown* mDoDownEffectCount-- => " + mDoDownEffectCount);
        }
        else
        {
            // A sugar no longer in a Sugar slot still releases its clone and the counter, so the
            // wait in BoosterDownActivation can end.
            Destroy(animatedObjs[ind]);
            mDoDownEffectCount--;
        }
    }
    #endregion
}
