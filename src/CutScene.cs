/*
 * Plays a list of scripted tutorial actions one after another on a single scene-wide instance
 * reached through the static main field. ScenarioRoutine hands each ScenarioAction to Run, which
 * dispatches on its type. Helpers then unlock chosen chips or slots, dim the board or the
 * interface around targets, place pointers, and wait for a move, a slot click or a button press.
 * The static IsPlaying and FreeMode flags, plus the ControlAssistant swap and slotClick delegates,
 * are how other code learns what input is allowed. Skip sets a shared skiped flag that makes the
 * remaining actions return early, then runs the same cleanup as CutSceneEnd.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;

using UnityEngine.UI;
using Debug = UnityEngine.DebugHelper;

public class CutScene : MonoBehaviour {

	public bool TurnOn = true; // include cutscene panel

	public static bool IsPlaying;
	public static bool FreeMode; // cutscene is on but player can move chips.
	/// <summary>
	/// True when no scene is running, or when one is running in free mode, so callers can use it as
	/// a single "player may act" check.
	/// </summary>
	public static bool IsFreePlaying{ get { return !IsPlaying || FreeMode;}}

	public enum ActionType {
		None,
		SwapHand,
		AddPowerup,
		CharactersHide,
		CharactersShow,
		HideBubble,
		LockAllChips,
		UnlockedChipsActivation,
		Say,
		SayLocalized,
		SetFlashing,
		ShowEmotion,
		ShowField,
		ShowUI,
		UnlockedChipsDeactivation,
		UnlockChipsForSwap,
		WaitContinueButtonClick,
		WaitNextMove,
		TurnOnLightSlots,
		TurnOffLight,
		ShowBlackBackFog,
		HideBlackBackFog,
		CutSceneEnd,
		ShowBooster,
		ShowIndicator,
		HidePointersTurnOffLight,
		ShowSlotPointers,
		LockAllSlots,
		UnlockSlotsForClick,
		UnlockedSlotsActivation,
		UnlockedSlotsDeactivation,
		WaitSlotClick,
		WaitUIButtonClick,
		HidePointers,
        WaitMovesInFreeMode
	}

	public enum PointerType
	{
		None,
		Arrow,
		Finger,
		FingerForLine
	}

	/// <summary>
	/// Set in Awake; every scripted step and the skip path go through this single instance.
	/// </summary>
	public static CutScene main = null;
	public Camera fogMaskCamera;
	public Camera fieldCamera;
	public Transform swap;
	public Transform pointerArrow;
	public Transform pointerFinger;
	public Transform pointerFingerForLine;
	public Animation CharactCommonAnim;
	public Button continue_button;

	/// <summary>
	/// Set by Continue, either from the visible button or from the slot click handler, and reset by
	/// each wait action before it starts polling.
	/// </summary>
	private bool clicked;
	/// <summary>
	/// Once set, most actions return at their first line, so the rest of a skipped list drains in a
	/// few frames without showing anything.
	/// </summary>
	private bool skiped;

	private Transform swapObjectA;
	private Transform swapObjectB;

	/// <summary>
	/// Чипы которые разрешаются нажимать для свапа
	/// </summary>
	/// <value>The interactable chips.</value>
	public List <Chip> interactableChips = new List <Chip> ();

	/// <summary>
	/// Слоты которые разрешаются нажимать
	/// </summary>
	/// <value>The interactable slots.</value>
	public List <Slot> interactableSlots = new List <Slot> ();

	public List <Character> characters = new List <Character> ();
	/// <summary>
	/// Gate between hand animations: a new Swap waits until the previous one has shrunk away and
	/// set this back to true.
	/// </summary>
	private bool mAllowNewSwap = true;

	[HideInInspector]
    public List<GameObject> quadItemList = new List<GameObject>();

    public GameObject fogAlphaQuadPrefab;

    // _silhouet object on which the character below must stand, the insole is turned off
    public GameObject fogMask;
    // subject of desktop dimming
    public GameObject mask;
    // big black square which fully shades desktop
    public GameObject black;
    // UI Panel which darkened during cuscena show for specific caracters (feather panel etc.)
    public GameObject UIFog;

    // target under cutscene action
    public FreeBoostersPlan FreeBoostersPlan;
    /// <summary>
    /// Set by ShowIndicator and ShowBooster, and cleared by ClearTargets whenever a wait action
    /// completes.
    /// </summary>
    private string mTargetNameForPointer;
    [HideInInspector]
    public GameObject targetUIButtonObj;
    [HideInInspector]
    public string CurrTutorBoosterId;
    [HideInInspector]
    public GameObject baseUIBack;

    /// <summary>
    /// The four fade flags stop a second fade of the same fog from starting while one is already
    /// running.
    /// </summary>
    private bool isUIFogHiding;
    private bool isFogHiding;
    private bool isUIFogShowing;
    private bool isFogShowing;

    /// <summary>
    /// Records the actions and slot objects that currently have a highlight; ClearTargets empties
    /// both after each wait finishes.
    /// </summary>
    private List<ScenarioAction> mUITargetsActions = new List<ScenarioAction>();
    private List<GameObject> mSlotTargetsActions = new List<GameObject>();

	// Pointers
	private List<Transform> instantiatedPointers = new List<Transform>();

	/// <summary>
	/// Index of the running action in the list; Skip compares it with the position of the
	/// ShowBooster step.
	/// </summary>
	private int currTutorIndex;

	/// <summary>
	/// Registers the singleton and hides the hand, characters, continue button and arrow, then
	/// deactivates the whole object until PlayScenario turns it back on.
	/// </summary>
	void Awake() {
		main = this;
		swap.gameObject.SetActive(false);
		CharactCommonAnim.gameObject.SetActive(false);
		HideCharacters();
		continue_button.gameObject.SetActive(false);
		pointerArrow.gameObject.SetActive(false);

        gameObject.SetActive(false);
	}

	/// <summary>
	/// Points the mask camera at the field camera and makes the mask follow the mask camera, so fog
	/// holes line up with board cells.
	/// </summary>
	public void AttuneCamera() {
		fogMaskCamera.GetComponent<MirrorCamera>().sourceCamera = fieldCamera;
		mask.GetComponent<MirrorTransform>().enabled = true;
		mask.GetComponent<MirrorTransform>().SourceObj = fogMaskCamera.transform;
	}

	/// <summary>
	/// Кнопка видимая игроку, используемая для продолжения для анимации
	/// </summary>
	public void Continue() {
		clicked = true;
	}

	/// <summary>
	/// Membership test against the slots added by UnlockSlotsForClick.
	/// </summary>
	public bool IsSlotUnlocked(Slot s) {
		return interactableSlots.Contains(s);
	}

    //launch FreeBooster instead of Cutscene booster
    public void LaunchBoosterPlanInsteadCutScene()
    {      
        // before CutSceneEnd, as game can be broken depending on speed of clicking
        GameCamera.main.ShowField();
        UIAssistant.main.ShowPage("Field");

        if (FreeBoostersPlan != null)
        {
            // Only the first entry whose levelToFree equals the current level is used; if none
            // matches, or there is no plan, no booster is given.
            FreeBoosterData freeBoosterData = FreeBoostersPlan.FreeBoosterDataArr.FirstOrDefault(x => x.levelToFree == LevelProfile.main.level);
            if (freeBoosterData != null)
            {
                FreeBoostersPlan.ShowFreeBoosterWithoutCutScena(freeBoosterData.boosterID);
            }
        }      
    }   

	/// <summary>
	/// Example: with ShowBooster at index 5, a skip during action 3 still hands out the booster
	/// through the free plan, while a skip at 6 or later does not, because the scene already showed
	/// it.
	/// </summary>
	public void Skip() {
        int idx = LevelProfile.main.scenario.FindIndex(x => x.actionType == CutScene.ActionType.ShowBooster);

        if (idx != -1 && currTutorIndex < idx)
        {
            LaunchBoosterPlanInsteadCutScene();
        }

        // Removes the slot fog quads and fades out the interface fog right away, before the
        // cleanup coroutine starts.
        TurnOffLight();

		// Set before CutSceneEnd runs so that its Run calls hit the skip guards in the actions
		// that have one.
		skiped = true;
		swapObjectA = null;
		swapObjectB = null;
        CurrTutorBoosterId = String.Empty;
        StartCoroutine(CutSceneEnd());
	}
		
	public void PlayScenario (List<ScenarioAction> list) {
		// Does nothing when the panel is disabled, the list is empty, or the local profile has
		// tutorials turned off; AttuneCamera and activation happen only past this check.
		if (!TurnOn || list.Count == 0  ||  !ProfileAssistant.main.local_profile.LevelTutorialShowing) {
			return;
		}
        AttuneCamera();
		gameObject.SetActive(true);
        HideCharacters();
		StartCoroutine(ScenarioRoutine (list));
	}

	IEnumerator ScenarioRoutine (List <ScenarioAction> list) {
        Debug.Log(DebugName.CutScene, "начало работы ScenarioRoutine.");

        // Polls each frame until the session no longer asks for a delay, so the scene never starts
        // on top of that pending work.
        while (SessionAssistant.main.NeedDelayCutScene)
            yield return 0;

        Debug.Log(DebugName.CutScene, "су-бустеры разрешили продолжить CutScena ScenarioRoutine.");
		// With a null target this only turns off raycasts on the BaseUI canvas group, which blocks
		// interface clicks.
		ChangeRayCastMode(null);        
        IsPlaying = true;
		skiped = false;
		// Input is blocked for one second at the start, then enabled again before the first action
		// runs.
		SessionAssistant.main.interaction = false;
		yield return new WaitForSeconds(1);

		SessionAssistant.main.interaction = true;

		currTutorIndex = 0;
		for (int i = 0; i < list.Count; i++) {
			// Each action runs to completion before the next starts; only actions that start their
			// own coroutine without yielding on it, such as SwapHand and UnlockChipsForSwap,
			// return at once.
			yield return StartCoroutine (Run(list[i]));            
			currTutorIndex++;
		}
		
		ClearTargets();
	   	IsPlaying = false;

		swap.gameObject.SetActive(false);
		HideCharacters();
		// Deactivating the object ends its other coroutines and takes away the panel that covers
		// the screen.
		gameObject.SetActive(false); // for block screen
	}
	
	//	для анимации перемещений рук для свапов
	IEnumerator Swap () {
		// Waits for the previous hand animation to finish, then for both slots to hold a chip.
		while (!mAllowNewSwap) {
			yield return 0;
		}
		while (!swapObjectA.GetComponent<Slot>().chip || !swapObjectB.GetComponent<Slot>().chip) {
			yield return 0;
		}
		// The move count at this point is the stop signal: the hand loops until it changes or
		// either slot transform is destroyed.
		int currentMove = SessionAssistant.main.movesCount;
		mAllowNewSwap = false;

		swap.gameObject.SetActive(true);
		swap.position = swapObjectA.position;
		swap.localScale = Vector3.zero;
		// Grows at 3 units per second, so the hand appears in about a third of a second.
		while (swap.localScale.x < 1f) {
			swap.localScale = Vector3.MoveTowards(swap.localScale, Vector3.one, Time.deltaTime * 3);
			yield return 0;
		}
		swap.localScale = Vector3.one;
		float time = 0;
		while (swapObjectA && swapObjectB && (currentMove == SessionAssistant.main.movesCount)) {
			// PingPong(time, 0.5) times 2 runs 0 to 1 and back each second; at time 0.25 or 0.75
			// the factor is 0.5, so the hand sits halfway between the slots, with ease-in-out at
			// each end.
			swap.position = Vector3.Lerp(swapObjectA.position, swapObjectB.position, EasingFunctions.easeInOutQuad(Mathf.PingPong(time, 0.5f) * 2));
			time += Time.deltaTime;
			yield return 0;
		}

		// Shrinks twice as fast as it grew, about a sixth of a second; the scale is then reset to
		// one before the hand is hidden.
		while (swap.localScale.x > 0f) {
			swap.localScale = Vector3.MoveTowards(swap.localScale, Vector3.zero, Time.deltaTime *6);
			yield return 0;
		}
		swap.localScale = Vector3.one;
		swap.gameObject.SetActive(false);
		mAllowNewSwap = true;
	}

	// workflow of one ScenarioAction
	
	public IEnumerator Run (ScenarioAction s) {
        Debug.Log(DebugName.CutScene, $"CutSc Run { s.actionType.ToString() }");
        switch (s.actionType) {
			case ActionType.SwapHand:
				yield return SwapHand (s);
				yield break;
			case ActionType.UnlockChipsForSwap:
				UnlockChipsForSwap (s);
				yield break;
			case ActionType.UnlockedChipsActivation:
				UnlockedChipsActivation ();
				yield break;
			case ActionType.UnlockedChipsDeactivation:
				// Gives swap handling back to Chip.Swap, replacing the filter set by
				// UnlockedChipsActivation.
				ControlAssistant.swap = Chip.Swap;
				yield break;
			case ActionType.LockAllChips:
				LockAllChips ();
				yield break;
			case ActionType.SetFlashing:
				SetFlashing (s);
				yield break;
			case ActionType.WaitNextMove:
				yield return WaitNextMove ();
				yield break;
			case ActionType.CharactersShow:
				yield return CharactersShow ();
				yield break;
			case ActionType.CharactersHide:
				yield return CharactersHide ();
				yield break;
			case ActionType.ShowEmotion:
				ShowEmotion (s);
				yield break;
			case ActionType.WaitContinueButtonClick:
				yield return WaitContinueButtonClick (s);
				yield break;
			case ActionType.Say:
				yield return Say (s);
				yield break;
			case ActionType.SayLocalized:
				yield return SayLocalized (s);
				yield break;
			case ActionType.HideBubble:
				HideBubble ();
				yield break;
			case ActionType.AddPowerup:
				yield return AddPowerup (s);
				yield break;
			case ActionType.ShowField:
				GameCamera.main.ShowField ();
				yield break;
			case ActionType.ShowUI:
                    // Fades the interface fog and clears slot holes before showing the Field page.
                    TurnOffLight();
                    UIAssistant.main.ShowPage ("Field");
				yield break;
			case ActionType.TurnOnLightSlots:
                    TurnOnLightSlots(s);
                    yield break;
			case ActionType.TurnOffLight:
                    TurnOffLight();
                    yield break;
			case ActionType.ShowIndicator:
				yield return ShowIndicator (s);
				yield break;
			case ActionType.ShowBooster:
				yield return ShowBooster(s);
				yield break;
			case ActionType.HidePointers:
				HidePointers ();
				yield break;
			case ActionType.HidePointersTurnOffLight:
				HidePointersTurnOffLight();
				yield break;
			case ActionType.CutSceneEnd:
				yield return CutSceneEnd ();
				yield break;		
			case ActionType.ShowBlackBackFog:
                    yield return ShowBlackBackFogSlowly();
				yield break;
			case ActionType.HideBlackBackFog:
                    yield return HideBlackBackFogSlowly();
                    yield break;
			case ActionType.ShowSlotPointers:
				ShowSlotPointers (s);
				yield break;
			case ActionType.LockAllSlots:
				LockAllSlots ();
				yield break;
			case ActionType.UnlockSlotsForClick:
				UnlockSlotsForClick (s);
				yield break;
			case ActionType.UnlockedSlotsActivation:
				UnlockedSlotsActivation ();
				yield break;
			case ActionType.UnlockedSlotsDeactivation:
				UnlockedSlotsDeactivation ();
				yield break;
			case ActionType.WaitSlotClick:
				yield return WaitSlotClick (s);
				yield break;
			case ActionType.WaitUIButtonClick:
				yield return WaitUIButtonClick (s);
				yield break;
			case ActionType.WaitMovesInFreeMode:
				yield return WaitMovesInFreeMode (s);
				yield break;
		}
	}

	/// <summary>
	/// param[0] and param[1] are "x,y" slot coordinates. The hand animation is started but not
	/// awaited, so the next action runs while the hand keeps looping.
	/// </summary>
	IEnumerator SwapHand (ScenarioAction s) {
		if (skiped) yield break;
		while (!SessionAssistant.main.CanIWait())
			yield return 0;
		List <int2> coords = GetCoords(s.param);
		Chip chipA = Slot.GetSlot(coords[0]).chip;
		Chip chipB = Slot.GetSlot(coords[1]).chip;
		swapObjectA = Slot.GetSlot(coords[0]).transform;
		swapObjectB = Slot.GetSlot(coords[1]).transform;
		StartCoroutine(Swap());    
	}

	void UnlockChipsForSwap (ScenarioAction s) {
		// Started without waiting, so Run moves on at once; the chips are added only after the
		// session allows waiting.
		StartCoroutine(UnlockChipsForSwapRoutine(s));
	}

	/// <summary>
	/// Each coordinate in param adds that slot's current chip; a chip that is later replaced by
	/// another is no longer in the list.
	/// </summary>
	IEnumerator UnlockChipsForSwapRoutine (ScenarioAction s) {
		while (!SessionAssistant.main.CanIWait())
			yield return 0;
		List <int2> coords = GetCoords (s.param);
		foreach (int2 coord in coords) {
			interactableChips.Add(Slot.GetSlot(coord).chip);
			Debug.Log (DebugName.CutScene, " * slot1 " + coord + " " + Slot.GetSlot(coord).chip.gameObject.name);
		}
	}

	void UnlockedChipsActivation () {
		Debug.Log(DebugName.CutScene,"------UnlockedChipsActivation begin");
		if (skiped) return;
		// The replacement swap handler: a player swap goes through only when both the dragged chip
		// and its neighbour on that side are in interactableChips; otherwise the gesture is
		// dropped.
		Action <Chip, Side> action = (chip,side) => {
			if (!chip.slot) return;
			if (!chip.slot[side]) return;
			Debug.Log(DebugName.CutScene,"------interactableChips LIST: ");
			foreach (Chip cchip in interactableChips) {
				if (cchip && cchip.slot)
					Debug.Log(DebugName.CutScene, " * slot1 " + cchip.slot.coord + " " + cchip.gameObject.name);
			}

			if (chip && chip.slot && chip.slot[side] && interactableChips.Contains(chip) && interactableChips.Contains(chip.slot[side].chip)) {
				SessionAssistant.main.SwapByPlayer(chip, chip.slot[side].chip, false);
			}
			return;
		};
		ControlAssistant.swap = action;
		Debug.Log(DebugName.CutScene,"------UnlockedChipsActivation end ");
	}

	void LockAllChips () {
		Debug.Log(DebugName.CutScene,"------!LockAllChips begin");
		if (skiped) return;
		Debug.Log(DebugName.CutScene,"------!LockAllChips done");
		// Clearing the list makes the filtered swap handler reject every swap until chips are
		// unlocked again.
		interactableChips.Clear();
	}

	void LockAllSlots () {
		if (skiped) return;

		interactableSlots.Clear();
	}
	
	/// <summary>
	/// Unlike most actions this has no skip guard; every param is one "x,y" coordinate.
	/// </summary>
	void UnlockSlotsForClick (ScenarioAction s) {
		List <int2> coords = GetCoords (s.param);
		foreach (int2 coord in coords) {
			interactableSlots.Add(Slot.GetSlot(coord));
		}
	}

	void UnlockedSlotsActivation () {
		if (skiped) return;
		// The slot click handler only acts like the continue button for allowed slots, ending a
		// running WaitSlotClick.
		Action <Slot> action = (slot) => {
			if (!slot) return;
			if (interactableSlots.Contains(slot)) {
				Continue();
			}
			return;
		};
		ControlAssistant.slotClick = action;
	}

	void UnlockedSlotsDeactivation () {
		ControlAssistant.slotClick = null;
	}

	void SetFlashing (ScenarioAction s) {
		if (skiped) return;
		
		List <int2> coords = GetCoords(s.param);
		foreach (int2 coord in coords) {
            // Each listed slot must hold a chip; its flashing is tied to the session's current
            // event count.
            Slot.GetSlot (coord).chip.Flashing (SessionAssistant.main.eventCount);
		}
	}
	
	/// <summary>
	/// Waits for the shared hide animation before turning the characters off. It has no skip guard,
	/// so the end of a skipped scene still plays it.
	/// </summary>
	IEnumerator CharactersHide () {
		CharactCommonAnim.Play("CutSceneHide");
		while (CharactCommonAnim.isPlaying)
			yield return 0;

		CharactCommonAnim.gameObject.SetActive(false);
		HideCharacters ();
	}

	void HideCharacters () {
		foreach (Character c in characters) {
			c.Hide();
			c.HideBubble();
		}
	}

	void ShowEmotion (ScenarioAction s) {
		if (skiped) return;

		// param[0] is matched against the character object names; an unknown name is ignored.
		string character_name = s.param[0];
		string emotion_name   = s.param[1];
		Character c = characters.Find(x=>x.name == character_name);
		if (c != null)  c.Show(emotion_name);
	}

	IEnumerator CharactersShow () {
		if (skiped) yield break;

		CharactCommonAnim.gameObject.SetActive(true);	
		CharactCommonAnim.Play("CutSceneShow");
		while (CharactCommonAnim.isPlaying)
			yield return 0;
	}

	/// <summary>
	/// Free mode lets the player move chips. The loop ends once movesCount has dropped by param[0]
	/// from its value at entry, for example from 20 to 17 when param[0] is "3". It also ends on
	/// skip, and ends the scene if the session stops playing.
	/// </summary>
	IEnumerator WaitMovesInFreeMode(ScenarioAction s) {
		if (skiped)
			yield break;

		FreeMode = true;
		UIClickable(true);

		int currentMove = SessionAssistant.main.movesCount;
		while ((currentMove - SessionAssistant.main.movesCount < int.Parse(s.param[0])) && !skiped) {
			if (!SessionAssistant.main.isPlaying) {
				main.Skip();
			}
			yield return 0;
		}

		FreeMode = false;

		Debug.LogFormat(DebugName.CutScene, "---- Wait {0} MovesInFreeMode DONE------", s.param[0]);

		ClearTargets();
    }

	/// <summary>
	/// Interface clicks are blocked while waiting for a move, so only the board can be used, and
	/// are turned back on once the move count changes.
	/// </summary>
	IEnumerator WaitNextMove () {
		if (skiped) yield break;

		int currentMove = SessionAssistant.main.movesCount;
		UIClickable(false);

		while (currentMove == SessionAssistant.main.movesCount && !skiped) {
			// If the session stops playing while a wait is open, the whole scene is skipped rather
			// than waiting forever.
			if (!SessionAssistant.main.isPlaying) {
				main.Skip();
			}
			yield return 0;
		}

		Debug.Log(DebugName.CutScene, "---- !!!!!WaitNextMove DONE-------------------");

		ClearTargets();

		UIClickable(true);
    }

	/// <summary>
	/// Ends when Continue is called, which the slot click handler does for an allowed slot.
	/// </summary>
	IEnumerator WaitSlotClick (ScenarioAction s) {
		if (skiped) yield break;

		clicked = false;
		while (!clicked && !skiped) {
            if (!SessionAssistant.main.isPlaying)
            {
                main.Skip();
            }
			yield return 0;
		}
		ClearTargets();
	}

	/// <summary>
	/// Finishes on the same clicked flag, so it relies on something calling Continue when the
	/// highlighted button is pressed.
	/// </summary>
	IEnumerator WaitUIButtonClick (ScenarioAction s) {
		if (skiped) yield break;

		clicked = false;
		while (!clicked && !skiped)
        {
            if (!SessionAssistant.main.isPlaying)
            {
                main.Skip();
            }
			yield return 0;
		}
		ClearTargets();
	}

	IEnumerator WaitContinueButtonClick (ScenarioAction s) {
		// The interface is made clickable before the skip check, so it is turned back on even
		// while a skipped list drains.
		UIClickable (true);
		if (skiped) yield break;
		clicked = false;
		continue_button.gameObject.SetActive(true);
		while (!clicked && !skiped) {
            if (!SessionAssistant.main.isPlaying)
            {
                main.Skip();
            }
			yield return 0;
		}
		continue_button.gameObject.SetActive(false);
		ClearTargets();
	}

	IEnumerator Say (ScenarioAction s) {
		if (skiped) yield break;

		// param[0] is the speaker and param[1] the text shown as written; every other character's
		// bubble is hidden. The step always waits for the continue button.
		string character_name = s.param[0];
		string text = s.param[1]; // не переведенный
		foreach (Character c in characters) {
			if (c.name == character_name) {
				c.Say(text);
			} else {
				c.HideBubble();
			}
		}
		ScenarioAction action = new ScenarioAction ();
		action.actionType = ActionType.WaitContinueButtonClick;
		yield return StartCoroutine (Run (action));
	}

	IEnumerator SayLocalized (ScenarioAction s) {
		if (skiped) yield break;

		string character_name = s.param[0];
		// param[1] is a localization key and param[2] must parse as a bool; "false" leaves the
		// bubble up and moves on without waiting.
		string text = LocalizationAssistant.main[s.param[1]];
		foreach (Character c in characters) {
			if (c.name == character_name) {
				c.Say(text);
			} else {
				c.HideBubble();
			}
		}
		bool wait = bool.Parse(s.param[2]);
		if (wait) {
			ScenarioAction action = new ScenarioAction ();
			action.actionType = ActionType.WaitContinueButtonClick;
			yield return StartCoroutine (Run (action));
		}
	}

	void HideBubble () {
		foreach (Character c in characters) {
			c.HideBubble();
		}
	}

	IEnumerator AddPowerup (ScenarioAction s) {
		if (skiped) yield break;

		// param[0] is the powerup name and every later entry is a coordinate, added 0.2 s apart;
		// three coordinates take 0.6 s.
		string powerup_name = s.param[0];
		for (int i = 1; i < s.param.Length; i++) {
			yield return new WaitForSeconds(0.2f);
			int2 coord = GetCoord(s.param[i]);
			FieldAssistant.main.AddPowerup(coord, powerup_name);
		}
	}

	private void EnableFieldPanelAndButtons() {
		UIAssistant.main.SetPanelVisible("Field", true, false);
	}

	private void HideFieldPanelAndButtons() {
		UIAssistant.main.SetPanelVisible("Field", false, false);
    }
    
	/// <summary>
	/// Params: [0] names the object to dim around, [1] names the pointer target or is empty to
	/// reuse [0], [2] is the pointer type. Two directions for portrait and landscape are read only
	/// when there are exactly five params.
	/// </summary>
	IEnumerator ShowIndicator (ScenarioAction s) {
		if (skiped) yield break;

		string target = s.param[0];
		GameObject gobj = GameObject.Find(target);

		GameObject rayCastGobj = null;
		// if rayCastTarget target spec we turn it 
		string strTarget = s.param[1];
		if (string.IsNullOrEmpty(strTarget))
			rayCastGobj = gobj;
		else
			rayCastGobj = GameObject.Find(strTarget);

        ShowUIFogAroundTarget(gobj);

        PointerType pointerType = (PointerType) Enum.Parse(typeof(PointerType), s.param[2], true);
        Side pointerDirectionPortrait = Side.Null;
        Side pointerDirectionLandscape = Side.Null;
        if (s.param.Length == 5)
		{
            pointerDirectionPortrait = (Side) Enum.Parse(typeof(Side), s.param[3], true);
            pointerDirectionLandscape = (Side) Enum.Parse(typeof(Side), s.param[4], true);
        }
		StartCoroutine(ShowPointer(rayCastGobj.transform, pointerType, ZXCutScPointer.CutScPointerTargetType.UI, pointerDirectionPortrait, pointerDirectionLandscape));

        mUITargetsActions.Add(s);
        mTargetNameForPointer = strTarget;
    }

    /// <summary>
    /// Params: [0] booster id and [1] pointer type. The plan routine must leave targetUIButtonObj
    /// set, because the button, fog, pointer and raycast isolation all use it.
    /// </summary>
    IEnumerator ShowBooster(ScenarioAction s) {
		if (skiped) yield break;

		string boosterItemID = s.param[0];
        CurrTutorBoosterId = boosterItemID;

        yield return StartCoroutine(FreeBoostersPlan.FindBoosterListAndAddFreeBoosterRoutine(boosterItemID));
        FreeBoostersPlan.PrepareInfinityBoosterAndPresentAfterLevel(boosterItemID);

        var boosterBtt = targetUIButtonObj.GetComponent<BoosterButton>();

        // The long-click listener is removed only during a strict scene; in free mode the button
        // keeps it.
        if (IsPlaying && !FreeMode)
            boosterBtt.RemoveLongClickListener();

        boosterBtt.RefreshFreeBooster();
        boosterBtt.boosterList.SortingLockedBoosterList();

        ShowUIFogAroundTarget(targetUIButtonObj.gameObject);

        PointerType pointerType = (PointerType) Enum.Parse (typeof (PointerType), s.param[1], true);

        StartCoroutine(ShowPointer(targetUIButtonObj.transform, pointerType, ZXCutScPointer.CutScPointerTargetType.UI));

        mUITargetsActions.Add(s);
        mTargetNameForPointer = boosterItemID;

        ChangeRayCastMode(targetUIButtonObj.gameObject);
    }

	/// <summary>
	/// Adds a CanvasGroup to the target if it has none and makes it ignore parent groups, so the
	/// target stays clickable after the BaseUI group stops blocking raycasts.
	/// </summary>
	public void ChangeRayCastMode(GameObject target)
	{
		if (target)
		{
			var canvGr = target.GetComponent<CanvasGroup>();
            if (canvGr == null)
                canvGr = target.AddComponent<CanvasGroup>();

			canvGr = target.GetComponent<CanvasGroup>();
			canvGr.ignoreParentGroups = true;
		}

        UIClickable(false);
	}

    /// <summary>
    /// Undoes ChangeRayCastMode, drops the stored booster button and makes BaseUI clickable again;
    /// a non-null obj must already have a CanvasGroup.
    /// </summary>
    public void ReturnToOriginalRaycastMode(GameObject obj)
    {
        if (obj)
        {
            CanvasGroup canvGr = obj.GetComponent<CanvasGroup>();
            canvGr.ignoreParentGroups = false;
        }

        targetUIButtonObj = null;

        var baseUI = GameObject.FindGameObjectWithTag("BaseUI");
        if (baseUI)
        {
            CanvasGroup canvGr = baseUI.GetComponent<CanvasGroup>();
            canvGr.blocksRaycasts = true;
        }
    }

	/// <summary>
	/// Toggles raycast blocking on the canvas group of the object tagged BaseUI; with no such
	/// object nothing changes.
	/// </summary>
	public void UIClickable(bool clickable)
	{
		GameObject obj = GameObject.FindGameObjectWithTag("BaseUI");
		if (obj)
		{
			CanvasGroup canvGr = obj.GetComponent<CanvasGroup>();
			canvGr.blocksRaycasts = clickable;
		}
	}

    /// <summary>
    /// Reports true when no BaseUI object exists, matching the default of a clickable interface.
    /// </summary>
    public bool GetUIClickable()
    {
        GameObject obj = GameObject.FindGameObjectWithTag("BaseUI");
        if (obj != null)
        {
            CanvasGroup canvGr = obj.GetComponent<CanvasGroup>();
            return canvGr.blocksRaycasts;
        }

        return true;
    }

    /// <summary>
    /// Не забудьте отключить указатели после работы.
    /// </summary>
    void HidePointers () {
		// Hides the template arrow and finger, then destroys every clone so the next ShowPointer
		// starts from the templates again.
		HidePointer();
		foreach (Transform t in instantiatedPointers) {
			Destroy(t.gameObject);
		}
		instantiatedPointers.Clear ();
    }

	void HidePointersTurnOffLight () {
		HidePointer();
		foreach (Transform t in instantiatedPointers) {
			Destroy(t.gameObject);
		}
		instantiatedPointers.Clear ();
		TurnOffLight();
    }

    /// <summary>
    /// Cleanup order: bubbles, characters, pointers and highlights, slot click handler, black fog,
    /// then the swap handler back to Chip.Swap. Each step goes through Run and is awaited.
    /// </summary>
    IEnumerator CutSceneEnd() {
		ScenarioAction action = new ScenarioAction();

		action.actionType = ActionType.HideBubble;
		yield return StartCoroutine (Run (action));

		action = new ScenarioAction();

		action.actionType = ActionType.CharactersHide;
		yield return StartCoroutine (Run (action));

		action = new ScenarioAction();
		action.actionType = ActionType.HidePointersTurnOffLight;
		yield return StartCoroutine (Run (action));

		action = new ScenarioAction();
		action.actionType = ActionType.UnlockedSlotsDeactivation;
		yield return StartCoroutine (Run (action));

		action = new ScenarioAction();
		action.actionType = ActionType.HideBlackBackFog;
		yield return StartCoroutine (Run(action));

		action = new ScenarioAction();
		action.actionType = ActionType.UnlockedChipsDeactivation;
		yield return StartCoroutine (Run (action));
	}
	
	/// <summary>
	/// The scene template of the chosen type is used if it is inactive; if it is already showing, a
	/// clone is made under the same parent and tracked for later destruction. The pointer component
	/// then follows the target.
	/// </summary>
	IEnumerator ShowPointer (Transform target, PointerType pointerType, ZXCutScPointer.CutScPointerTargetType targetType = ZXCutScPointer.CutScPointerTargetType.None, 
		Side pointerDirectionPortrait = Side.Null, Side pointerDirectionLandscape = Side.Null) {
		Vector3 tp = target.position;
		ZXCutScPointer pointScript = null;

		Transform customPointer = null;
		switch (pointerType) {
			case PointerType.Arrow:
				if (!pointerArrow.gameObject.activeInHierarchy) {
					customPointer = pointerArrow;
					customPointer.gameObject.SetActive(true);
				}
				else {
					customPointer = Instantiate(pointerArrow);
                    customPointer.parent = pointerArrow.parent;
                    instantiatedPointers.Add(customPointer);
				}
				break;
			case PointerType.Finger:
				if (!pointerFinger.gameObject.activeInHierarchy) {
                    customPointer = pointerFinger;
					customPointer.gameObject.SetActive(true);
				}
				else {
                    customPointer = Instantiate(pointerFinger, pointerFinger.parent);
					instantiatedPointers.Add(customPointer);
				}
				break;
			case PointerType.FingerForLine:
				if (!pointerFingerForLine.gameObject.activeInHierarchy)
				{
					customPointer = pointerFingerForLine;
					customPointer.gameObject.SetActive(true);
				}
				else
				{
					customPointer = Instantiate(pointerFingerForLine, pointerFingerForLine.parent);
					instantiatedPointers.Add(customPointer);
				}
				break;
		}

		pointScript = customPointer.GetComponent<ZXCutScPointer>();
        pointScript.target = target;
        pointScript.TargetType = targetType;
        pointScript.PointerDirectionPortrait = pointerDirectionPortrait;
        pointScript.PointerDirectionLandscape = pointerDirectionLandscape;

        yield return 0;
	}

	/// <summary>
	/// Configures an already created pointer with a distance offset and one direction used for both
	/// orientations, then shows it.
	/// </summary>
	IEnumerator ShowCustomPointer(Transform target, Transform pointer, float offset, ZXCutScPointer.CutScPointerTargetType targetType = ZXCutScPointer.CutScPointerTargetType.None, Side pointerDirection = Side.Null) {
		Vector3 tp = target.position;
		ZXCutScPointer pointScript = pointer.GetComponent<ZXCutScPointer>();

        pointScript.target = target;
        pointScript.TargetType = targetType;
        pointScript.PosOffset = offset;
        pointScript.PointerDirectionPortrait = pointerDirection;
        pointScript.PointerDirectionLandscape = pointerDirection;

        pointer.gameObject.SetActive(true);

        yield return 0;
	}

	void HidePointer () {
		pointerArrow.gameObject.SetActive(false);
        pointerFinger.gameObject.SetActive(false);
        pointerFingerForLine.gameObject.SetActive(false);
        // The templates are also moved far off screen so they do not flash at the old spot when
        // shown again.
        pointerArrow.transform.position = new Vector3(-10000, -10000, -10000);
        pointerFinger.transform.position = new Vector3(-10000, -10000, -10000);
        pointerFingerForLine.transform.position = new Vector3(-10000, -10000, -10000);
    }

	/// <summary>
	/// Reads the local scale of the BaseUI object, or returns one on each axis when it is missing.
	/// </summary>
	Vector3 GetUIScale () {
		Vector3 scale = new Vector3(1, 1, 1);
		GameObject obj = GameObject.FindGameObjectWithTag("BaseUI");
		if (obj) {
			RectTransform trans = obj.GetComponent<RectTransform>();
			if (trans) {
				scale = trans.localScale;
			}
			else {
				Transform tr = obj.GetComponent<Transform>();
				scale = tr.localScale;
			}
		}
		return scale;
	}

	int2 GetCoord(string value) {
		// Turns "3,4" into int2(3, 4); extra numbers are ignored, and a non-number or a missing
		// comma throws.
		int[] coords = value.Split(',').Select(int.Parse).ToArray();
		return new int2 (coords[0], coords[1]);
	}

	List <int2> GetCoords(string[] value) {
		List <int2> coords = new List<int2>();
		foreach (string s in value) {
			coords.Add(GetCoord(s));
		}
		return coords;
	}

	/// <summary>
	/// Each param is a slot coordinate, and each gets its own fog hole.
	/// </summary>
	public void TurnOnLightSlots (ScenarioAction s)
    {
		if (skiped) return;
        if (main.skiped) return;

		List <int2> coords = GetCoords(s.param);
		foreach (int2 c in coords) {	
			Slot slot = Slot.GetSlot(c);
            ShowFogAroundTarget(slot.gameObject);
            mSlotTargetsActions.Add(slot.gameObject);
        }
    }

	// для указателей на объектах подсвеченных
	public void ShowSlotPointers (ScenarioAction s) 
    {
		if (skiped) return;
        if (main.skiped) return;

        string[] coordStrArr;
        List<int2> coords;

        // Params: [0] pointer type, [1] direction, [2] semicolon-separated coordinates such as
        // "1,2;3,4"; empty entries are dropped.
        coordStrArr = s.param[2].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
		coords = GetCoords(coordStrArr);

		PointerType pointerType = (PointerType)Enum.Parse(typeof(PointerType), s.param[0], true);
		Side pointerDirection = (Side) Enum.Parse(typeof(Side), s.param[1], true);
		foreach (int2 c in coords) {
			Slot slot = Slot.GetSlot(c);

			Transform newPointer = null;
			switch (pointerType) {
				case PointerType.Arrow:
					newPointer = Instantiate(pointerArrow, pointerArrow.parent);
					instantiatedPointers.Add(newPointer);
					break;
				case PointerType.Finger:
					newPointer = Instantiate(pointerFinger);
					instantiatedPointers.Add(newPointer);
					break;
				case PointerType.FingerForLine:
					newPointer = Instantiate(pointerFingerForLine);
					instantiatedPointers.Add(newPointer);
					break;
			}

			// New pointers start far off screen until ShowCustomPointer hands them a target.
			newPointer.localScale = new Vector3(1, 1, 1);
			newPointer.position = new Vector3(-2000, -2000, 0);
			
			newPointer.parent = pointerArrow.parent;

			Sprite sp = slot.gameObject.GetComponentInChildren<SpriteRenderer>().sprite;
			float quadX = sp.bounds.size.x;

			// The offset is half the slot sprite's width, so a 0.8-unit sprite puts the pointer
			// 0.4 units from the slot's centre.
			float offset = quadX * 0.5f;

			StartCoroutine(ShowCustomPointer(slot.transform, newPointer, offset, ZXCutScPointer.CutScPointerTargetType.Field, pointerDirection));
		}
	}

    /// <summary>
    /// The board fog and the interface fog are not kept up together: any interface fog is faded out
    /// first.
    /// </summary>
    IEnumerator ShowBlackBackFogSlowly() {
		if (UIFog.activeInHierarchy) {
			StartCoroutine(HideUIFogSlowly(0.1f));
		}
		// Returns when the fog is already up and not still fading in.
		if (fogMask.activeInHierarchy && !isFogShowing)
            yield break;

        isFogShowing = true;

        UIAssistant.main.SetPanelVisible("Field", false, false);

        fogMask.SetActive(true);

        float alpha = 0f;
        float destAlpha = 0.6039216f;

        SpriteRenderer sr = black.GetComponent<SpriteRenderer>();
        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);

        float time = 0.15f;
        float timer = 0.0f;
        // Each frame adds deltaTime / 0.15 to the timer, so at 60 fps the fade takes about nine
        // frames and alpha rises to the shared fog level.
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime / time;

            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, destAlpha * timer);

            yield return null;
        }

        isFogShowing = false;
    }

    private void ShowFogAroundTarget(GameObject target) {
        // Each highlight is its own quad under the FogAlphaSetup child of the fog mask; the
        // positioner keeps it on the target.
        GameObject alphaQuad = Instantiate(fogAlphaQuadPrefab, Vector3.zero, Quaternion.identity, fogMask.transform.Find("FogAlphaSetup"));

        // The mask camera's zoom is copied from the field camera, so the hole matches the cell
        // size on screen.
        fogMaskCamera.GetComponent<Camera>().orthographicSize = fieldCamera.GetComponent<Camera>().orthographicSize;

        FogOfWarAlphaPositioner FogCloudPosition = alphaQuad.GetComponent<FogOfWarAlphaPositioner>();
        if (FogCloudPosition)
        {
            FogCloudPosition.dungeonCharacter = target.transform;
        }

        quadItemList.Add(alphaQuad);
    }

    IEnumerator HideBlackBackFogSlowly() {
        // Returns if a hide is already running or the fog is not shown.
        if (isFogHiding || !fogMask.activeInHierarchy)
            yield break;

        isFogHiding = true;

        DestroyActiveQuads();

        UIAssistant.main.SetPanelVisible("Field", true, false);

        float alpha = 0.6039216f;

        SpriteRenderer sr = black.GetComponent<SpriteRenderer>();
        sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);

        float time = 0.15f;
        float timer = 0.0f;
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime / time;

            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha * (1f - timer));

            yield return null;
        }

        // The fog mask stays on until every quad has finished its shrink and destroyed itself, so
        // no hole is cut off mid-animation.
        while (FogOfWarAlphaPositioner.QuadObjectsCount != 0)
        {
            yield return 0;
        }

        fogMask.SetActive(false);

        isFogHiding = false;
    }

    IEnumerator ShowUIFogSlowly(float time = 0.3f) {
		// Showing the interface fog fades the board fog first.
		if (fogMask.activeInHierarchy) {
			StartCoroutine(HideBlackBackFogSlowly());
		}
		if (UIFog.activeInHierarchy && !isUIFogShowing)
        {
            yield break;
        }

        isUIFogShowing = true;

        UIFog.SetActive(true);

        float alpha = 0f;
        float destAlpha = 0.6039216f;

        List<Image> imagesToCh = new List<Image>();

        foreach (Image image in UIFog.GetComponentsInChildren<Image>())
        {          
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            imagesToCh.Add(image);
        }    

        float timer = 0.0f;
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime / time;

            foreach (Image img in imagesToCh)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, destAlpha * timer);
            }

            yield return null;
        }

        // Child scales are reset to one once the fade-in ends.
        foreach (Transform child in UIFog.transform)
        {
            child.localScale = new Vector3(1, 1, 1);
        }

        isUIFogShowing = false;
    }

    /// <summary>
    /// Starts the fade-in only if the interface fog is neither visible nor already fading in, then
    /// places and sizes it on the target. MirrorTransform keeps it on the target afterwards.
    /// </summary>
    private void ShowUIFogAroundTarget(GameObject target) {
        if (!UIFog.activeInHierarchy && !isUIFogShowing)
        {          
            StartCoroutine(ShowUIFogSlowly());         
        }

		if (target == null) {
			Debug.Log(DebugName.CutScene, "ShowUIFogAroundTarget !!myError -target == null ");
		}

		ZXCutScMirrorScaleUI mirrScale = UIFog.GetComponent<ZXCutScMirrorScaleUI>();
		if (mirrScale == null) {
			Debug.Log(DebugName.CutScene, "ShowUIFogAroundTarget !!myError -mirrScale == null ");
		}

        mirrScale.SourceObj = target.transform;

        mirrScale.UpdateScale();

        UIFog.transform.position = target.transform.position;

        
        UIFog.GetComponent<MirrorTransform>().SourceObj = target.transform;      
    }

    IEnumerator HideUIFogSlowly(float time = 0.15f) {
        if (isUIFogHiding || !UIFog.activeInHierarchy)
            yield break;

        isUIFogHiding = true;

        float alpha = 0.6039216f;

        List<Image> imagesToCh = new List<Image>();

        foreach (Image image in UIFog.GetComponentsInChildren<Image>())
        {         
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
            imagesToCh.Add(image);
        }

        float timer = 0.0f;
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime / time;

            foreach (Image img in imagesToCh)
            {
                // The alpha is clamped at zero because the last frame can push the timer past one.
                img.color = new Color(img.color.r, img.color.g, img.color.b, Mathf.Max(0.0f, alpha * (1f - timer)));
            }

            yield return null;
        }

        UIFog.SetActive(false);

        isUIFogHiding = false;
    }

    /// <summary>
    /// Only slot holes and the interface fog are removed; the black board fog stays until
    /// HideBlackBackFog runs.
    /// </summary>
    void TurnOffLight()
    {
        DestroyActiveQuads();
        StartCoroutine(HideUIFogSlowly(0.15f));
    }

    public void Update() {
		AttuneMaskToUIBack();
	}

	/// <summary>
	/// Sizes the mask to the mask camera's view each frame: orthographic size 5 and aspect 1.6 give
	/// a 16 by 10 scale.
	/// </summary>
	public void AttuneMaskToUIBack() {
		if (mask != null) {
			if (mask.activeInHierarchy) {
				float height = 2f * fogMaskCamera.orthographicSize;                
				float width = height * fogMaskCamera.aspect;
                                
                mask.transform.localScale = new Vector3(width, height, 1f);
			}
		}
	}

    protected Vector3 SetTargetPosition(Transform target)
    {
        // Converts a world position seen by the field camera into the mask camera's world space
        // through screen space.
        Vector3 targetPosInScreenSpace = fieldCamera.WorldToScreenPoint(target.TransformPoint(Vector3.zero));

        return fogMaskCamera.ScreenToWorldPoint(targetPosInScreenSpace);
    }

	private delegate void OrientationChangedListener();
	private event OrientationChangedListener OnOrientationChange;

	private void OrientationChanged() {
	}

	/// <summary>
	/// Called after every wait completes, so stored targets never outlive the step they were shown
	/// for.
	/// </summary>
	private void ClearTargets() {
		mUITargetsActions.Clear();
		mSlotTargetsActions.Clear ();
		mTargetNameForPointer = null;
	}

	private void DestroyActiveQuads() {
		for (int i = 0; i < quadItemList.Count; i++) {
			GameObject quadObj = quadItemList[i];

			// Active quads shrink and destroy themselves; inactive ones are destroyed at once.
			if (quadObj.activeInHierarchy) {
                quadObj.GetComponent<FogOfWarAlphaPositioner>().ScaleToZeroAndDestroy();
			}
			else {
				Destroy(quadObj);
			}
		}
		quadItemList.Clear();
	}
}
