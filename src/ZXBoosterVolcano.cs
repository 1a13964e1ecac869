/*
 * Runs the volcano booster: after the session allows waiting, it polls for a tap and, once a slot
 * is picked, throws a random fireball prefab at each slot found by the target selector. The tapped
 * slot replaces the selector's last target when the booster may act on its top object. Each throw
 * flies, crushes jelly, then crushes the block or destroys the chip, and reports back through a
 * callback; the coroutine waits for all throws before charging the booster. The busy flag keeps a
 * second Logic call from starting a parallel run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Berry.SimpleRenderer;
using Berry.Utils;

/// <summary>
/// Логика работы бустера вулкан
/// </summary>
public class ZXBoosterVolcano : IBoosterLogic
{
    // Отбрасываемый конфит.
    public List<GameObject> fireballsPrefabs = new List<GameObject>();

	// Занят ли бустер.
    private bool busy;
    private BoosterButton booster;

    #region Boot

    private void Awake()
    {
        // The target selector must exist before Logic runs, since the activation coroutine reads
        // mTargetSelector.
        InitTargetSelector();
    }

    #endregion

    #region UnityMethods

    public override IEnumerator Logic()
    {
        if (busy)
            yield break;

        // The activation runs as a separate coroutine, so Logic itself returns at once.
        StartCoroutine(BoosterActivateCoroutine());
    }

    #endregion

    #region Private Methods

    private IEnumerator BoosterActivateCoroutine()
    {
        yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

        yield return new WaitForEndOfFrame();

        ShowHelpIfCutScenaAllows();

        while (true)
        {
            // !!! Нужно только в этой ситуации, поэтому вынесен сюда. Не вызывать логику бустера на клике по тачскрину. !!!

            // Что бустер можно активировать кликом мыши ИЛИ тачем после нажатия (touch в режиме Ended).
            if (Input.GetMouseButtonUp(0) ||
                Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Работает до первого выполнения.
                Slot someSlot = ControlAssistant.main.GetSlotFromTouch();
                if (someSlot)
                {
                    CutScenaGoOn(true);
                    SessionAssistant.main.CriticalOperation = true;
                    SessionAssistant.main.eventCount++;
                    busy = true;

                    yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

                    int counterDrop = 0;
                    var targets = mTargetSelector.FindSlots();
	                var fieldObject = someSlot != null ? someSlot.GetTopFieldObject() : null;
	                bool boosterCanNOTBeAppliedToSlot = false;
                    // A top object prevents the replacement when the booster cannot select it or
                    // its name is on the selector's ignore list; a slot with no top object always
                    // qualifies.
                    if (fieldObject != null)
                        boosterCanNOTBeAppliedToSlot = 
                        !TargetSelectorBase.CanSelectObject(boosterButton.boosterItemId, fieldObject, true) 
                        || mTargetSelector.SearchSettings.IgnoreList.Contains(fieldObject.ObjectName);
                    if (!boosterCanNOTBeAppliedToSlot && !targets.Contains(someSlot))
                    {
                        // The tapped slot takes the place of the last selected target, which is
                        // unfrozen first, so the number of throws stays the same; with no targets
                        // the tapped slot becomes the only one.
                        if (targets.Count > 0)
                        {
                            targets[targets.Count - 1].Freezed = false;
                            targets.Remove(targets[targets.Count - 1]);
                        }
                        targets.Add(someSlot);
                        someSlot.Freezed = true;
                    }
                    foreach (Slot curSlotTarget in targets)
                    {
                        DebugHelper.LogFormat(DebugName.MUBoosters, "--volcano----Destr Slot {0}", curSlotTarget.name);
                        StartCoroutine(LaunchDrop(curSlotTarget, () =>
                        {
                            counterDrop--;
                            FieldAssistant.main.ShakeField();
                        }));
                    }
                    // Ожидание окончания отрабоки бомб.
                    while (counterDrop + targets.Count != 0)
                    {
                        // counterDrop starts at 0 and each finished throw subtracts one, so with 3
                        // targets the sum reaches 0 after the third callback.
                        yield return 0;
                    }

                    // The stock is charged only when at least one slot was hit; otherwise the
                    // click is reported as useless.
                    if (targets.Count > 0)
                    {
                        bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
                        if (!freeBooster)
                            ProfileAssistant.main.local_profile["volcano"]--;
                    } else 
                        boosterButton.UselessBoosterClick();

                    BoosterSuccess();
                    SessionAssistant.main.CriticalOperation = false;
                    ItemCounter.RefreshAll();

                    busy = false;
                    break;
                }
                // Without a slot under the tap the booster closes, unless a non-free cutscene is
                // currently tutoring this very booster, in which case polling continues.
                if (!CutScene.IsPlaying ||
                    (CutScene.IsPlaying && CutScene.FreeMode || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId))
                    break;
            }
            yield return 0;
        }
        FinishingBoosterLogic();
    }

    public override void FinishingBoosterLogic()
    {
        boosterButton.HandleBackButtLight(string.Empty);
        if (gameObject.activeInHierarchy)
            StartCoroutine(Dissapearing());
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false, false);
    }

    private IEnumerator Dissapearing()
    {
        gameObject.SetActive(false);

        yield return 0;
    }

    private IEnumerator LaunchDrop(Slot targetSlot, System.Action onFinish)
    {
		// Место появления и выбор летящего конфита.
        GameObject dropObject = Instantiate(fireballsPrefabs[Random.Range(0, fireballsPrefabs.Count)]);
        // скриптовое описание полёта.
        ThrowSimulationVolcanoFireballs throwScript = dropObject.GetComponent<ThrowSimulationVolcanoFireballs>();
        // Fireballs aim at the chip when present, otherwise at the slot itself.
        throwScript.Target = targetSlot.chip ? targetSlot.chip.transform : targetSlot.transform;
        yield return throwScript.Launch();

        if (targetSlot.jelly)
        {
            FieldAssistant.main.JellyCrush(targetSlot.coord);
        }

        targetSlot.Freezed = false;

		// A block takes the hit instead of the chip, so a chip sharing the slot with a block is
		// left in place.
		if (targetSlot.block != null)
		{
			FieldAssistant.main.BlockCrush(targetSlot.coord, false, DestroyByWho.BombExplotion);
		}
		else if (targetSlot.chip != null)
		{
			targetSlot.chip.DestroyChip();
		}

        if (onFinish != null)
            onFinish.Invoke();
    }

    #endregion
}
