/*
 * Drives a task tied to an AltarCollector found by the name in param[2]. Once per second,
 * ParseLevels rebuilds the level buttons whose rewards are still uncollected. The task turns New
 * when the last opened level reaches the first of those buttons. It turns Done when the altar
 * reaches WindowUnlock or HideObject, and returns to None if the player is behind that level
 * again. The cell shows the reward range and progress, and clicking it centres the camera on the
 * altar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskLogicAltar : TaskLogicBase
{
    AltarCollector mBuilding;
    List<LevelButton> mLevelsWithItems;
    protected int mCurrentIndex;

    public override void Process()
    {
        var go = GameObject.Find(Params.param[2]);
        // If no object has that name, no polling coroutine is started.
        if (go)
        {
            mBuilding = go.GetComponent<AltarCollector>();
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
            
            // Read once per tick and shared by both state checks below.
            int lastLevel = ProfileAssistant.main.local_profile.last_open_level;
            if (State == TasksAssistant.TaskStates.None)
            {
                if (mLevelsWithItems.Count == 0)
                {
                    ParseLevels();
                }
                
                // The list follows the order of LevelMap.main.levelButtons, so index 0 is the
                // first matching button in that list.
                if (mLevelsWithItems.Count > 0 && lastLevel >= mLevelsWithItems[0].RealLevelNumber)
                {
                    State = TasksAssistant.TaskStates.New;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                ParseLevels();

                // The altar's own state decides Done before the level comparison is looked at.
                if (mBuilding.State == (int)AltarState.WindowUnlock || mBuilding.State == (int)AltarState.HideObject)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
                else if (mLevelsWithItems.Count > 0 && lastLevel < mLevelsWithItems[0].RealLevelNumber)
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

        // The list was just emptied, so this compares the reward totals minus the collected count
        // with zero. For example, 5 + 3 reward levels with 8 collected skips the scan and leaves
        // the list empty.
        if (mBuilding.RewardLevels1.Length + mBuilding.RewardLevels2.Length - collectedRewards.Count != mLevelsWithItems.Count)
        {
            var levels = new List<LevelNumberInfo>();
            foreach (var item in levelRewards)
            {
                // A reward counts as collected when an entry with the same Path and Number exists.
                if (!collectedRewards.Exists(t => t.Path == item.Path && t.Number == item.Number))
                {
                    levels.Add(item);
                }
            }
            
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
        
        var levelsRewards = mBuilding.levelsRewards;
        
        var tmp = TaskCell.transform.FindDeepChild("Title").GetComponent<TMPro.TextMeshProUGUI>();
        var text = Title.GetText();
        // Format arguments: {0} is the reward count, {1} the first reward's Number and {2} the
        // last reward's Number. levelsRewards needs at least one entry.
        tmp.text = string.Format(text, levelsRewards.Count, levelsRewards[0].Number, levelsRewards[levelsRewards.Count-1].Number);

        // The bar gets the total reward count and the number still uncollected; see
        // SetProgressRoutine for how its width is derived.
        StartCoroutine(SetProgressRoutine(mBuilding.levelsRewards.Count, mLevelsWithItems.Count));
    }
    
    protected override void OnClick()
    {
        base.OnClick();
        
        if (++mCurrentIndex >= mLevelsWithItems.Count)
        {
            mCurrentIndex = 0;
        }

        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        // The camera target is the altar building itself, not one of its levels.
        LevelMap.main.GoToTarget(mBuilding.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(mBuilding.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
