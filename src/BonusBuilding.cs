/*
 * Runs a map building that grants one bonus item. CheckState moves it from Invisible to Active
 * once its activation level has a stage above zero. A click on an Active building moves the camera
 * to it, plays the click animation and, one second later, opens win_Getting_Bonus bound to this
 * building. That popup calls Purchase, which adds the item to the profile, records Done, saves and
 * plays the opened animation. TryShowTutorial queues a map event that opens the CallMapTutorial
 * entries matching the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class BonusBuilding : Building
{
    public enum BonusState
    {
        Invisible,
        Active,
        Done
    }

    public string itemID;
    public int itemCount = 1;

    public override void Initialize(bool needCreateObject = true)
    {
        base.Initialize(needCreateObject);
    }

    public override void OnClick()
    {
        Debug.Log("BonusBuilding OnClick");
        // Only the Active state responds to clicks.
        if (State == (int)BonusState.Active)
        {
            // Interaction stays blocked until ShowPresentPopupCorrotine re-enables it one second
            // after the camera arrives.
            ZXInteraction.SetGlobalInteraction(false);

            // 4 is none of the BonusState values, so further clicks fail the Active check while
            // the sequence runs.
            State = 4;
            LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
            LevelMap.main.GoToTarget(transform, -1, (tr) =>
            {
                SetAnimationTrigger(BuildingStateNames.Click);
                StartCoroutine(ShowPresentPopupCorrotine());
            });
        }
    }

    IEnumerator ShowPresentPopupCorrotine()
    {
        yield return new WaitForSeconds(1f);
        ZXInteraction.SetGlobalInteraction(true);
        ShowPresentPopup();
    }

    public override void Purchase()
    {
        base.Purchase();

        //save to local profile
        if (!string.IsNullOrEmpty(itemID))
        {
            ProfileAssistant.main.local_profile[itemID] += itemCount;
            ItemCounter.RefreshAll();
        }
        // The profile record is keyed by this GameObject's name.
        ProfileAssistant.main.local_profile.buildings[gameObject.name].State = (int)BonusState.Done;

        ProfileAssistant.main.SaveUserInventory();

        StartCoroutine(ShowDoneAnimationCoroutine());

    }

    IEnumerator ShowDoneAnimationCoroutine()
    {
        // Waits for the popup's closing animation before triggering ShowOpened.
        while (CPanel.uiAnimation > 0)
            yield return 0;
        SetAnimationTrigger(BuildingStateNames.ShowOpened);        
    }

    public override void CheckState(int currentLevel, int lastOpenedLevel)
    {

        // Only an Invisible building can become Active here. The profile entry is updated but not
        // saved in this method.
        if (State == (int)BonusState.Invisible && ProfileAssistant.main.local_profile.levels[LevelToActivate.GetLevel()].Stage > 0)
        {
            SetAnimationTrigger(BuildingStateNames.Show);
            State = (int)BonusState.Active;
            //save to local profile
            ProfileAssistant.main.local_profile.buildings[gameObject.name].State = (int)BonusState.Active;

        }
    }

    public override bool TryShowTutorial(CMTHardParams hardParameters = null)
    {
        // Defaults to the current state's name and "After", and each one is replaced by a
        // non-empty hardParameters value. An entry is selected only when its tutTypeInfoParams
        // contains both strings and CanShowTutorial allows its index.
        var         stateName = ((BonusState)State).ToString();
        var             when = StateAnchor.After.ToString();
        CallMapTutorial cmt = GetComponent<CallMapTutorial>();
        List<int>   cmtSelected = new List<int>();
        if (cmt)
        {
            int cmt_index = 0;
            if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.State))
                stateName = hardParameters.State;
            if (hardParameters != null && !string.IsNullOrEmpty(hardParameters.When))
                when = hardParameters.When;
            foreach (var tut in cmt.tutorialArray)
            {
                bool stateMatches = tut.tutTypeInfoParams != null && tut.tutTypeInfoParams.Contains(stateName);
                bool anchorMatches = tut.tutTypeInfoParams != null && tut.tutTypeInfoParams.Contains(when);
                bool cantShow = !cmt.CanShowTutorial(cmt_index);
                if (stateMatches && anchorMatches && !cantShow)
                {
                    cmtSelected.Add(cmt_index);
                }

                cmt_index++;
            }
        }
        
        if (cmtSelected.Count > 0)
        {
            // Returns true only when at least one entry is selected and the event is queued.
            MapEventAssistant.main.AddEvent(MapEventNames.GetBonusTutorial, paramBonusTut =>
                {
                    LevelMap.main.GoToTarget(transform, -1, trBonusTut =>
                        {
                            // Subscribes before opening the tutorial so that TutorialFinished can
                            // remove the queued event when the cut scene ends.
                            MapCutScene.main.OnFinishEvent += TutorialFinished;
                            cmt.OpenMapObjTutorial(cmtSelected);
                        });
                });
            return true;
        }
        return false;
    }

    private void TutorialFinished()
    {
        MapCutScene.main.OnFinishEvent -= TutorialFinished;
        MapEventAssistant.main.RemoveEvent(MapEventNames.GetBonusTutorial);
    }
    public void ShowPresentPopup()
    {
        UIAssistant.main.ShowPage("win_Getting_Bonus", false, true);

        // The popup is looked up by name after ShowPage, and GameObject.Find returns only active
        // objects.
        GameObject popup = GameObject.Find("win_Getting_Bonus");
        if (popup)
        {
            BonusPresentPopup popupScript = popup.GetComponent<BonusPresentPopup>();
            if (popupScript) { popupScript.SetBuilding(this); }
        }
    }
}
