/*
 * Drives a quest building on the world map through its states. CheckState makes it Available once
 * the player reaches its level, attaches a reward marker to the quest character's level and queues
 * a camera show animation. Once the profile marks it completed, CheckState queues Purchase
 * instead. Purchase sets it InProgress, finishes the quest character, records the opened levels in
 * the profile and queues an event; that event's coroutine waits for the Hide animation, then plays
 * the character's done animation and opens the levels on the map. Tutorials are taken from a
 * CallMapTutorial component by matching state and timing tags, and run as queued map events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class QuestBuilding : Building {
    //*** Field ***////
	public string[] RewardLevels;
	/// <summary>
	/// Used twice, once in Purchase to update the profile and once after the Hide animation to open
	/// the levels on the map.
	/// </summary>
	public int OpenLevelsTo; //The last level visible for player after building will be purchased
    /// <summary>
    /// Its PlayLevelNumber picks the level that gets this building's reward prefab, and Done and
    /// DoneAnimation are called on it during purchase.
    /// </summary>
    public AltarBuilding QuestCharacter;
	
	//*** Properties ***//
	//*** Methods ***//
    public override void Initialize (bool needCreateObject = true)
    {
        base.Initialize(needCreateObject);
        // Rewards are attached on load only for a positive state other than InProgress, and
        // ParseRewards further requires Available.
        if (mState != (int)BuildingState.InProgress)
        {
            //Add reward to level
            if(State > 0 )
                ParseRewards(RewardLevels);
        }
        // Goes through the int override below, so colliders follow the loaded state.
        EnableColliders(State);
    }

    protected override void EnableColliders(int state)
    {
        // Colliders stay on in every state except InProgress, so a purchased quest building no
        // longer takes clicks.
        EnableColliders(state != (int)BuildingState.InProgress);
    }

    public override void CheckState(int currentLevel, int lastOpenedLevel)
    {
        // Unlock rule: a VisibleAfterActivate building appears once the current level reaches
        // LevelToVisible, and any other building once the last opened level reaches
        // LevelToActivate. For example, with LevelToActivate 12 and lastOpenedLevel 12 it becomes
        // Available.
        if (State == (int)BuildingState.Nothing &&
            ((VisibleAfterActivate && LevelToVisible.Number <= currentLevel) ||
            (!VisibleAfterActivate && LevelToActivate.Number <= lastOpenedLevel)))
        {
            State = (int)BuildingState.Available;
            // Mirrors the new state into the real profile entry keyed by this GameObject's name.
            ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = State;
            ParseRewards(RewardLevels);
            
            // Unlock-time tutorials are matched with the fixed tags Unlock and Before instead of
            // the state name and the default After.
            var cmtHardParams = new CMTHardParams(){State = "Unlock", When = "Before" };
            TryShowTutorial(cmtHardParams);
            
            // Runs as a queued map event that locks the GUI and control;
            // StartShowAnimationCoroutine removes the event when the animation ends.
            MapEventAssistant.main.AddEvent(MapEventNames.ShowQuestBuilding, () =>
            {
                StartShowAnimation();
            }, blockInteraction: false);
        }
        
        // This can run in the same pass as the unlock block above, so a building that is already
        // completed goes straight on to queueing its purchase.
        if (State == (int)BuildingState.Available &&  ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].Completed)
        {
            // While the session lists this object in ObjectsToCheck, the purchase is held back.
            if (SessionAssistant.main.ObjectsToCheck.Contains(gameObject.name))
                return;
            
            // Purchase removes this event itself once it has queued the level opening.
            MapEventAssistant.main.AddEvent(MapEventNames.PurchaseQuestBuilding, () =>
            {
                Purchase();
            }, blockInteraction: false);
        }
    }

    private void StartShowAnimation()
    {
        // The camera goes to an AnchorCamera child if there is one, otherwise to the building; the
        // coroutine starts only when the camera arrives.
        var cameraTarget = transform.FindDeepChild("AnchorCamera",true);
        if (!cameraTarget)
        {
            cameraTarget = this.transform;
        }

        LevelMap.main.GoToTarget(cameraTarget, -1, tr =>
        {
            StartCoroutine(StartShowAnimationCoroutine());
        });
    }

    private IEnumerator StartShowAnimationCoroutine()
    {
        MakeFolowingCamera();
        SetAnimationTrigger(BuildingStateNames.Show);

        // The one-frame wait lets the animator enter Show after the trigger, and the loop then
        // polls every frame until layer 0 leaves the Show state.
        yield return new WaitForEndOfFrame();
        var animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);
        while (animatorState.IsName("Show"))
        {
            yield return 0;
            animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);
        }
        
        // Camera following and the show event end together, then the After-timed tutorials for the
        // current state are tried.
        LevelMap.main.DisableMovingToTarget();
        MapEventAssistant.main.RemoveEvent(MapEventNames.ShowQuestBuilding);
        TryShowTutorial();
    }

    protected override void ParseRewards(string[] rewardLevels)
    {
        //reward on main character
        if (State == (int)BuildingState.Available && QuestCharacter)
        {
            // Finds the level on the current map whose first stage matches the quest character's
            // play path and number, and gives it this building's reward prefab under the
            // building's name. Nothing happens if no level matches or no prefab is set.
            var level = Level.all.Values.FirstOrDefault(x => x.FirstStageProfile.world == ProfileAssistant.main.local_profile.CurrentMap &&
                                                             x.FirstStageProfile.path == QuestCharacter.PlayLevelNumber.Path &&
                                                             x.FirstStageProfile.levelNumber == QuestCharacter.PlayLevelNumber.Number);
            
            if (level != null && RewardPrefab)
            {
                level.SetRewardPrefab(gameObject.name,RewardPrefab);
            }
        }
    }

	//*** Buildings methods ***//
	public override bool CanPurchase {
		get {
			// Purchase is allowed only while Available, and no items are charged for it.
			return State == (int)BuildingState.Available;
		}
	}
	
	public override void Purchase() {
		//We haven't  price in items
        base.Purchase();

        // Hide is triggered first, then the colliders and the profile entry follow the new
        // InProgress state, so clicks stop at once.
        SetAnimationTrigger(BuildingStateNames.Hide);
        State = (int) BuildingState.InProgress;
        EnableColliders(State);
        ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = State;

	    if (QuestCharacter)
	    {
	        // The character is finished here, but its animation plays only after the Hide
	        // animation, in PurchaseCorrotine.
	        QuestCharacter.Done();
	    }
        
	    // Opening levels happens in two steps: the profile is updated now, and the map buttons
	    // open only after the queued event's Hide wait.
	    OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();
	    if (!openLevelHelper)
		    openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
	    openLevelHelper.OpenLevelsInRealProfile(OpenLevelsTo);
        
        MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, () =>
        {
            PurchaseEvent();
        }, blockInteraction: false);
        
        // Clears the pending purchase event that CheckState queued, so Purchase does not run a
        // second time.
        if (MapEventAssistant.main.EventExists(MapEventNames.PurchaseQuestBuilding))
            MapEventAssistant.main.RemoveEvent(MapEventNames.PurchaseQuestBuilding);

        // At this point tutorials are matched against the InProgress state with the After tag.
        TryShowTutorial();
        Debug.LogFormat("TryShowTut on {0} State = -1", gameObject.name);
	}

    private void PurchaseEvent()
    {
        StartCoroutine(PurchaseCorrotine());
    }

    IEnumerator PurchaseCorrotine()
    {
        // The camera moves only if an AnchorCamera child exists; no arrival callback is needed
        // because the loop below does the waiting.
        var cameraAnchor = transform.FindDeepChild("AnchorCamera",true);
        if (cameraAnchor)
        {
            LevelMap.main.GoToTarget(cameraAnchor, -1, null, true);
        }
        
        // The 0.1 s delay lets the Hide trigger from Purchase take effect, and the loop then polls
        // every frame until layer 0 leaves Hide.
        yield return new WaitForSeconds(0.1f);
        while (true)
        {
            yield return 0;
            var animatorState = mAnimator.GetCurrentAnimatorStateInfo(0);
            if (!animatorState.IsName("Hide")) break;
        }
        
        LevelMap.main.DisableMovingToTarget();
        
        if (QuestCharacter)
        {
            QuestCharacter.DoneAnimation();
        }
        
        // OpenLevelHelper gets this building's animator along with OpenLevelsTo for the opening on
        // the map.
        OpenLevels();
        ActivateCounter();
    }
    
    void PrepareOpenLevels()
    {
        OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();
        if (!openLevelHelper)
            openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
        openLevelHelper.OpenLevelsInRealProfile(OpenLevelsTo);
    }

    void OpenLevels()
	{
		OpenLevelHelper openLevelHelper = GetComponent<OpenLevelHelper>();
		if (!openLevelHelper)
			openLevelHelper = gameObject.AddComponent<OpenLevelHelper>();
		openLevelHelper.OpenLevels(OpenLevelsTo, mAnimator);
	}

	IEnumerator OpenLevelsCoroutine()
	{
		var levelFrom = ProfileAssistant.main.local_profile.last_open_level;
		var levelTo = OpenLevelsTo;
		var levels = levelTo - levelFrom;
		if (levels <= 0)
			yield break;

		ProfileAssistant.main.local_profile.last_open_level = levelTo;

		var worldLevels = Level.GetCurrentWorldLevels();	// Read-only
		var levelButtons = LevelMap.main.levelButtons;			// Read-only

		var i = 1;
		yield return new WaitForSeconds(0.1f);

		var buildings = LevelMap.main.mapBuildings;
		while (levelFrom + i <= levelTo) {
			yield return new WaitForSeconds(0.3f);
			foreach (var b in buildings) {
				b.CheckState(ProfileAssistant.main.local_profile.current_level, levelFrom + i);
			}
			var button = levelButtons.Find(x => x.path == 0 && x.levelNumber == levelFrom + i);
			i++;
			if (button) {
				button.Initialize();
				LevelMap.main.GoToTarget(button.transform, 2);
				if (button.path == 0 && worldLevels.ContainsKey(button.levelNumber)) {
					var levelIndex = worldLevels[button.levelNumber].Max(x => x.levelNumber);
					ProfileAssistant.main.local_profile.LastOpenLevelIndexer[button.levelNumber] = levelIndex;
				}
			}
		}

		yield return new WaitForSeconds(0.3f);
		ProfileAssistant.main.local_profile.current_level++;
		var currLevelButton = levelButtons.Find(x =>x.path == 0 && x.levelNumber == ProfileAssistant.main.local_profile.current_level);
		if (currLevelButton)
			LevelMap.main.GoToTarget(currLevelButton.transform, -1, tr => {
				LevelButton.ShowNextLevel();
				Building.CheckAllBuildingStates(ProfileAssistant.main.local_profile.current_level,
												ProfileAssistant.main.local_profile.last_open_level);
				ZXInteraction.SetGlobalInteraction(true);
				});
        else
            ZXInteraction.SetGlobalInteraction(true);
        if (QuestCharacter)
        {
            QuestCharacter.Done(true);
        }
        
		ProfileAssistant.main.SaveUserInventory();
	}

    public override void OnClick() {
        Debug.Log("Quest Building OnClick");
        Debug.LogFormat("State = {0}", State);
        
        // With Shift held, the Hide animation is triggered directly and no other click handling
        // runs.
        if (ControlAssistant.main.ShiftPressed)
        {
            SetAnimationTrigger(BuildingStateNames.Hide);
            return;
        }
        
	    // An Available building shows its dialog cloud and plays a click animation; when the cloud
	    // hides, DialogCloudWasHidden moves the camera to the quest character.
	    if (State == (int)BuildingState.Available)
	    {
		    ShowDialogCloud();
            ClickAnimation();
            return;
	    }
	    
        if (State == (int)BuildingState.Available) {

            LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
            LevelMap.main.GoToTarget(transform, -1, delegate (Transform tr) {
                UIAssistant.main.ShowPage("BuyBuilding");

                var buildingPurchaser = GameObject.Find("BuyBuildings");
                if (buildingPurchaser) {
                    var purchaser = buildingPurchaser.GetComponent<BuildingPurchaser>();
                    purchaser.SetBuilding(this);
                }
            });
        }
    }

    void ClickAnimation()
    {
        // Click is set only from a layer 0 state tagged Idle, so clicks during an animation don't
        // leave pending triggers.
        if (mAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Idle"))
            mAnimator.SetTrigger("Click");
    }

    protected override void DialogCloudWasHidden(DialogCloud dialog)
    {
        base.DialogCloudWasHidden(dialog);
        if (QuestCharacter)
        {
            // After the dialog closes, the camera flies to the quest character and ComeToCharacter
            // plays an effect there.
            LevelMap.main.GoToTarget(QuestCharacter.transform, -1,ComeToCharacter);
        }
    }

    void ComeToCharacter(Transform target)
    {
        // The effect is placed on a PivotPoint child if the character has one, otherwise at the
        // character's root.
        var pivotPoint = target.FindDeepChild("PivotPoint",true);
        if (pivotPoint)
        {
            target = pivotPoint;
        }
        
        TaskEffect.ShowMapEffect(target.position, 2.0f);
    }


    /// <summary>
    /// Has no body, so the base behaviour does not run for quest buildings.
    /// </summary>
    public override void AddEvent_ShowRewardDialogCloud()
    {
    }

    public override bool IsBuildingScenarioDone() {
        
        // The scenario counts as done once the building has been purchased and set to InProgress.
        if (State == (int) BuildingState.InProgress)
        {
            return true;
        }
      
        return false;
    }

    public override bool TryShowTutorial(CMTHardParams hardParameters = null)
    {
        DebugHelper.LogFormat(DebugName.LevelMap, "TryShowTutorial QuestBuilding name= {0}", gameObject.name);
        
        // The default tag pair is the current state's enum name and After, and each non-empty
        // field of hardParameters replaces its tag.
        var state = ((BuildingState) State).ToString();
        var when = StateAnchor.After.ToString();
            
        var cmt = GetComponent<CallMapTutorial>();
        var cmtSelected = new List<int>();
            
        if (cmt)
        {
            var index = 0;
            if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.State))
            {
                state = hardParameters.State;
            }

            if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.When))
            {
                when = hardParameters.When;
            }
                
            // An entry is selected when its tag list contains both tags and CallMapTutorial allows
            // its index. For example, with state Available and when After, an entry tagged
            // Available and After is taken, while one tagged Unlock and Before is not.
            foreach (var set in cmt.tutorialArray)
            {
                var stateMatches = set.tutTypeInfoParams != null && set.tutTypeInfoParams.Contains(state);
                var anchorMatches = set.tutTypeInfoParams != null && set.tutTypeInfoParams.Contains(when);
                var canShow = cmt.CanShowTutorial(index);
                    
                if (stateMatches && anchorMatches && canShow)
                {
                    cmtSelected.Add(index);
                }

                index++;
            }
        }
            
        if (cmtSelected.Count > 0)
        {
            // All selected entries open together in one priority-10 event, and TutorialFinished
            // removes that event when the cut scene ends.
            MapEventAssistant.main.AddEvent(MapEventNames.QuestBuildingTutorial, () => 
            {
                DebugHelper.Log(DebugName.MapTutorials, "!!!! CallMapTutorial in QuestBuilding");
                MapCutScene.main.OnFinishScenarioEvent += TutorialFinished;
                cmt.OpenMapObjTutorial(cmtSelected);
            }, priority: 10);
                
            // True means the tutorial was queued, not that it has already been shown.
            return true;
        }

        return false;
    }
    
    private void TutorialFinished()
    {
        // Unsubscribing first stops this handler from running for later cut scenes.
        MapCutScene.main.OnFinishScenarioEvent -= TutorialFinished;
        MapEventAssistant.main.RemoveEvent(MapEventNames.QuestBuildingTutorial);
    }

}
