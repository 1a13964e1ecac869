/*
 * Clears every chip of the tapped chip's colour. Logic waits until the session allows it. On a
 * release over an eligible slot it plays the hit animation, charges the booster unless it is free,
 * and keeps the slots from the attached TargetSelectorBase whose chip matches the tapped one. The
 * tapped slot is crushed first; then LaunchDrop throws a splinter from it to each match and
 * crushes the match on landing. counter holds the flights still running, and Logic waits for zero
 * before FinishingBoosterLogic hides everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;

public class ZXBoosterColorWhizzbang : IBoosterLogic {
	public Animation whizzbang;
	public List<GameObject> splintersPrefabs = new List<GameObject>();
    private List<Slot> slotToDestroy = new List<Slot>();
    private List<Slot> mTargets = new List<Slot>();

    void Awake() {
        InitTargetSelector();
    }

    public override IEnumerator Logic() {
        ShowHelpIfCutScenaAllows();
        whizzbang.gameObject.SetActive(false);

        yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

        Slot target = null;
        yield return new WaitForEndOfFrame();
		// Splinters still in flight: set to the number of matched slots, then lowered by each
		// LaunchDrop callback.
		int counter = 0;

        mTargetSelector = GetComponent<TargetSelectorBase>();

        while (true) {
			if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
				target = ControlAssistant.main.GetSlotFromTouch();

                List<string> toIgnore = mTargetSelector.SearchSettings.IgnoreList;

                bool baseCriteria = target != null;
                bool canNOTBeAppliedToThisSlot = false;
                if (baseCriteria) {
                    // A slot is rejected if its block can't contain a chip, it has no chip, its
                    // chip type is ignored, or its top object can't be selected by this booster.
                    canNOTBeAppliedToThisSlot = (target.block != null && !target.block.CanItContainChip) || (target.chip == null || toIgnore.Contains(target.chip.chipType)) || !TargetSelectorBase.CanSelectObject(boosterButton.boosterItemId, target.GetTopFieldObject());
                }



                if (baseCriteria && !canNOTBeAppliedToThisSlot) {
					if (DoesCutScenaAllowPressThisSlot(target)) {
                        CutScenaGoOn(true);
                        SessionAssistant.main.CriticalOperation = true;
                        AudioAssistant.Shot("ColorWhizzbangHit");
                        whizzbang.transform.position = target.transform.position;
                        whizzbang.gameObject.SetActive(true);
                        whizzbang.Play();
                        // Raised while the hit animation plays and lowered after it, so
                        // LaunchBoostersRoutine in SUBoosterList waits on it as well.
                        CPanel.uiAnimation++;

                        if (target.chip != null) {
                            // The tapped chip stays busy with gravity off through the matching
                            // pass and gets both back just before it is crushed.
                            target.chip.busy = true;
                        }
                        bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);

                        if (!freeBooster) {
                            ProfileAssistant.main.local_profile["colorWhizzbang"]--;
                        }
                        BoosterSuccess();
                        ItemCounter.RefreshAll();
                        SessionAssistant.main.EventCounter();

                        target.chip.gravity = false;
                        int2 coord = new int2();
                        yield return new WaitForEndOfFrame();

                        mTargets.Clear();
                        slotToDestroy.Clear();
                        mTargets = mTargetSelector.FindSlots(null, null);

                        foreach (var s in mTargets) {
                            if (target.chip != null && s && s.chip) {
                                // Chips match by id when the tapped id is not -1, so a tapped id
                                // of 2 picks every chip with id 2; with -1 they match by chipType
                                // instead.
                                bool resolve = target.chip.id != -1 ? s.chip.id == target.chip.id : s.chip.chipType == target.chip.chipType;
                                if (resolve) {

                                    s.chip.logic.SetScoreForShow(DestroyByWho.Booster);
                                    s.chip.jamType = target.chip.jamType;
                                    slotToDestroy.Add(s);

                                    // A 0.02 s pause per match staggers the pass; 20 matches add
                                    // about 0.4 s.
                                    yield return new WaitForSeconds(0.02f);  
                                } else {
                                    s.Freezed = false;
                                }
                            } else {
                                s.Freezed = false;
                            }
                        }

                        counter = slotToDestroy.Count;

                        yield return new WaitForSeconds(0.1f);

                        if (target.chip != null) {
                            target.chip.busy = false;
                            target.chip.gravity = true;
                            // Without a block the tapped chip is destroyed; with a block that can
                            // hold a chip, the block is hit and then hidden if it still exists.
                            FieldAssistant.main.CrushBlockAndJelly(target.coord, target.block == null, DestroyByWho.BombExplotion);
                            if (target.block == null) {
                                target.chip.jamType = Jam.GetType(target);
                                target.chip.DestroyChip();
                            } else {
                                if (target.block != null && target.block.CanItContainChip) {
                                    target.block.Hit();
                                    if (target.block != null) {
                                        target.block.HideAndDestroy(true);
                                    }
                                }
                            }
                        }

                        foreach (var s in slotToDestroy) {
                            // Splinters are started without waiting, so they fly together; each
                            // callback lowers counter by one.
                            StartCoroutine(LaunchDrop(target, s, () => {
                                counter--;
                            }));
                        }

                        // CriticalOperation ends when the hit animation stops, which can come
                        // before the splinters land.
                        while (whizzbang.isPlaying) { yield return 0; }
                        SessionAssistant.main.CriticalOperation = false;
                        CPanel.uiAnimation--;
                        break;
                    }
					// The cut scene refused this slot: the booster ends unless a non-free cut
					// scene is teaching it.
					if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId) {
                        break;
                    }
                } else {
                    // The can't-apply reply is given only for an existing slot.
                    if (baseCriteria && canNOTBeAppliedToThisSlot) {
                        boosterButton.BoosterCANTBeAppliedToThisSlot();
                    }
					if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId) {
                        break;
                    }
                }

            }

			yield return 0;
		}

        // Waits for every splinter callback before finishing, so the booster stays open until the
        // last match is crushed.
        while (counter > 0) {
			yield return 0;
        }

        FinishingBoosterLogic();
	}

    public override void FinishingBoosterLogic() {
        boosterButton.HandleBackButtLight(string.Empty);
        whizzbang.gameObject.SetActive(false);
        gameObject.SetActive(false);
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
    }

    /// <summary>
    /// sourceSlot gives only the start position, and the splinter prefab is picked at random. After
    /// the flight, the target chip is released from busy and destroying and crushed: a block that
    /// can hold a chip is hit, otherwise the bare chip is destroyed.
    /// </summary>
    IEnumerator LaunchDrop(Slot sourceSlot, Slot targetSlot, System.Action onFinish) {
        int2 coord = targetSlot.coord;
        Vector3 pos = Slot.GetSlot(coord).chip.transform.position;

        // Random.Range with ints excludes the upper bound, so any index from 0 to Count - 1 can
        // come out.
        GameObject dropObject = Instantiate(splintersPrefabs[Random.Range(0, splintersPrefabs.Count)]);
        dropObject.transform.position = sourceSlot.transform.position;

        ThrowSimulationWhizzbang throwScript = dropObject.GetComponent<ThrowSimulationWhizzbang>();
        throwScript.Target = targetSlot.chip.transform;

        yield return throwScript.Launch();

        targetSlot.chip.busy = false;
        targetSlot.chip.destroying = false;

        FieldAssistant.main.CrushBlockAndJelly(coord, targetSlot.block == null, DestroyByWho.BombExplotion);
        if (targetSlot.block != null && targetSlot.block.CanItContainChip) {
            targetSlot.block.destroying = false;
            targetSlot.block.Hit();
            if (targetSlot.block != null) {
                targetSlot.block.HideAndDestroy(true);
            }
        } else {
            if (targetSlot.block == null) {
                targetSlot.chip.DestroyChip();
            }
        }

        if (onFinish != null) {
            onFinish();
        }
    }
}
