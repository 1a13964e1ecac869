/*
 * Moves a map character or altar through a sequence of states kept in the player's profile, and
 * uses the current state to choose its visual prefab, collider activity, cloud text and click
 * response. CheckState moves the state forward from level progress and queues map events that pan
 * the camera to the object and play its appear animation. Clicks invoke UnityEvents assigned in
 * the inspector, and the public Show*Popup methods move the camera, open a UI page and pass this
 * building to the popup component found on it. Done, ObtainReward and LevelFinished write the
 * finishing state into the profile and run the achievement and game-completion checks.
 * TryOpenLevels updates the real profile at once and queues the animated opening as a later map
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using MEC;

public class AltarBuilding : Building
{
	/// <summary>
	/// Level whose completion (Stage &gt; 0) hides the object from TutorialShow. A Number of 0 or
	/// less turns this rule off, and a positive Number also keeps colliders off during
	/// TutorialDisable.
	/// </summary>
	public LevelNumberInfo LevelToDeactivate;
	/// <summary>
	/// Last level TryOpenLevels opens; nothing happens if last_open_level already reaches it.
	/// </summary>
	public int OpenLevelsTo;

	/// <summary>
	/// Given to ParseRewards in Initialize when the state is past TutorialDisable, and in
	/// CheckState when an activate-to-show altar becomes visible.
	/// </summary>
	public string[] RewardLevels;

	/// <summary>
	/// Path and number ShowPlayLevelPopup uses to find the level profile in the current world.
	/// </summary>
	public LevelNumberInfo PlayLevelNumber;

	/// <summary>
	/// When set, states from CanObtainReward upward use this prefab, LevelFinished goes to
	/// CanObtainReward instead of TutorialComplete, and TryGiveReward returns true without the base
	/// reward.
	/// </summary>
	public GameObject ChestPrefab;
	public GameObject QuestRewardForPopup;

	/// <summary>
	/// Invoked by OnClick in the Show state.
	/// </summary>
	public UnityEvent VisibleModeEvent;
	/// <summary>
	/// Invoked by OnClick in the CanObtainReward state.
	/// </summary>
	public UnityEvent GetAwardEvent;
	/// <summary>
	/// Invoked by OnClick in the WindowUnlock state.
	/// </summary>
	public UnityEvent UnlockModeEvent;

	/// <summary>
	/// When true, TryAutoUnlock, which runs after the appear animation in the Show state, finishes
	/// the altar and opens levels with no user action.
	/// </summary>
	public bool Autounlock;

	/// <summary>
	/// Set after the appear animation in TutorialShow so the next cloud shows the Unlocked text; a
	/// click clears it, so later clouds show level or item text.
	/// </summary>
	bool					mShowFirstCloud = false;
	/// <summary>
	/// Set when InitState promotes the object at startup; CheckState uses it once to queue the
	/// camera visit.
	/// </summary>
	bool					mFirstVisible = false;
	/// <summary>
	/// Makes InvokeEventOnCameraFinish ignore further calls until its coroutine has invoked the
	/// event and cleared the flag.
	/// </summary>
	bool					mBlockInvokeEventClick = false;

	#region Unity methods
		#region Initialize
		public override void Initialize(bool needCreateObject = true)
		{
			base.Initialize(needCreateObject);
			// A HideObject altar is not re-evaluated and gets no rewards parsed, but
			// EnableColliders below still runs and turns its colliders off.
			if (mState != (int)AltarState.HideObject)
			{
				InitState();

				if (State > (int)AltarState.TutorialDisable)
					ParseRewards(RewardLevels);
			}
			EnableColliders(State);
		}
		#endregion

		/// <summary>
		/// In TutorialDisable, colliders are off when a deactivation level is set or the altar
		/// appears only after activation. Example: TutorialDisable with LevelToDeactivate.Number 0
		/// and VisibleAfterActivate false leaves them on, so the Unavailable cloud can be clicked.
		/// </summary>
		protected override void EnableColliders(int state)
		{
			if(state == (int)AltarState.TutorialDisable && LevelToDeactivate.Number > 0)
			{
				EnableColliders(false);
				return;
			}

			if (state == (int)AltarState.TutorialDisable && VisibleAfterActivate)
			{
				EnableColliders(false);
				return;
			}

			EnableColliders(state != (int)AltarState.HideObject && state != (int)AltarState.TutorialComplete); // все кроме отключенного и завершённого
		}
		#region Создание визуального объекта
		protected override void CreateVisualObject(bool needCreate)
		{
			// With needCreate false the existing visual is kept.
			if(!needCreate)
				return;
					
			// The old visual, the first child holding an Animator, is destroyed first so the chest
			// and the character never exist together.
			Animator currentAnimator = GetComponentInChildren<Animator>();
			if(currentAnimator)
				Destroy(currentAnimator.gameObject);
			
			// States at or above CanObtainReward get the chest, or BuildingPrefab when there is
			// none. States from TutorialDisable up to that get BuildingPrefab, and lower states
			// are left with no visual.
			if (State >= (int)AltarState.CanObtainReward)
			{
				if(ChestPrefab)
					InstantiateVisualObject(ChestPrefab);
				else
					InstantiateVisualObject(BuildingPrefab);
			}
			else if (State >= (int)AltarState.TutorialDisable)
			{
				InstantiateVisualObject(BuildingPrefab);
			}
		}
		#endregion
		#endregion

		#region Сообщение для облачка
		/// <summary>
		/// Priority: TutorialDisable gives the Unavailable text, then the first cloud after
		/// appearing gives the Unlocked text, and otherwise the pending Base-path rewards decide
		/// the message.
		/// </summary>
		public override DialogCloudInfo GetMessageForCloud()
		{
			if (State == (int)AltarState.TutorialDisable)
				return new DialogCloudInfo { Message = CloudMessage_Unavailable.GetText() };
			else if (State == (int)AltarState.Show && mShowFirstCloud && CloudMessage_Unlocked.Enabled)
				return new DialogCloudInfo { Message = CloudMessage_Unlocked.GetText() };
			else if (State == (int)AltarState.TutorialShow && mShowFirstCloud && CloudMessage_Unlocked.Enabled)
				return new DialogCloudInfo { Message = CloudMessage_Unlocked.GetText() };

			int min;
			int max;

			// Rewards are matched against the collected ones on both Path and Number.
			List<int> uncollectedLevels = new List<int>();
			foreach (LevelNumberInfo item in levelsRewards)
				if (item.Path == (int)PathMap.Base && !collectedRewardsOnLevels.Exists(x => x.Path == item.Path && x.Number == item.Number))
					uncollectedLevels.Add(item.Number);

			if (uncollectedLevels.Count == 0)
			{
				// With nothing left to collect, the range shows the levels still to play. If
				// LevelToActivate has a path above Default, both ends are that path value;
				// otherwise the range runs from current_level to the activation level. Example:
				// current 12 and activation 15 give "12, 15" with the multi-level format, while 15
				// and 15 use the one-level format.
				min = (LevelToActivate.Path > (int)PathMap.Default) ? LevelToActivate.Path : ProfileAssistant.main.local_profile.current_level;
				max = (LevelToActivate.Path > (int)PathMap.Default) ? LevelToActivate.Path : LevelToActivate.Number;

				string levelsFormat = (max > min) ? CloudMessage_Levels.GetText() : CloudMessage_OneLevel.GetText();

				if (!string.IsNullOrEmpty(levelsFormat))
				{
					string messageValue = string.Format(levelsFormat, min, max);
					return new DialogCloudInfo { Message = messageValue };
				}
			}
			else
			{
				min = uncollectedLevels.Min();
				max = uncollectedLevels.Max();

				// Example: uncollected {4, 9, 7} gives min 4 and max 9 with the plural format; a
				// single {5} gives 5, 5 with the one-item format.
				string itemsFormat = uncollectedLevels.Count > 1 ? CloudMessage_Items.GetText() : CloudMessage_OneItem.GetText();
				if (!string.IsNullOrEmpty(itemsFormat))
				{
					string messageValue = string.Format(itemsFormat, min, max);
					return new DialogCloudInfo { Message = messageValue };
				}
			}
			// Reached when the chosen format text is null or empty.
			return new DialogCloudInfo { Message = string.Empty };
		}
		#endregion

		#region клик по зданию(персонажу)
		public override void OnClick()
		{
			// Clicks are ignored while a UI animation is running.
			if (CPanel.uiAnimation > (int)AnimationState.None)
				return;

		    Debug.Log("AltarBuilding OnClick");

			// Each handled state subscribes CameraArrivedToTarget, so the Click animation plays
			// when the camera move ends. A TutorialDisable click does nothing when the Unavailable
			// cloud is disabled.
			if (State == (int)AltarState.TutorialDisable && CloudMessage_Unavailable.Enabled)
			{
				mShowFirstCloud = false;

				ShowDialogCloud();

				LevelMap.main.OnMoveFinishEvent += CameraArrivedToTarget;
			}

			if (State == (int)AltarState.TutorialShow)
			{
				mShowFirstCloud = false;

				ShowDialogCloud();

				LevelMap.main.OnMoveFinishEvent += CameraArrivedToTarget;
			}

			if (State == (int)AltarState.Show)
			{
				// Any pending character tutorial event is dropped before the visible-mode event
				// runs.
				if (MapEventAssistant.main.EventExists(MapEventNames.CharacterTutorial))
					MapEventAssistant.main.RemoveEvent(MapEventNames.CharacterTutorial);

				VisibleModeEvent.Invoke();

				LevelMap.main.OnMoveFinishEvent += CameraArrivedToTarget;
			}

			if (State == (int)AltarState.WindowUnlock)
			{
				UnlockModeEvent.Invoke();
				LevelMap.main.OnMoveFinishEvent += CameraArrivedToTarget;
			}

			if (State == (int)AltarState.CanObtainReward)
			{
				GetAwardEvent.Invoke();
				LevelMap.main.OnMoveFinishEvent += CameraArrivedToTarget;
			}
		}

		// подходит к персонажу
		void CameraArrivedToTarget(Transform target)
		{
			// The handler unsubscribes first, so later camera moves don't replay the Click
			// trigger.
			LevelMap.main.OnMoveFinishEvent -= CameraArrivedToTarget;

			SetAnimationTrigger(BuildingStateNames.Click);
		}

		/// <summary>
		/// Moves the camera to CameraAnchor, then starts InvokeEventCoroutine under the tag
		/// "CharacterInvokeEvent". Killing that tag first keeps only one such coroutine running,
		/// and CancelWith stops it if this object is destroyed.
		/// </summary>
		void InvokeEventOnCameraFinish(UnityEvent evt)
		{
			AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
			if (mBlockInvokeEventClick)
				return;

			mBlockInvokeEventClick = true;

			LevelMap.main.GoToTarget(CameraAnchor, -1f, tr =>
			{
				Timing.KillCoroutines("CharacterInvokeEvent");
				Timing.RunCoroutine(InvokeEventCoroutine(evt).CancelWith(gameObject), "CharacterInvokeEvent");
			}, false);
		}

		/// <summary>
		/// Plays ToWindow and waits 0.2 s for the animator to enter the tagged state. It then polls
		/// each frame until that state is left, and only then invokes the event and releases the
		/// click lock.
		/// </summary>
		IEnumerator<float> InvokeEventCoroutine(UnityEvent evt)
		{
			SetAnimationTrigger(BuildingStateNames.ToWindow);
				
			yield return Timing.WaitForSeconds(0.2f);
			AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);

			while (stateInfo.IsTag(BuildingStateTags.ToWindow))
			{
				yield return 0f;
				stateInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
			}					
				
			evt.Invoke();
			mBlockInvokeEventClick = false;
		}

		/// <summary>
		/// The FromWindow trigger is set only while a ToWindow-tagged state is active.
		/// </summary>
		public void ShowOnPopupClose()
		{
			if (mAnimator.GetCurrentAnimatorStateInfo(0).IsTag(BuildingStateTags.ToWindow))
				SetAnimationTrigger(BuildingStateNames.FromWindow);
		}
		#endregion

		#region Окно обмена уловья на награду
		public void ShowTradingPopup()
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
			LevelMap.main.GoToTarget(transform, -1, tr =>
			{
				// If a UI animation is running when the camera arrives, the popup is not opened at
				// all.
				if (CPanel.uiAnimation == (int)AnimationState.None)
					StartCoroutine(ShowTradingPopupCoroutine());
			}, false);
		}

		IEnumerator ShowTradingPopupCoroutine()
		{
			SetAnimationTrigger(BuildingStateNames.ToWindow);
			// The one-second wait lets the ToWindow animation play before the page appears.
			yield return new WaitForSeconds(1f);

			UIAssistant.main.ShowPage("AltarTrading");

			// The popup is found by the page object's name after ShowPage; if either lookup fails,
			// the building is not passed on.
			var page = GameObject.Find("CharactersConverted");
			if (page)
			{
				var popup = page.GetComponent<AltarTradingPopup>();
				if (popup)
					popup.SetBuilding(this);
			}
		}
		#endregion

		#region окно с приглашением открыть сундук
		public void ShowChestPopup()
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
			LevelMap.main.GoToTarget(transform, -1, tr =>
			{
				SetAnimationTrigger(BuildingStateNames.Hide);
				UIAssistant.main.ShowPage("AltarChest");

				var page = GameObject.Find("CharactersChest");
				if (page)
				{
					var popup = page.GetComponent<AltarChestPopup>();
					if (popup)
						popup.SetBuilding(this);
				}
			}, false);
		}
		#endregion

		#region Окно подарка  - событие "Показать такое-то кол-во высоких сфер для выбора"
		public void ShowPresentPopup()
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
			LevelMap.main.GoToTarget(transform, -1, tr =>
			{
				UIAssistant.main.ShowPage("AltarPresent");

				var page = GameObject.Find("CharactersPresents");
				if (page)
				{
					var popup = page.GetComponent<AltarPresentPopup>();
					if (popup)
						popup.SetBuilding(this);
				}
			}, false);
		}
		#endregion

		#region Заставка открывающая уровни если в окне ничего не делали
		public void TryAutoUnlock()
		{
			if (Autounlock)
			{
				Debug.Log("TryAutoUnlock >> Done() >> TryOpenLevels()");

				// Done with its default argument hides the object with animation and stores
				// TutorialComplete; levels open afterwards and the inventory is saved.
				Done();

			    TryOpenLevels();
			    ProfileAssistant.main.SaveUserInventory();
			}
		}
		#endregion

		#region окно с квестом
		public void ShowQuestPopup()
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
			LevelMap.main.GoToTarget(transform, -1, tr =>
			{
				UIAssistant.main.ShowPage("AltarQuest");

				var page = GameObject.Find("CharactersQuest");
				if (page)
				{
					var popup = page.GetComponent<AltarQuestPopup>();
					if (popup)
						popup.SetBuilding(this);
				}
			}, false);
		}
		#endregion

		#region окно с уровнями
		public void ShowPlayLevelPopup()
		{
			if (CPanel.uiAnimation > (int)AnimationState.None)
				return;

			// Each failed lookup returns silently: a missing path, a missing level number, or a
			// level absent from Level.all.
			Dictionary<int, List<LevelProfile>> levels = Level.GetCurrentWorldLevels();

			if (levels.ContainsKey(PlayLevelNumber.Path))
			{
				LevelProfile profile = levels[PlayLevelNumber.Path].Find(x => x.levelNumber == PlayLevelNumber.Number);
				if (profile != null)
				{
					if (!Level.all.ContainsKey(profile.level))
						return;

					LevelProfile.main = Level.all[profile.level].FirstStageProfile;

					Level.DefineRealLimitation();

					// With Shift held, the level is won at once through YouWinHack, tagged as an
					// Altar level with this object's name and position, and the camera move and
					// popup are skipped.
					if (ControlAssistant.main.ShiftPressed)
					{
						if (LevelProfile.main != null)
							SessionAssistant.Reset();

						LevelProfile.main.LevelType = LevelMapType.Altar;
						LevelProfile.main.AltarBuildingName = gameObject.name;
						LevelProfile.main.LevelButtonPosition = transform.position;
						
						SessionAssistant.main.YouWinHack();
					}
					else
					{
						LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
						LevelMap.main.GoToTarget(transform, -1, tr =>
						{
							// The play popup needs infinite lives or at least one life; otherwise
							// NotEnoughLifes is shown.
							if (GameVariant.main.InfinityLife || ProfileAssistant.main.local_profile["life"] > 0)
							{
								UIAssistant.main.ShowPage("AltarPlayLevel");

								var page = GameObject.Find("CharactersLevels");
								if (page)
								{
									var popup = page.GetComponent<AltarPlayLevelPopup>();
									if (popup)
										popup.SetBuilding(this);

									// The button position is recorded only when the page object
									// was found.
									LevelProfile.main.LevelButtonPosition = transform.position;
								}
							}
							else
								UIAssistant.main.ShowPage("NotEnoughLifes");
						}, false);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Waits three seconds, then saves the user inventory.
		/// </summary>
		IEnumerator AddResourcesCorrotine()
		{
			yield return new WaitForSeconds(3f);

			ProfileAssistant.main.SaveUserInventory();
		}

		//------------------ mState ---------------------------------
		void InitState()
		{
			// At startup only TutorialDisable is promoted to TutorialShow. When
			// VisibleAfterActivate is set, the activation level must be at or past the visible
			// level and already reached by current_level; otherwise the visible level must be at
			// most last_open_level. Example: not VisibleAfterActivate, visible level 8 and
			// last_open_level 10 promotes.
			if (State == (int)AltarState.TutorialDisable)
			{
				if((VisibleAfterActivate && (LevelToActivate.Number >= LevelToVisible.Number && LevelToActivate.Number <= ProfileAssistant.main.RealLocalProfile.current_level)) ||
					(!VisibleAfterActivate && (LevelToVisible.Number <= ProfileAssistant.main.RealLocalProfile.last_open_level)))
				{
					mFirstVisible = true;
					State = (int)AltarState.TutorialShow;
					EnableColliders(State);

					// The profile entry is keyed by this object's name.
					ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;
				}
			}
		}

		/// <summary>
		/// The blocks run in sequence within one call, so a TutorialDisable promoted to
		/// TutorialShow is checked again below, and a Show reached here can finish in the same
		/// call.
		/// </summary>
		public override void CheckState(int currentLevel, int lastOpenedLevel)
		{
			if (State == (int)AltarState.TutorialDisable)
			{
				// This check is strict, activation level below current_level, while InitState also
				// accepts equality.
				if (VisibleAfterActivate && LevelToActivate.Number < ProfileAssistant.main.RealLocalProfile.current_level)
				{
					State = (int)AltarState.TutorialShow;
					EnableColliders(State);
					ParseRewards(RewardLevels);
					ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;

					if(LevelToActivate.Number >= LevelToVisible.Number)
						MapEventAssistant.main.AddEvent(MapEventNames.GoToCharacter, ComeAndShowAppearing);
				}

				if (!VisibleAfterActivate && LevelToVisible.Number <= ProfileAssistant.main.RealLocalProfile.last_open_level)
				{
					State = (int)AltarState.TutorialShow;
					EnableColliders(State);
					ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;

					if (LevelToDeactivate.Number > 0 && CloudMessage_Unlocked.Enabled)
						MapEventAssistant.main.AddEvent(MapEventNames.GoToCharacter, ComeAndShowAppearing);
				}
			}

			if (State == (int)AltarState.TutorialShow)
			{
				// The deactivation level is checked first, so the object hides even when rewards
				// are still pending.
				if (LevelToDeactivate.Number > 0 && ProfileAssistant.main.RealLocalProfile.levels[LevelToDeactivate.GetLevel()].Stage > 0)
				{					
					State = (int)AltarState.HideObject;
					ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;
					SetAnimationTrigger(BuildingStateNames.Hide);
					EnableColliders(State);
				}
				else if (ProfileAssistant.main.RealLocalProfile.levels[LevelToActivate.GetLevel()].Stage > 0 && levelsRewards.Count == collectedRewardsOnLevels.Count)
				{
					// Show requires the activation level to have a stage above 0 and equal counts
					// of rewards and collected rewards; only the counts are compared.
					State = (int)AltarState.Show;
					ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;
					MapEventAssistant.main.AddEvent(MapEventNames.GoToCharacter, ComeAndShowAppearing);
				}
				else if(mFirstVisible && CloudMessage_Unlocked.Enabled)
				{
					mFirstVisible = false;
					MapEventAssistant.main.AddEvent(MapEventNames.GoToCharacter, ComeAndShowAppearing);
				}
			}

			// A completed Show altar with a chest finishes here, unless the session still lists
			// this object in ObjectsToCheck.
			if (State == (int)AltarState.Show && ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].Completed && ChestPrefab != null)
			{
				if (SessionAssistant.main.ObjectsToCheck.Contains(gameObject.name))
					return;

				LevelFinished();
			}
		}

		/// <summary>
		/// After the camera arrives, the appearance starts and GoToCharacter is removed so it is
		/// not replayed.
		/// </summary>
		void ComeAndShowAppearing()
		{
			LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);			
			LevelMap.main.GoToTarget(transform, -1, tr =>
			{
				ShowAppearing();
				MapEventAssistant.main.RemoveEvent(MapEventNames.GoToCharacter);
			}
			, false);
		}

		// На карту добавлен новый  мир- показать появление главного героя
		void ShowAppearing()
		{
			// The appearance is queued as ShowAltarBuilding in both cases; a matching
			// "Active"/"Before" tutorial is first queued as CharacterTutorial.
			if (TryShowTutorial(new CMTHardParams { State = "Active", When = "Before" }))
			{
				Debug.Log("TryShowTut перед показом персонажа");
				MapEventAssistant.main.AddEvent(MapEventNames.ShowAltarBuilding, RealShowAppearing);

				return;
			}
		    MapEventAssistant.main.AddEvent(MapEventNames.ShowAltarBuilding, RealShowAppearing);
		    
		}

		private void RealShowAppearing()
		{
			StartCoroutine(RealShowAppearingCoroutine());
		}


		IEnumerator RealShowAppearingCoroutine()
		{
			MapCutScene.main.OnFinishScenarioEvent -= RealShowAppearing;
			SetAnimationTrigger(BuildingStateNames.Show);
			MakeFolowingCamera();

			// After 0.2 s the coroutine polls each frame until the animator reaches an
			// Active-tagged state, and only then stops the camera following.
			yield return new WaitForSeconds(0.2f);
			AnimatorStateInfo animState = mAnimator.GetCurrentAnimatorStateInfo(0);

			while(!animState.IsTag(BuildingStateTags.Active))
			{
				yield return 0;
				animState = mAnimator.GetCurrentAnimatorStateInfo(0);
			}

			LevelMap.main.DisableMovingToTarget();

			// Only a TutorialShow appearance queues the Unlocked cloud, while a Show appearance
			// goes on to TryAutoUnlock after saving.
			if (State == (int)AltarState.TutorialShow && CloudMessage_Unlocked.Enabled)
			{
				mShowFirstCloud = true;
				MapEventAssistant.main.AddEvent(MapEventNames.ShowDialogCloud, ShowDialogCloud);
			}

		    ProfileAssistant.main.SaveUserInventory();
		    MapEventAssistant.main.RemoveEvent(MapEventNames.ShowAltarBuilding);
			if (State == (int)AltarState.Show)
			{
				TryAutoUnlock();
			}
		}
		//----------------- end mState -------------------------------

		#region Tutorial
		public override bool TryShowTutorial(CMTHardParams hardParameters = null)
		{
			// The default match keys are the current state's enum name and "After", and non-empty
			// hardParameters replace either one. An entry is selected when its params contain both
			// keys and CanShowTutorial allows its index.
			string currentState = ((AltarState)State).ToString();
			string currentKindOfEvent = StateAnchor.After.ToString();
			CallMapTutorial cmt = GetComponent<CallMapTutorial>();

			List<int> cmtSelected = new List<int>();

			if (cmt)
			{
				// The index is the entry's position in tutorialArray, as CanShowTutorial and
				// OpenMapObjTutorial expect.
				int index = 0;
				if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.State))
					currentState = hardParameters.State;
				if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.When))
					currentKindOfEvent = hardParameters.When;

				foreach (var item in cmt.tutorialArray)
				{
					bool stateMatches = item.tutTypeInfoParams != null && item.tutTypeInfoParams.Contains(currentState);
					bool anchorMatches = item.tutTypeInfoParams != null && item.tutTypeInfoParams.Contains(currentKindOfEvent);
					bool availableObjectInMapCallMapTutorial = cmt.CanShowTutorial(index);

					if (stateMatches && anchorMatches && availableObjectInMapCallMapTutorial)
						cmtSelected.Add(index);

					index++;
				}
			}

			if(cmtSelected.Count > 0)
			{
				// Opening is queued as CharacterTutorial; TutorialFinished unsubscribes itself and
				// removes that event when the cut-scene ends.
				MapEventAssistant.main.AddEvent(MapEventNames.CharacterTutorial, () =>
				{
					MapCutScene.main.OnFinishScenarioEvent += TutorialFinished;
					cmt.OpenMapObjTutorial(cmtSelected);
				}, 0, false, true, false);

				return true;
			}
			return false;
		}

		void TutorialFinished()
		{
			MapCutScene.main.OnFinishScenarioEvent -= TutorialFinished;
			MapEventAssistant.main.RemoveEvent(MapEventNames.CharacterTutorial);
		}
		#endregion

		#region Награда за завершение вторичного сценария
		public override bool TryGiveReward()
		{
			// A character with a chest gives its reward from the chest (AltarChestPopup).
			return ChestPrefab != null || base.TryGiveReward();
		}

		/// <summary>
		/// The live state becomes Normal while local_profile stores TutorialComplete.
		/// </summary>
		public void ObtainReward()
		{
			State = (int)AltarState.Normal;
			ProfileAssistant.main.local_profile.buildings[name].State = (int)AltarState.TutorialComplete;

			SetAchievementPart();
			ActivateCounter();

			Debug.LogFormat("!!!!!!!!!!!!!ObtainReward ; mState = {0}", mState);
			GameFinishChecker.CheckGameCompletion();
		}

		/// <summary>
		/// The live state is HideObject while the profile stores TutorialComplete. The
		/// "-1"/"Before" tutorial lookup runs at once, and with animation DoneCoroutine runs a
		/// default-key lookup after the hide trigger.
		/// </summary>
		public void Done(bool withAnimation = true)
		{			
			mState = (int)AltarState.HideObject;
			ProfileAssistant.main.RealLocalProfile.buildings[name].State = (int)AltarState.TutorialComplete;

			if (withAnimation)
				DoneAnimation();

			SetAchievementPart();
			ActivateCounter();

			TryShowTutorial(new CMTHardParams { State = "-1", When = "Before" });

		    Debug.LogFormat("!!!!!!!!!!!!Done Before animation ; mState = {0}", mState);
			
			EnableColliders(false);
			GameFinishChecker.CheckGameCompletion();
		}
	    
		public void DoneAnimation()
		{
			StartCoroutine(DoneCoroutine());
		}

		IEnumerator DoneCoroutine()
		{
			// Waits for the UI animation to finish before hiding.
			while (CPanel.uiAnimation > (int)AnimationState.None)
				yield return 0;

			SetAnimationTrigger(BuildingStateNames.Hide);
		    
            Debug.LogFormat("!!!****!!!DoneCoroutine After animation ; mState = {0}", mState);

			TryShowTutorial();
		}

		private void SetAchievementPart()
		{
			// Adds 1 to the SecHelpAllCharacters achievement for the current map.
			string map = ProfileAssistant.main.local_profile.CurrentMap.ToString();
			AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, achievTypes.SecHelpAllCharacters, string.Empty, map, 1);
		}

		public void LevelFinished()
		{
			// Example: with a ChestPrefab this becomes CanObtainReward; without one it becomes
			// TutorialComplete.
			mState = (ChestPrefab != null) ? (int)AltarState.CanObtainReward : (int)AltarState.TutorialComplete;
			ProfileAssistant.main.RealLocalProfile.buildings[name].State = State;

			StartCoroutine(LevelFinishedCorrotine());
		}

		IEnumerator LevelFinishedCorrotine()
		{
			AnimatorStateInfo currentBaseState = mAnimator.GetCurrentAnimatorStateInfo(0);

			// Hiding is skipped if the animator is already in a Done-tagged state. Otherwise it
			// triggers Hide, waits 0.5 s, then polls until the Hide state is left.
			if (!currentBaseState.IsTag(BuildingStateTags.Done))
			{
				SetAnimationTrigger(BuildingStateNames.Hide);
				yield return new WaitForSeconds(0.5f);

				currentBaseState = mAnimator.GetCurrentAnimatorStateInfo(0);
				while (currentBaseState.IsTag(BuildingStateTags.Hide))
				{
					yield return 0;
					currentBaseState = mAnimator.GetCurrentAnimatorStateInfo(0);
				}
			}

			if (ChestPrefab != null)
			{
				// The visual is rebuilt so the chest replaces the character, then it plays Show.
				CreateVisualObject(true);
				SetAnimationTrigger(BuildingStateNames.Show);
			}
		}
		#endregion

		public void TryOpenLevels()
		{
			// Example: OpenLevelsTo 20 with last_open_level 20 returns at once.
			if (OpenLevelsTo <= ProfileAssistant.main.RealLocalProfile.last_open_level)
			    return;

			// Global interaction is disabled before the profile changes; the animated opening runs
			// later from the queued OpenLevels event, using this animator.
			ZXInteraction.SetGlobalInteraction(false, false);
			ItemCounter.RefreshAll(); // для отображения кол-ва предметов при окончании (без анимации)
			PrepareOpenLevels();

		    Debug.Log("=======AddEvent (MapEventNames.OpenLevels");
			MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, OpenLevels);
		}

		void PrepareOpenLevels()
		{
			// OpenLevelHelper is added on demand, and OpenLevels reuses the same component.
			OpenLevelHelper levelHelper = GetComponent<OpenLevelHelper>();
			if (!levelHelper)
				levelHelper = gameObject.AddComponent<OpenLevelHelper>();

			levelHelper.OpenLevelsInRealProfile(OpenLevelsTo);
		}

		void OpenLevels()
		{
			OpenLevelHelper levelHelper = GetComponent<OpenLevelHelper>();
			if (!levelHelper)
				levelHelper = gameObject.AddComponent<OpenLevelHelper>();

			levelHelper.OpenLevels(OpenLevelsTo, mAnimator);
			
		}

		#region Вывод сундука
		public void ShowClosedChestAgain()
		{
			StartCoroutine(ShowClosedChestCoroutine());
		}

		IEnumerator ShowClosedChestCoroutine()
		{
			// Waits until no UI animation is running before showing the closed chest again.
			while (CPanel.uiAnimation > (int)AnimationState.None)
				yield return 0;

			SetAnimationTrigger(BuildingStateNames.ShowAgain);
		}

		public void ShowOpenedChest()
		{
			StartCoroutine(ShowOpenedChestCoroutine());
		}

		IEnumerator ShowOpenedChestCoroutine()
		{
			// Waits until no UI animation is running, then shows the opened chest and looks for a
			// tutorial with default keys.
			while (CPanel.uiAnimation > (int)AnimationState.None)
				yield return 0;

			SetAnimationTrigger(BuildingStateNames.ShowOpened);
			TryShowTutorial();
		}

		#endregion

		protected override void DialogCloudWasHidden(DialogCloud dialog)
		{
			base.DialogCloudWasHidden(dialog);

			// Closing the cloud also drops any pending CharacterTutorial event.
			MapEventAssistant.main.RemoveEvent(MapEventNames.CharacterTutorial);
		}

		public override bool IsBuildingScenarioDone()
		{
			// HideObject, TutorialComplete and Normal count as finished; CanObtainReward does not.
			if (State == (int)AltarState.HideObject || State == (int)AltarState.TutorialComplete || State == (int)AltarState.Normal)
				return true;
			return false;
		}
	}
