/*
 * Lets the player pick two chips on the board and swap them with an animated arc. Logic runs a
 * two-stage input loop. The first valid tap highlights its slot with the Shining child and sets
 * SessionAssistant.main.CriticalOperation. The second valid tap, on another slot, runs the swap,
 * charges the "exchange" item unless it is free, and ends the loop. Update keeps the highlight on
 * the first slot while it is shown. However the loop ends, CriticalOperation is cleared, and
 * FinishingBoosterLogic hides the highlight, resets ControlAssistant.swap and deactivates the
 * booster object.
 */
using Berry.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZXBoosterExchange : IBoosterLogic
{
    public GameObject TailParticlePrefab;
    public Animation targetAnim;
    Transform shining;
    Slot targetFirst;
    Slot targetSecond;

    List<Slot> mTargets = new List<Slot>();

    void Update()
    {
        // While the highlight is visible, each frame resets this object's local scale to 1 and
        // moves the highlight onto the first picked slot.
        if (shining && shining.gameObject.activeInHierarchy)
        {
            transform.localScale = new Vector3(1, 1, 1);
            shining.position = targetFirst.transform.position;
        }
    }

    private enum Stage
    {
        none,
        firstStage,
        secondStage,
        thirdStage
    }

    static Action<Chip, Side> aub;

    //Boosterstart
    public override IEnumerator Logic()
    {
        yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));
        // Fetched on each run; both validity checks below go through it.
        mTargetSelector = GetComponent<TargetSelectorBase>();
        ShowHelpIfCutScenaAllows();
        targetFirst = targetSecond = null;
        Vector2 posFirst = Vector2.zero;
        Vector2 posSecond = Vector2.zero;
        Stage currStage = Stage.firstStage;
        while (true)
        {
            if (currStage == Stage.firstStage)
            {
                if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
                {
                    targetFirst = ControlAssistant.main.GetSlotFromTouch();
                    posFirst = ControlAssistant.main.GetVectorFromTouch();
                    FieldObject firstFO = targetFirst != null ? targetFirst.GetTopFieldObject() : null;
                    // A first pick needs a nonzero touch vector, a slot with a chip and no block,
                    // and a top field object that the selector accepts.
                    bool firstValid = posFirst != Vector2.zero && targetFirst && targetFirst.chip && !targetFirst.block && firstFO != null && mTargetSelector.CanSelectObject(firstFO, true);
					
					if (firstValid)
                    {
                        // Do CutScena check and exit if current slot is not the one we are waitiong for...
                        if (DoesCutScenaAllowPressThisSlot(targetFirst))
                        {
                            CutScenaGoOn(false); //Add for CutScena tutorial

                            // Set as soon as a first pick is held and cleared only after the loop
                            // ends.
                            SessionAssistant.main.CriticalOperation = true;
                            currStage = Stage.secondStage;
                            AudioAssistant.Shot("ExchangeHit");
                            shining = ZXExtensions.FindDeepChild(transform, "Shining", true);
                            shining.gameObject.SetActive(true);
                            shining.position = targetFirst.transform.position;
                            shining.localScale = targetFirst.transform.localScale;
                        }
                    }
                    else
                    {
                        // Feedback is given only when the tapped slot exists and is blocked or not
                        // selectable; a zero touch vector or a slot with no chip gets none.
                        if (targetFirst != null)
                         if( targetFirst.block != null || firstFO == null || !mTargetSelector.CanSelectObject(firstFO, true))
                                boosterButton.BoosterCANTBeAppliedToThisSlot();

                        // An invalid first tap cancels the booster unless a tutorial cutscene is
                        // playing outside free mode.
                        if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode))
                            break;
                    }

                    // Yielding before continue ends this frame. Otherwise the same release would
                    // be read by the second stage, where it would match targetFirst and cancel the
                    // booster.
                    yield return 0;
                    continue;
                }
            }
            if (currStage == Stage.secondStage)
            {
                if (Input.GetMouseButtonUp(0) ||
                    (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
                {
                    targetSecond = ControlAssistant.main.GetSlotFromTouch();

                    // Tapping off the board in the second stage cancels, again unless a non-free
                    // tutorial cutscene is playing.
                    if (targetSecond == null && (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode)))
                        break;

                    if (targetSecond != targetFirst)
                    {
                        // Do CutScena check and exit if current slot is not the one we are waitiong for...
                        if (DoesCutScenaAllowPressThisSlot(targetSecond))
                        {
                            CutScenaGoOn(true); //Add for CutScena tutorial

                            posSecond = ControlAssistant.main.GetVectorFromTouch();
                            FieldObject secondFO = targetSecond != null ? targetSecond.GetTopFieldObject() : null;
                            // Same rules as the first pick. A failing second tap keeps the first
                            // pick and waits for another tap.
                            bool secondValid = posSecond != Vector2.zero && targetSecond && targetSecond.chip && !targetSecond.block && secondFO != null && mTargetSelector.CanSelectObject(secondFO, true);

                            if (secondValid)
                            {
                                AudioAssistant.Shot("ExchangeHit");
                                shining.gameObject.SetActive(false);
                                // For the 1.1 s the animation runs, the session is flagged as
                                // swaping and both chips are busy, with physics and explosion
                                // physics off and destroying set. All of these are restored after
                                // the wait.
                                SessionAssistant.main.swaping = true;
                                targetFirst.chip.busy = true;
                                targetSecond.chip.busy = true;

                                Chip tempF = targetFirst.chip;
                                Vector3 tempPosF = targetFirst.chip.transform.position;
                                Vector3 tempPosS = targetSecond.chip.transform.position;

                                // Each chip tweens to this midpoint in 0.5 s, then on to the other
                                // chip's start in the next 0.5 s, scaling up to 1.5 and back to 1
                                // over the same two halves.
                                Vector3 middle = Vector3.Lerp(tempPosF, tempPosS, 0.5f);

                                targetFirst.chip.activePhysics = false;
                                targetSecond.chip.activePhysics = false;
                                targetFirst.chip.destroying = true;
                                targetSecond.chip.destroying = true;
                                ExplosionPhysics physF = targetFirst.chip.GetComponentInChildren<ExplosionPhysics>();
                                if (physF)
                                    physF.ActivePhisics = false;
                                ExplosionPhysics physS = targetSecond.chip.GetComponentInChildren<ExplosionPhysics>();
                                if (physS)
                                    physS.ActivePhisics = false;
                                
                                targetFirst.chip.ChipUp();
                                targetSecond.chip.ChipUp();

                                var tail1 = InstantiateChipTailPaticles(targetFirst.chip.transform.GetChild(0));
                                var tail2 = InstantiateChipTailPaticles(targetSecond.chip.transform.GetChild(0));

                                // Origin Effect
                                iTween.MoveTo(targetFirst.chip.gameObject, iTween.Hash("position", middle, "time", 0.5f, "easeType", iTween.EaseType.linear));
                                iTween.MoveTo(targetFirst.chip.gameObject, iTween.Hash("delay", 0.5f, "position",
                                    tempPosS, "time", 0.5f, "easeType", iTween.EaseType.linear));
                                iTween.MoveTo(targetSecond.chip.gameObject, iTween.Hash("position", middle, "time", 0.5f, "easeType", iTween.EaseType.linear));
                                iTween.MoveTo(targetSecond.chip.gameObject, iTween.Hash("delay", 0.5f, "position",
                                    tempPosF, "time", 0.5f, "easeType", iTween.EaseType.linear));

                                //Change size 
                                iTween.ScaleTo(targetFirst.chip.gameObject, iTween.Hash("time", 0.5f, "scale", new Vector3(1.5f, 1.5f, 1), "easeType", iTween.EaseType.linear));
                                iTween.ScaleTo(targetFirst.chip.gameObject, iTween.Hash("delay", 0.5f, "time", 0.5f, "scale", new Vector3(1, 1, 1), "easeType", iTween.EaseType.linear));

                                iTween.ScaleTo(targetSecond.chip.gameObject, iTween.Hash("time", 0.5f, "scale", new Vector3(1.5f, 1.5f, 1), "easeType", iTween.EaseType.linear));
                                iTween.ScaleTo(targetSecond.chip.gameObject, iTween.Hash("delay", 0.5f, "time", 0.5f, "scale", new Vector3(1, 1, 1), "easeType", iTween.EaseType.linear));

                                //Rotation
                                Vector3 v = new Vector3((tempPosS - tempPosF).y, (tempPosS - tempPosF).x, 0);
                                Vector3 PlusVert = new Vector3(-v.x, v.y, v.z).normalized;
                                Vector3 newV = PlusVert * Mathf.Clamp(Vector3.Distance(tempPosF, tempPosS) * 0.3f,
                                    0.4f, 1f);

                                // The visible children of the first chip bow out by newV and those
                                // of the second by -newV over the first 0.5 s, then return to
                                // local zero. The two chips therefore pass on opposite sides of
                                // the midpoint.
                                foreach (Transform child in targetFirst.chip.transform)
                                {

                                    if (child.gameObject.activeInHierarchy)
                                    {
                                        iTween.MoveBy(child.gameObject,
                                            iTween.Hash("x", newV.x, "y", newV.y, "time", 0.5,
                                                "easeType", iTween.EaseType.easeOutCubic));
                                        iTween.MoveTo(child.gameObject,
                                            iTween.Hash("delay", .5f, "islocal", true, "position", Vector3.zero, "time", 0.5, "easeType", iTween.EaseType.easeInCubic));
                                    }
                                }

                                foreach (Transform child in targetSecond.chip.transform)
                                {
                                    if (child.gameObject.activeInHierarchy)
                                    {
                                        iTween.MoveBy(child.gameObject,
                                            iTween.Hash("x", -newV.x, "y", -newV.y, "time", 0.5,
                                                "easeType", iTween.EaseType.easeOutCubic));
                                        iTween.MoveTo(child.gameObject,
                                            iTween.Hash("delay", .5f, "islocal", true, "position", Vector3.zero, "time", 0.5, "easeType", iTween.EaseType.easeInCubic));
                                    }
                                }

                                // The slots trade chips at once, while the tweens are still
                                // running. From here on, targetFirst.chip is the chip that came
                                // from the second slot.
                                targetFirst.chip = targetSecond.chip;
                                targetSecond.chip = tempF;

                                // 1.1 s covers the two 0.5 s tween halves, with a small margin,
                                // before the chips are set down.
                                yield return new WaitForSeconds(1.1f);

                                targetFirst.chip.ChipDown();
                                targetSecond.chip.ChipDown();

                                // ParticleDestroyer is added only now, after the trails have
                                // followed the chips through the swap.
                                tail1.AddComponent<ParticleDestroyer>();
                                tail2.AddComponent<ParticleDestroyer>();

                                targetFirst.chip.destroying = false;
                                targetSecond.chip.destroying = false;
                                targetFirst.chip.activePhysics = true;
                                targetSecond.chip.activePhysics = true;
                                if (physF)
                                    physF.ActivePhisics = true;
                                if (physS)
                                    physS.ActivePhisics = true;
                                AudioAssistant.Shot("ExchangeAction");
                                bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
                                if (!freeBooster)
                                    ProfileAssistant.main.local_profile["exchange"]--;
                                BoosterSuccess();
                                SessionAssistant.main.EventCounter();
                                ItemCounter.RefreshAll();
                                // Each moved chip gets a fresh movement id from the session.
                                targetFirst.chip.movementID = SessionAssistant.main.GetMovementID();
                                targetSecond.chip.movementID = SessionAssistant.main.GetMovementID();
                                SessionAssistant.main.swaping = false;
                                targetFirst.chip.busy = false;
                                targetSecond.chip.busy = false;

                                // Set last, after swaping and the busy flags have been cleared.
                                SessionAssistant.main.IsSwapByPlayer = true;

                                break;
                            }
                            else
                            {
                                if (targetSecond.block != null || secondFO == null || !mTargetSelector.CanSelectObject(secondFO, true))
                                    boosterButton.BoosterCANTBeAppliedToThisSlot();
                            }
                        }
                    }
                    else
                    {
                        // Once a highlight exists, tapping the first slot again cancels, unless
                        // this booster's own tutorial cutscene is playing outside free mode.
                        if (shining && (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId))
                            break;
                    }
                }
            }

            yield return 0;
        }

        SessionAssistant.main.CriticalOperation = false;
        FinishingBoosterLogic();        
        yield break;
    }

    /// <summary>
    /// Attaches a trail to a chip's image child at its local origin with no local rotation, and
    /// puts every object of the trail on this booster's layer.
    /// </summary>
    private GameObject InstantiateChipTailPaticles(Transform chipChildImage)
    {
        GameObject o = Instantiate(TailParticlePrefab, Vector3.zero, Quaternion.identity, chipChildImage);
        Vector3 objScale = o.transform.localScale;
        o.transform.localRotation = Quaternion.identity;
        o.transform.localPosition = new Vector3(0, 0, 0);
        o.transform.localScale = objScale;
        ZXExtensions.SetLayerRecursively(o, gameObject.layer);
        o.SetActive(true);

        return o;
    }

    #region FinishingBoosterLogic
    public override void FinishingBoosterLogic()
    {
        boosterButton.HandleBackButtLight();

        if (shining && shining.gameObject.activeInHierarchy)
        {
            shining.gameObject.SetActive(false);
        }
        // Resets the swap handler to Chip.Swap on every exit, whether or not a swap happened.
        ControlAssistant.swap = Chip.Swap;
		
        gameObject.SetActive(false);
		
        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
    }
    #endregion
}
