/*
 * Tracks a resident task across all AltarBuilding objects found at Process. Every half second, the
 * task turns New while any altar is in the Show state. It becomes Done once every altar has moved
 * past Show or is HideObject, and otherwise drops back to None when no altar shows. Clicking the
 * cell steps the camera through the altars in Show.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskLogicAllResidents : TaskLogicBase
{
    List<AltarBuilding> mAllCharacters;
    List<AltarBuilding> mCharacters;
    /// <summary>
    /// Process sets this to -1, so the first click targets index 0.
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
        mAllCharacters = FindObjectsOfType<AltarBuilding>().ToList();
    }
    
    void FindActiveCharacters()
    {
        mCharacters = mAllCharacters.FindAll(obj => obj.State == (int)AltarState.Show);
    }
    
    IEnumerator ProcessCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            // Polling pauses while the cell created by the task list exists.
            if (mTaskCell)
            {
                continue;
            }
            
            if (State == TasksAssistant.TaskStates.None)
            {
                FindActiveCharacters();
                if (mCharacters.Count > 0)
                {
                    State = TasksAssistant.TaskStates.New;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
            
            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                // This finished check must come before the Show count. Once every altar is
                // finished, none is in Show, so checking Show first would send the task back to
                // None instead of Done.
                var doneCharacters = mAllCharacters.FindAll(obj => obj.State > (int)AltarState.Show || obj.State == (int)AltarState.HideObject);
                if (doneCharacters.Count == mAllCharacters.Count)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                    // Done is final: the coroutine ends and this task is no longer polled.
                    yield break;
                }
                
                FindActiveCharacters();
                if (mCharacters.Count == 0)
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
        
        // Wraps over the altars from the latest poll: with 2 altars, successive clicks pick 0, 1,
        // 0.
        if (++mCurrentIndex >= mCharacters.Count)
        {
            mCurrentIndex = 0;
        }

        AltarBuilding target = mCharacters[mCurrentIndex];
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        LevelMap.main.GoToTarget(target.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(target.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
