/*
 * Turns a pressed simple chip into a horizontal or vertical line bomb, chosen by the drag
 * direction. Logic waits until the session allows it, then polls mouse and touch every frame. A
 * press on a simple chip shows the direction prompt. A drag past neccessaryDelta places the bomb
 * and charges the inventory unless the booster is free. A release ends the booster unless a
 * tutorial for this booster is holding the player.
 */
using System.Collections;
using Berry.Utils;
using UnityEngine;

public class ZXBoosterAddLine : IBoosterLogic {
	public Animation directionQuestionAnim;

	/// <summary>
	/// Drag threshold on either axis; with 0.2, a drag of (0.3, 0.1) gives HLineBomb and a drag of
	/// (0.1, 0.25) gives VLineBomb.
	/// </summary>
	float neccessaryDelta = 0.2f;

	public override IEnumerator Logic() {
		ShowHelpIfCutScenaAllows();

		directionQuestionAnim.gameObject.SetActive(false);
		yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.1f));

		Slot target = null;
		Vector2 startPosition = Vector2.zero;

		while (true) {
			if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)) {
				target = ControlAssistant.main.GetSlotFromTouch();
                // A slot the cut scene forbids clears target, so a later drag does nothing.
                if (DoesCutScenaAllowPressThisSlot(target)) {
                    startPosition = ControlAssistant.main.GetVectorFromTouch();

                    if (startPosition != Vector2.zero && target != null && target.chip != null && target.chip.chipType == "SimpleChip") {
                        SessionAssistant.main.CriticalOperation = true;
                        AudioAssistant.Shot("AddLineHit");
                        directionQuestionAnim.gameObject.SetActive(true);
                        directionQuestionAnim.transform.position = target.transform.position;
                        directionQuestionAnim.Play();
                    } else if (startPosition != Vector2.zero && target != null) {
                        // Other chip types or blocks get the can't-apply reply; an empty slot gets
                        // none.
                        if ((target.chip != null && target.chip.chipType != "SimpleChip") || target.block != null) {
                            boosterButton.BoosterCANTBeAppliedToThisSlot();
                        }
                    }
				}
				else {
                    target = null;
                }
            }

			if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
				// A release ends the booster except during a non-free cut scene teaching this very
				// booster, where only a completed drag ends the loop.
				if (!CutScene.IsPlaying || (CutScene.IsPlaying && CutScene.FreeMode) || CutScene.main.CurrTutorBoosterId != boosterButton.boosterItemId) {
                    break;
                }
            }
			if (target && target.chip && target.chip.chipType == "SimpleChip") {
				if (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved)) {
					if (DoesCutScenaAllowPressThisSlot(target)) {
                        CutScenaGoOn(true);
						Vector2 deltaPosition = ControlAssistant.main.GetVectorFromTouch() - startPosition;
						if (Mathf.Abs(deltaPosition.x) > neccessaryDelta || Mathf.Abs(deltaPosition.y) > neccessaryDelta) {
							// The x axis is tested first, so a drag of (0.5, 0.5) gives HLineBomb.
							if (Mathf.Abs(deltaPosition.x) > neccessaryDelta) {
								FieldAssistant.main.AddPowerup(target.coord, "HLineBomb");
							}
							else {
								FieldAssistant.main.AddPowerup(target.coord, "VLineBomb");
							}
							yield return new WaitForSeconds(0.1f);
							bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);

                            if (!freeBooster) {
                                ProfileAssistant.main.local_profile["addLine"]--;
                            }

							ItemCounter.RefreshAll();
                            SessionAssistant.main.EventCounter();
                            BoosterSuccess();
                            break;
						}
					}
				}
			}
			yield return 0;
		}
		boosterButton.HandleBackButtLight(string.Empty);

		// CriticalOperation is cleared only after the prompt animation stops.
		while (directionQuestionAnim.isPlaying) { yield return 0; }
        SessionAssistant.main.CriticalOperation = false;
        FinishingBoosterLogic();
	}

	public override void FinishingBoosterLogic() {
		directionQuestionAnim.gameObject.SetActive(false);
        gameObject.SetActive(false);
		UIAssistant.main.SetPanelVisible("MUBoostersHelp", false);
	}
}
