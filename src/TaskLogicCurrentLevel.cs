/*
 * Tracks the player's current level. Once per second, the task turns New while that level's Stage
 * is 0 and returns to None once the Stage rises above 0, so it is never Done. The cell shows the
 * level number, and clicking toggles this task: an active task hides itself, otherwise the camera
 * goes to the level's button on the base path and highlights it.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class TaskLogicCurrentLevel : TaskLogicBase
{
    public override void Process()
    {
        // No lookup is needed, so polling starts unconditionally; CancelWith ends it with this
        // object.
        Timing.RunCoroutine(ProcessCoroutine().CancelWith(gameObject));
    }

    private IEnumerator<float> ProcessCoroutine()
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(1f);
            // Polling pauses while the cell created by the task list exists.
            if (mTaskCell)
            {
                continue;
            }
            
            // current_level is converted with GetLevelId before indexing the profile's levels
            // collection.
            int currentLevel = Level.GetLevelId(0, ProfileAssistant.main.local_profile.current_level);
            if (State == TasksAssistant.TaskStates.None && ProfileAssistant.main.local_profile.levels[currentLevel].Stage == 0)
            {
                State = TasksAssistant.TaskStates.New;
                TasksAssistant.main.ChangeTaskState(Params.Id, State);
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                if (ProfileAssistant.main.local_profile.levels[currentLevel].Stage > 0)
                {
                    State = TasksAssistant.TaskStates.None;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
        }
    }
    
    //button task toggle
    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();

        var currentLevel = ProfileAssistant.main.local_profile.current_level;
        var tmp = TaskCell.transform.FindDeepChild("Title").GetComponent<TMPro.TextMeshProUGUI>();
        var text = Title.GetText();
        // The same current_level value fills {0} in the title and the separate LevelCounter text.
        tmp.text = string.Format(text, currentLevel);

        tmp = TaskCell.transform.FindDeepChild("LevelCounter").GetComponent<TMPro.TextMeshProUGUI>();
        tmp.text = currentLevel.ToString();
    }
    
    protected override void OnClick()
    {
        Debug.Log("TaskLogicCurrentLevel OnClick");
        // A second click on the active task deactivates it and removes the task effect, returning
        // before base.OnClick, which would do nothing for an active task.
        if (this == TasksAssistant.main.activeTaskLogic)
        {
            Hide();
            TasksAssistant.main.HideTaskEffect();
            return;
        }
        
        base.OnClick();
        
        // Searches by path and the raw current_level number, not by the converted id used when
        // polling.
        var levelButton = LevelMap.main.levelButtons.Find(lb => lb.path == (int)PathMap.Base && lb.levelNumber == ProfileAssistant.main.local_profile.current_level);
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
        LevelMap.main.GoToTarget(levelButton.transform, -1f, tr =>
        {
            TasksAssistant.main.HighlightMapObject(levelButton.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }
}
