/*
 * Runs a map building that opens further levels once bought. It moves from Hidden to Visible to
 * CanPurchase to Active. CheckState reveals it once the last opened level reaches LevelToVisible.
 * Once LevelToActivate is passed, every base reward is collected and every requirement building is
 * Active, it queues a camera trip that turns on the purchase sign. While in CanPurchase, a named
 * coroutine redraws a green or red sign each second depending on resources. Purchase writes Active
 * to the real profile and commits the opened levels through OpenLevelHelper, then a coroutine
 * plays the reveal and queues the animated level opening and a recheck of all buildings.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class OpenLevelBuilding : Building
{
    /// <summary>
    /// Static, so it is shared by every instance. Any building that has requirement buildings sets
    /// it during CheckState, and CheckAllBuildings reads it after a purchase to decide whether
    /// every map building needs a recheck.
    /// </summary>
    public static bool NeedCheckBuildingStateAfterPurchase = false;

    // buildings list which must be purchased before current building (not only current building)
    public string[] RequirementBuildings;
    /// <summary>
    /// Target value for last_open_level, handed to OpenLevelHelper in both purchase phases. If it
    /// is not above the profile's current last_open_level, the helper opens nothing.
    /// </summary>
    public int OpenLevelsTo;
    public string[] RewardLevels;
    /// <summary>
    /// Entries are compared with the BuildingState enum names produced by ToString, so they must
    /// match those names exactly. An empty array falls back to the base collider rule.
    /// </summary>
    public string[] TurnOffColliderWhenState;

    /// <summary>
    /// Only passed on to BuildingPurchaser.SetBuilding when the purchase page opens.
    /// </summary>
    public bool RequiredToBuild;
    public UnityEvent ActiveClickEvent;

    /// <summary>
    /// Records whether the GoToBuilding camera event has already been queued since the building
    /// became affordable. It is cleared whenever the red sign is shown, so the camera trip repeats
    /// the next time resources suffice.
    /// </summary>
    private bool mGreenSignShowed = false;

    /// <summary>
    /// Hidden buildings get the unavailable text. Otherwise the method looks only at base-path
    /// reward levels whose reward is not yet collected. If none remain, it formats with the current
    /// level and LevelToActivate. If some remain, it formats with the lowest and highest of them.
    /// An empty pattern yields an empty message.
    /// </summary>
    public override DialogCloudInfo GetMessageForCloud()
    {
        if (State == (int)BuildingState.Hidden)
        {
            return new DialogCloudInfo() { Message = CloudMessage_Unavailable.GetText() };
        }

        List<int> uncollectedLevels = new List<int>();
        foreach(LevelNumberInfo lvl in levelsRewards)
        {
            // Example: base rewards on levels 5, 7 and 9 with 7 collected leave [5, 9], so the
            // Items pattern is filled with 5 and 9. A single remaining level would use OneItem
            // with the same number twice.
            if (lvl.Path == (int)PathMap.Base && !collectedRewardsOnLevels.Exists(x => x.Path == lvl.Path && x.Number == lvl.Number))
            {
                uncollectedLevels.Add(lvl.Number);
            }
        }
        if(uncollectedLevels.Count == 0)
        {
            int currentLevel = ProfileAssistant.main.local_profile.current_level;
            int lastRewardLevel = LevelToActivate.Number;

            // Example: current level 3 and LevelToActivate 6 pick the Levels pattern with {0}=3
            // and {1}=6. At current level 6 or higher, the OneLevel pattern is used.
            string messagePattern = (lastRewardLevel > currentLevel) ?
                CloudMessage_Levels.GetText() : CloudMessage_OneLevel.GetText();
            if (!String.IsNullOrEmpty(messagePattern))
            {
                string message = string.Format(messagePattern, currentLevel, lastRewardLevel);
                return new DialogCloudInfo() { Message = message };
            }
        }
        else
        {
            int firstRewardLevel = uncollectedLevels.Min();
            int lastRewardLevel = uncollectedLevels.Max();

            string messagePattern = uncollectedLevels.Count > 1 ?
                CloudMessage_Items.GetText() : CloudMessage_OneItem.GetText();
            if (!String.IsNullOrEmpty(messagePattern))
            {
                string message = string.Format(messagePattern, firstRewardLevel, lastRewardLevel);
                return new DialogCloudInfo() { Message = message };
            }
        }

        return new DialogCloudInfo() { Message = string.Empty };
    }

    public override void Initialize(bool needCreateObject = true)
    {
        base.Initialize(needCreateObject);
        
        // A state of -1 after the base call means the base did not set the building up, so rewards
        // and state are left alone.
        if (mState == -1) // not initialized in parent method
        {
            return;
        }

        ParseRewards(RewardLevels);
        CheckState();
    }

    /// <summary>
    /// With a non-empty list, colliders are off in the listed states and on in every other state.
    /// </summary>
    protected override void EnableColliders(int state)
    {
        if (TurnOffColliderWhenState.Length > 0)
        {
            if(TurnOffColliderWhenState.Contains(((BuildingState)state).ToString()))
            {
                EnableColliders(false);
            }
            else
            {
                EnableColliders(true);
            }
        }
        else
        {
            base.EnableColliders(state);
        }
    }

    public override void CheckState(int currentLevel, int lastOpenedLevel)
    {
        if(!NeedCheckBuildingStateAfterPurchase && RequirementBuildings.Length > 0)
        {
            NeedCheckBuildingStateAfterPurchase = true;
        }

        // The new state is copied into the real profile so the reveal persists, and rewards are
        // parsed again for the now-visible building.
        if (State == (int)BuildingState.Hidden && LevelToVisible.Number <= lastOpenedLevel)
        {
            State = (int)BuildingState.Visible;

            ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = State;

            ParseRewards(RewardLevels);

            // Анимация появления
            SetAnimationTrigger(BuildingStateNames.Visible);
        }

        // Restarts the sign loop, for example after a reload that finds the building already
        // purchasable.
        if (State == (int)BuildingState.CanPurchase)
        {
            TryChangingSign();
        }

        EnableColliders(State);

        // Имелся объект в состоянии visible, перед которым пройден последний уровень -- переходим к отображению стрелки
        if (State == (int)BuildingState.Visible)
        {
            // Requires LevelToActivate to be past Incomplete and the collected-reward count to
            // equal the reward count.
            if(ProfileAssistant.main.RealLocalProfile.levels[LevelToActivate.GetLevel()].Stage > (int)LevelState.Incomplete
                && levelsRewards.Count == collectedRewardsOnLevels.Count)
            {
                bool allRequirementBuildingsAreReady = true;
                foreach (string buildingName in RequirementBuildings)
                {
                    int requirementState = ProfileAssistant.main.local_profile.buildings[buildingName].State;
                    if (requirementState != (int)BuildingState.Active)
                    {
                        allRequirementBuildingsAreReady = false;
                        break;
                    }
                }

                if (allRequirementBuildingsAreReady)
                {
                    // The in-memory state goes to -1 while the profile already says CanPurchase,
                    // and colliders act as if purchasable. With -1, OnClick matches no branch and
                    // the sign loop does not run until ShowGreenSign sets CanPurchase after the
                    // camera arrives.
                    State = -1;
                    ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = (int)BuildingState.CanPurchase;
                    EnableColliders((int)BuildingState.CanPurchase);

                    MapEventAssistant.main.AddEvent(MapEventNames.GoToBuilding, ComeAndShowSign, 10, null, false, false, false);
                }
                else
                {
                    EnableColliders(State);
                }
            }
            else // всё залочено и готово но не активно
            {
                EnableColliders(State);
                return;
            }
        }
    }

    /// <summary>
    /// Zooms to the middle level, pans to the building, and switches the sign on only when the pan
    /// finishes.
    /// </summary>
    private void ComeAndShowSign(object param)
    {
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle, null);
        LevelMap.main.GoToTarget(transform, -1f, tr => ShowGreenSign());
    }

    private void ShowGreenSign()
    {
        State = (int)BuildingState.CanPurchase;
        StartCoroutine(ShowGreenSignCoroutine());
    }

    /// <summary>
    /// Shows the matching sign at once, restores global input, removes the GoToBuilding event and
    /// offers a tutorial. When the building is not affordable, the periodic loop starts after 1.5
    /// s. When it is affordable, the loop is not started here.
    /// </summary>
    private IEnumerator ShowGreenSignCoroutine()
    {
        ChangeSign(CanPurchase ? BuildingSign.SignType.Green : BuildingSign.SignType.Red);
        ZXInteraction.SetGlobalInteraction(true);
        MapEventAssistant.main.RemoveEvent(MapEventNames.GoToBuilding);
        TryShowTutorial();
        yield return new WaitForSeconds(1.5f);
        if(!CanPurchase)
        {
            TryChangingSign();
        }
    }

    /// <summary>
    /// StopCoroutine with a string stops only coroutines started by that name. That is why
    /// TryChangingSign starts the loop by name as well.
    /// </summary>
    protected void StopChangingSign()
    {
        StopCoroutine("TryChangeSignCoroutine");
    }

    private void TryChangingSign()
    {
        // Stopping first keeps at most one sign loop running. No loop starts while a map cut scene
        // plays.
        StopChangingSign();
        if(!MapCutScene.isPlaying)
        {
            StartCoroutine("TryChangeSignCoroutine");
        }
    }

    /// <summary>
    /// Once a second: if the building is affordable and green has not been shown yet, the camera
    /// event is queued instead of drawing green directly. The loop ends as soon as State leaves
    /// CanPurchase.
    /// </summary>
    private IEnumerator TryChangeSignCoroutine()
    {
        // Пока мы на стадии CanPurchase меняем знак время от времени
        while (State == (int)BuildingState.CanPurchase)
        {
            if (CanPurchase)
            {
                if (!mGreenSignShowed)
                {
                    mGreenSignShowed = true;
                    MapEventAssistant.main.AddEvent(MapEventNames.GoToBuilding, ComeAndShowSign, 10, null, false, true, false);
                }
                else
                {
                    ShowSign(BuildingSign.SignType.Green);
                }
            }
            else
            {
                ShowSign(BuildingSign.SignType.Red);

                mGreenSignShowed = false;
            }
            
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Picks every tutorial set on the attached CallMapTutorial whose params contain both the state
    /// name and the anchor, and whose CanShowTutorial(index) passes. The state defaults to the
    /// current state and the anchor to After, and hardParameters can override either one. Matches
    /// are queued as one event, and the method returns whether any were found.
    /// </summary>
    public override bool TryShowTutorial(CMTHardParams hardParameters = null)
    {
        string tutTypeState = ((BuildingState)State).ToString();
        string tutTypeStateAnchor = StateAnchor.After.ToString();
        CallMapTutorial cmt = GetComponent<CallMapTutorial>();
        List<int> cmtSelected = new List<int>();
        
        if (cmt)
        {
            int index = 0;

            // Параметры могут быть переданы в конкретный туториал
            if (hardParameters != null && !String.IsNullOrEmpty(hardParameters.State))
            {
                tutTypeState = hardParameters.State;
            }
            if (hardParameters != null && !String.IsNullOrEmpty(hardParameters.When))
            {
                tutTypeStateAnchor = hardParameters.When;
            }

            foreach (CallMapTutorial.CallMapTutorialSet subTut in cmt.tutorialArray)
            {
                bool isState = subTut.tutTypeInfoParams != null && subTut.tutTypeInfoParams.Contains(tutTypeState);
                bool isStateAnchor = subTut.tutTypeInfoParams != null && subTut.tutTypeInfoParams.Contains(tutTypeStateAnchor);
                bool cmtCheck = cmt.CanShowTutorial(index);

                if (isState && isStateAnchor && cmtCheck)
                {
                    Debug.LogFormat("***State = {0}; !!! ShowTutorial", State);
                    cmtSelected.Add(index);
                }

                index++;
            }
        }

        if (cmtSelected.Count > 0)
        {
            MapEventAssistant.main.AddEvent(MapEventNames.OpenLevelBuildingTutor, () =>
            {
                // TutorialFinished unsubscribes itself and removes this event, so each queued
                // tutorial run is handled once.
                MapCutScene.main.OnFinishScenarioEvent += TutorialFinished;
                cmt.OpenMapObjTutorial(cmtSelected);
            }
            , 0, false, true, false);

            return true;
        }
        return false;
    }

    private void TutorialFinished()
    {
        MapCutScene.main.OnFinishScenarioEvent -= TutorialFinished;
        MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevelBuildingTutor);
    }

    public override bool CanPurchase
    {
        // Depends on the in-memory State, so it is false while State is -1 even though the profile
        // says CanPurchase.
        get { return State == (int)BuildingState.CanPurchase && IsEnoughResources; }
    }

    /// <summary>
    /// Input is switched off for the whole sequence. The profile is marked Active and saved before
    /// the levels are committed. The sign loop is stopped before the sign is hidden, so it cannot
    /// redraw the sign.
    /// </summary>
    public override void Purchase()
    {
        base.Purchase();

        Debug.Log("Покупка здания OpenLevelBuilding {0}");

        // Выключаем базовый цикл перехватов события
        ZXInteraction.SetGlobalInteraction(false);

        ItemCounter.RefreshAll();

        ProfileAssistant.main.local_profile.buildings[gameObject.name].State = (int)BuildingState.Active;
        ProfileAssistant.main.SaveUserInventory();

        StopChangingSign();
        HideSign();

        PrepareOpenLevels();

        StartCoroutine(PurchaseCoroutine());

        string map = ProfileAssistant.main.local_profile.CurrentMap.ToString();
        AchievAssistant.main.ChangeAchievState(achievGlobalTypes.WorldSecondary, achievTypes.SecBuildAllBuildings, string.Empty, map, 1);
    }

    /// <summary>
    /// Adds the helper component if it is missing. The first voucher reward, or null, is added to
    /// the real profile together with the opened levels.
    /// </summary>
    protected void PrepareOpenLevels()
    {
        OpenLevelHelper levelHelper = GetComponent<OpenLevelHelper>();
        if (!levelHelper)
        {
            levelHelper = gameObject.AddComponent<OpenLevelHelper>();
        }

        InventoryPrefabItemInfo receivedItem = RewardItems.FirstOrDefault(inv => inv.ItemID == "voucher");
        levelHelper.OpenLevelsInRealProfile(OpenLevelsTo, receivedItem);
    }

    /// <summary>
    /// Waits until no UI animation is running, then plays the Show animation and queues the
    /// animated level opening and the building recheck. Those queued events do the visible work
    /// after purchase.
    /// </summary>
    private IEnumerator PurchaseCoroutine()
    {
        while (CPanel.uiAnimation > 0) { yield return 0; }

        State = (int)BuildingState.Active;
        Debug.Log("State = Active; TryShowTutorial");
        TryShowTutorial();

        ActivateCounter();
        SetAnimationTrigger(BuildingStateNames.Show);
        MapEventAssistant.main.AddEvent(MapEventNames.OpenLevels, OpenLevels, 0, null, false, true, true);
        MapEventAssistant.main.AddEvent(MapEventNames.CheckBuildingsState, CheckAllBuildings, 0, false, true, true);

        GameFinishChecker.CheckGameCompletion();
    }

    /// <summary>
    /// Removes its own event whether or not the recheck ran.
    /// </summary>
    private void CheckAllBuildings()
    {
        if (NeedCheckBuildingStateAfterPurchase)
        {
            LevelMap.main.CheckStateForAllBuildings();
        }
        MapEventAssistant.main.RemoveEvent(MapEventNames.CheckBuildingsState);
    }

    /// <summary>
    /// Replays the level opening on the local profile. The animator is passed so the helper waits
    /// until the Show animation ends. Vouchers fly right away, not through a queued event.
    /// </summary>
    private void OpenLevels(object param)
    {
        OpenLevelHelper levelHelper = GetComponent<OpenLevelHelper>();
        if (!levelHelper)
        {
            levelHelper = gameObject.AddComponent<OpenLevelHelper>();
        }

        levelHelper.OpenLevels(OpenLevelsTo, mAnimator);

        ReceiveVauchers();
    }

    /// <summary>
    /// Does nothing when no voucher reward is configured. withEvent defers the flight to a
    /// FlyVauchers map event.
    /// </summary>
    protected void ReceiveVauchers(bool withEvent = false)
    {
        InventoryPrefabItemInfo voucher = RewardItems.FirstOrDefault(inv => inv.ItemID == "voucher");
        if (voucher != null) 
        {
            if (withEvent)
            {
                MapEventAssistant.main.AddEvent(MapEventNames.FlyVauchers, LaunchVauchers, 0, false, true, true);
            }
            else
            {
                LaunchVauchers();
            }
        }
    }

    private void LaunchVauchers()
    {
        StartCoroutine(LaunchVauchersCoroutine());
    }

    /// <summary>
    /// After UI animations settle, shows the voucher panel and launches voucher icons from the
    /// screen position of the PivotPoint child, or of the building itself if there is none. It then
    /// waits until every flyer has landed, saves, waits 1 s, hides the panel, returns to the
    /// LevelList page and removes the FlyVauchers event.
    /// </summary>
    private IEnumerator LaunchVauchersCoroutine()
    {
        while (CPanel.uiAnimation > 0) { yield return 0; }

        UIAssistant.main.ShowPage("LevelListUIVouchers", false, false);

        InventoryPrefabItemInfo itemInfo = RewardItems.FirstOrDefault(inv => inv.ItemID == "voucher");
        Transform pivotPoint = transform.FindDeepChild("PivotPoint", true);
        if (!pivotPoint)
        {
            pivotPoint = transform;
        }

        IconFlyerData flyerData = new IconFlyerData();
        flyerData.key = "voucher";
        flyerData.startPos = LevelMap.main.mapCamera.WorldToScreenPoint(pivotPoint.position);
        // itemInfo is non-null here because ReceiveVauchers checks for the voucher before starting
        // this.
        flyerData.itemCount = itemInfo.Count;

        FlyerTarget flyerTarget = pivotPoint.gameObject.GetComponent<FlyerTarget>();
        if(!flyerTarget)
        {
            flyerTarget = pivotPoint.gameObject.AddComponent<FlyerTarget>();
        };

        FlyerHelper.LaunchHangingFromTemplate(flyerData, null, flyerTarget);
        while (IconFlyer.FlyerCount > 0) { yield return 0; };

        ProfileAssistant.main.SaveUserInventory();

        yield return new WaitForSeconds(1f);

        UIAssistant.main.SetPanelVisible("LevelListUIVouchers", false, false);
        UIAssistant.main.CurrentPageId = PagesEnum.LevelList;

        MapEventAssistant.main.RemoveEvent(MapEventNames.FlyVauchers);
    }

    /// <summary>
    /// A Visible building shows its cloud only when both level messages are enabled. A CanPurchase
    /// building pans the camera and then opens the purchase page for itself. An Active building
    /// invokes ActiveClickEvent. Any other state, including -1, does nothing.
    /// </summary>
    public override void OnClick()
    {
        Debug.Log("OpenLevelsBuilding OnClick");
        if (State == (int)BuildingState.Visible && CloudMessage_OneLevel.Enabled && CloudMessage_Levels.Enabled)
        {
            ShowDialogCloud();
        }
        else if (State == (int)BuildingState.CanPurchase)
        {
            LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle, null);
            LevelMap.main.GoToTarget(transform, -1f, tr =>
            {
                UIAssistant.main.ShowPage("BuyBuilding", false, true);
                GameObject page = GameObject.Find("BuyBuildings");
                // The building is handed to the purchaser only if a GameObject with that name
                // exists after the page is shown.
                if (page)
                {
                    BuildingPurchaser purchaser = page.GetComponent<BuildingPurchaser>();
                    purchaser.SetBuilding(this, RequiredToBuild);
                }
            });
            return;
        }
        else if(State == (int)BuildingState.Active)
        {
            ActiveClickEvent.Invoke();
        }
    }

    /// <summary>
    /// Counts as done only in the Active state.
    /// </summary>
    public override bool IsBuildingScenarioDone()
    {
        if (State == (int)BuildingState.Active)
            return true;
        else
            return false;
    }
}
