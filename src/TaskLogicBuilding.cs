/*
 * Watches one Building found by name under the current location. Every half second, the task turns
 * New when the building's State reaches 4. It turns Done and stops polling on 3 or -1. The cell
 * title embeds the building's popup title, and clicking zooms and pans to the building, then
 * highlights it.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class TaskLogicBuilding : TaskLogicBase
{
    protected Building mBuilding;
    
    public override void Process()
    {
        FindBuilding();
        if (mBuilding)
        {
            // CancelWith ties the MEC coroutine to this object, so the coroutine ends along with
            // it.
            Timing.RunCoroutine(ProcessCoroutine().CancelWith(gameObject));
        }
        else
        {
            // With no building to watch, the task object removes itself.
            Destroy(gameObject);
        }
    }
    
    protected void FindBuilding()
    {
        // param[0] is the child name searched for under the current location's transform.
        var tr = LevelMap.main.CurrentLocation.transform.FindDeepChild(Params.param[0], false);
        if (tr)
        {
            mBuilding = tr.GetComponent<Building>();
        }
        else
        {
            Debug.LogFormat("Task Building \"{0}\" не найден. Проверьте имя здания в списке заданий", Params.param[0]);
        }
    }

    private IEnumerator<float> ProcessCoroutine()
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(0.5f);
            
            // Polling pauses while the cell created by the task list exists.
            if (mTaskCell)
            {
                continue;
            }
            
            if (State == TasksAssistant.TaskStates.None && mBuilding.State == 4)
            {
                State = TasksAssistant.TaskStates.New;
                TasksAssistant.main.ChangeTaskState(Params.Id, State);
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                if (mBuilding.State == 3 || mBuilding.State == -1)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                    yield break;
                }
            }
        }
    }

    //button task toggle
    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();
        
        var tmp = TaskCell.transform.FindDeepChild("Title").GetComponent<TMPro.TextMeshProUGUI>();
        var text = Title.GetText();
        // {0} in the localized title receives the building's popup title.
        tmp.text = string.Format(text, mBuilding.PopupTitle.GetText());
    }
    
    protected override void OnClick()
    {
        base.OnClick();
        
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        // The highlight runs in the callback once the camera reaches the building, after
        // base.OnClick has already made this task active.
        LevelMap.main.GoToTarget(mBuilding.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(mBuilding.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
