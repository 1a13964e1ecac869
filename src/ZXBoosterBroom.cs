/*
 * Sweeps the board with one tap. Logic returns at once after starting BoosterActivateCoroutine,
 * which waits until the session allows it. When the player releases over any slot, it crushes
 * every slot the attached TargetSelectorBase returns. It charges the broom unless it is free and
 * plays a broom effect until its animation ends. The static busy flag blocks a new run while a
 * sweep is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;

public class ZXBoosterBroom : IBoosterLogic {
    /// <summary>
    /// Static, so it is shared by every broom instance and blocks a second sweep until this one
    /// finishes.
    /// </summary>
    public static bool busy = false;

    private BoosterButton booster;
    public GameObject broomLocator;

    private List<Slot> mTargets = new List<Slot>();

    void Awake() {
        InitTargetSelector();
    }

    public override IEnumerator Logic() {
        if (busy) {
            yield break;
        }

        // Started rather than yielded, so Logic ends as soon as the sweep coroutine begins.
        StartCoroutine(BoosterActivateCoroutine());
    }

    private IEnumerator BoosterActivateCoroutine() {
        yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));
        yield return new WaitForEndOfFrame();
        ShowHelpIfCutScenaAllows();

        while (true) {
            if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
                var someSlot = ControlAssistant.main.GetSlotFromTouch();
                if (someSlot) {
                    CutScenaGoOn(true);

                    SessionAssistant.main.CriticalOperation = true;
                    busy = true;
                    yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

                    mTargetSelector = GetComponent<TargetSelectorBase>();

                    mTargets.Clear();
                    mTargets = mTargetSelector.FindSlots(null, null);

                    foreach (var targetSlot in mTargets) {
                        // Each slot is unfrozen before BlockCrush is called on it.
                        targetSlot.Freezed = false;
                        FieldAssistant.main.BlockCrush(targetSlot.coord, false, DestroyByWho.Booster);
                    }

                    // With no target slots nothing is charged and no effect plays, but
                    // BoosterSuccess is still called.
                    if (mTargets.Count > 0) {
                        bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);

                        if (!freeBooster) {
                            ProfileAssistant.main.local_profile["broom"]--;
                        }

                        GameObject broomEffect = Instantiate(broomLocator);
                        broomEffect.transform.position = Vector3.zero;
                        broomEffect.gameObject.SetActive(true);
                        Animation animBroom = broomEffect.GetComponent<Animation>();
                        animBroom.Play();

                        while (animBroom.isPlaying) { yield return 0; }
                        DestroyImmediate(broomEffect, true);
                    } else {
                        boosterButton.UselessBoosterClick();
                    }

                    BoosterSuccess();
                    ItemCounter.RefreshAll();
                    SessionAssistant.main.CriticalOperation = false;

                    busy = false;
                    break;
                } else {
                    // A release off the board cancels the booster unless a non-free cut scene is
                    // teaching this booster.
                    if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId) {
                        break;
                    }
                }
            }

            yield return 0;
        }

        FinishingBoosterLogic();
    }

    public override void FinishingBoosterLogic() {
        boosterButton.HandleBackButtLight(string.Empty);

        // StartCoroutine can only run on an active object, so an already hidden broom skips
        // Dissapearing.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(Dissapearing());
        }

        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
    }

    IEnumerator Dissapearing() {
        gameObject.SetActive(false);
        yield return 0;
    }
}
