/*
 * Keeps a chest task in step with the map. On Process it gathers every AltarBuilding once, then
 * polls every half second. The task rises to New while any altar is in CanObtainReward and falls
 * back to None when none is. Clicking the cell steps the camera through those altars.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskLogicAllChests : TaskLogicBase
{
    List<AltarBuilding> mAllChests;
    List<AltarBuilding> mChests;
    /// <summary>
    /// Process sets this to -1, so the first click lands on index 0 and later clicks advance and
    /// wrap.
    /// </summary>
    protected int mCurrentIndex;

    public override void Process()
    {
        FindAllCharacters();
        mCurrentIndex = -1;
        StartCoroutine(ProcessCoroutine());
    }

    void FindAllCharacters()
    {
        // Only altars present when Process runs are tracked; objects created later are never
        // added.
        mAllChests = FindObjectsOfType<AltarBuilding>().ToList();
    }
    
    void FindActiveChests()
    {
        mChests = mAllChests.FindAll(obj => obj.State == (int)AltarState.CanObtainReward);
    }
    
    IEnumerator ProcessCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Polling pauses while the cell built by the task list exists; a destroyed cell tests
            // false, so polling resumes once the list closes.
            if (mTaskCell)
            {
                continue;
            }
            
            if (State == TasksAssistant.TaskStates.None)
            {
                FindActiveChests();
                if (mChests.Count > 0)
                {
                    State = TasksAssistant.TaskStates.New;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
            
            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                FindActiveChests();
                if (mChests.Count == 0)
                {
                    State = TasksAssistant.TaskStates.None;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
        }
    }

    //button task taggle
    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();
        
        var tmp = TaskCell.transform.FindDeepChild("Title").GetComponent<TMPro.TextMeshProUGUI>();
        var title = Title.GetText();
        tmp.text = title;
    }

    protected override void OnClick()
    {
        base.OnClick();
        
        // Wraps over the list from the latest poll: with 3 chests, successive clicks pick 0, 1, 2,
        // 0.
        if (++mCurrentIndex >= mChests.Count)
        {
            mCurrentIndex = 0;
        }

        AltarBuilding target = mChests[mCurrentIndex];
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        LevelMap.main.GoToTarget(target.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(target.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
