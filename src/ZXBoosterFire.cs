/*
 * Turns a tap on any board slot into a fire strike on every slot the attached TargetSelectorBase
 * returns. Logic turns the call away while the static busy flag is set; otherwise it starts
 * BoosterActivateCoroutine, which polls input and plays one fireLocator clone per target. After
 * the animation it unfreezes and crushes each target, and it charges the "fire" item unless the
 * booster is free. CriticalOperation and busy stay set from the tap until the strikes are done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;

public class ZXBoosterFire : IBoosterLogic
{
    public string audioClip;
    private BoosterButton booster;
    public static bool busy = false;
    public GameObject fireLocator;
    private GameObject[] animatedObjs;

    List<Slot> mTargets = new List<Slot>();

    void Awake()
    {
        InitTargetSelector();
    }

    public override IEnumerator Logic()
    {

        if (busy)
        {
            yield break;
        }

        StartCoroutine(BoosterActivateCoroutine());
    }

    IEnumerator BoosterActivateCoroutine()
    {
        yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));
        yield return new WaitForEndOfFrame();
        ShowHelpIfCutScenaAllows();

        while (true)
        {
            if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
            {
                var _slot = ControlAssistant.main.GetSlotFromTouch();

				if(!_slot)
				{
					// An off-board tap cancels, except during this booster's tutorial cutscene
					// outside free mode, where polling goes on.
					if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId)
						break;
					
					yield return null;
					continue;
				}

				
                CutScenaGoOn(true);                            //Add for CutScena tutorial

                SessionAssistant.main.CriticalOperation = true;
                busy = true;

                yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));
                // Counted before the targets are known, so it rises even when the strike finds
                // nothing.
                SessionAssistant.main.eventCount++;
                mTargetSelector = GetComponent<TargetSelectorBase>();
                mTargets.Clear();
                // The selector decides the targets; the tapped slot only has to exist.
                mTargets = mTargetSelector.FindSlots();
				
                if (mTargets.Count > 0)
                {
                    int ind = 0;
                    animatedObjs = new GameObject[mTargets.Count];
                    AudioAssistant.Shot(audioClip);
                    foreach (Slot targetSlot in mTargets)
                    {
                        animatedObjs[ind] = Instantiate(fireLocator);
                        animatedObjs[ind].transform.position = targetSlot.transform.position;
                        animatedObjs[ind].gameObject.SetActive(true);
                        animatedObjs[ind].GetComponent<Animation>().Play();
                        ind++;
                    }
                    // Only the clone made for the last target is watched, and all the clones are
                    // destroyed once its animation stops.
                    while (animatedObjs[animatedObjs.Length - 1].GetComponent<Animation>().isPlaying)
                        yield return 0;
                    var animInd = 0;
                    foreach (Slot targetSlot in mTargets)
                    {
                        Destroy(animatedObjs[animInd]);
                        animInd++;
                        DebugHelper.LogFormat(DebugName.MUBoosters, "--fire----Destr Slot {0}", targetSlot.name);
                        // Freezed is cleared before BlockCrush runs on the slot.
                        targetSlot.Freezed = false;
						FieldAssistant.main.BlockCrush(targetSlot.coord, false, DestroyByWho.BombExplotion, true);
                    }
                    // This is always true inside this branch, so the charge depends only on the
                    // free-booster check.
                    if (mTargets.Count > 0)
                    {
                        bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
                        if (!freeBooster)
                            ProfileAssistant.main.local_profile["fire"]--;
                    }
                }
                else
                {
                    boosterButton.UselessBoosterClick();
                }

                // Reported as a success in both branches, including when no target was found.
                BoosterSuccess();
                SessionAssistant.main.CriticalOperation = false;
                ItemCounter.RefreshAll();
                busy = false;
                break;
            }

            yield return null;
        }

        FinishingBoosterLogic();
    }

    #region FinishingBoosterLogic

    public override void FinishingBoosterLogic()
    {
        boosterButton.HandleBackButtLight();
		
        if (gameObject.activeInHierarchy)
            StartCoroutine(Dissapearing());

        UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
    }

    IEnumerator Dissapearing()
    {
        gameObject.SetActive(false);
        yield return 0;
    }

    #endregion
}
