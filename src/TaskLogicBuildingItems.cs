/*
 * Tracks the uncollected reward levels of a Building named by param[2]. Once per second, the task
 * turns New when the last opened level reaches the first uncollected level button. While active,
 * it rebuilds the list and becomes Done when nothing is left, or returns to None if the player is
 * behind that level. The cell shows the reward range and progress, and each click moves the camera
 * to the next uncollected level button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskLogicBuildingItems : TaskLogicBase
{
    Building mBuilding;
    List<LevelButton> mLevelsWithItems;
    protected int mCurrentIndex;

    public override void Process()
    {
        var go = GameObject.Find(Params.param[2]);
        // If no object has that name, no polling starts and the level list stays unset.
        if (go)
        {
            mBuilding = go.GetComponent<Building>();
            ParseLevels();
            mCurrentIndex = -1;

            StartCoroutine(ProcessCoroutine());
        }
    }

    IEnumerator ProcessCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            if (mTaskCell)
            {
                continue;
            }
            
            int lastLevel = ProfileAssistant.main.local_profile.last_open_level;
            // This check uses the list from Process or the last active tick without rebuilding it.
            if (State == TasksAssistant.TaskStates.None && mLevelsWithItems.Count > 0 && lastLevel >= mLevelsWithItems[0].RealLevelNumber)
            {
                State = TasksAssistant.TaskStates.New;
                TasksAssistant.main.ChangeTaskState(Params.Id, State);
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                ParseLevels();
                // Done is set here but the loop keeps running; with an empty list only this branch
                // can match on later ticks.
                if (mLevelsWithItems.Count == 0)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
                else if (lastLevel < mLevelsWithItems[0].RealLevelNumber)
                {
                    State = TasksAssistant.TaskStates.None;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
        }
    }

    void ParseLevels()
    {
        mLevelsWithItems = new List<LevelButton>();
        var levelRewards = mBuilding.levelsRewards;
        var collectedRewards = mBuilding.collectedRewardsOnLevels;
        
        // The list was just emptied, so the scan runs whenever any reward remains uncollected. For
        // example, 6 rewards with 6 collected skips the scan, leaving the list empty and marking
        // the task Done.
        if (levelRewards.Count - collectedRewards.Count != mLevelsWithItems.Count)
        {
            var levels = new List<LevelNumberInfo>();
            foreach (var item in levelRewards)
            {
                if (!collectedRewards.Exists(t => t.Path == item.Path && t.Number == item.Number))
                {
                    levels.Add(item);
                }
            }
            
            // Matches buttons on both path and level number and keeps the order of levelButtons.
            var existLevels = LevelMap.main.levelButtons.FindAll(lb => levels.Exists(lvl => lvl.Path == lb.path && lvl.Number == lb.levelNumber));
            if (existLevels != null)
            {
                mLevelsWithItems.AddRange(existLevels);
            }
        }
    }

    //button task toggle
    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();
        
        var tmp = TaskCell.transform.FindDeepChild("Title").GetComponent<TMPro.TextMeshProUGUI>();
        var text = Title.GetText();
        // The title takes the reward count and the RealLevelNumber of the first and last reward;
        // levelsRewards needs at least one entry.
        tmp.text = string.Format(text, mBuilding.levelsRewards.Count, mBuilding.levelsRewards[0].RealLevelNumber, mBuilding.levelsRewards[mBuilding.levelsRewards.Count-1].RealLevelNumber);

        // For example, 10 rewards with 4 still uncollected fill 6/10 of the bar.
        StartCoroutine(SetProgressRoutine(mBuilding.levelsRewards.Count, mLevelsWithItems.Count));
    }
    
    protected override void OnClick()
    {
        base.OnClick();
        
        // Process sets this to -1, so the first click lands on index 0. With 3 levels, successive
        // clicks pick 0, 1, 2, 0.
        if (++mCurrentIndex >= mLevelsWithItems.Count)
        {
            mCurrentIndex = 0;
        }

        var levelButton = mLevelsWithItems[mCurrentIndex];
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        LevelMap.main.GoToTarget(levelButton.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(levelButton.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
