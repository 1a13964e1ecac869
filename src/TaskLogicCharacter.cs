/*
 * Reuses the building task's lookup, title and camera navigation with its own state thresholds.
 * The task turns New when the building's State is 1, and Done on 4 or -1, after which polling
 * ends.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class TaskLogicCharacter : TaskLogicBuilding
{
    /// <summary>
    /// Overridden because the base coroutine is private; without this, the base thresholds would
    /// drive the task.
    /// </summary>
    public override void Process()
    {
        FindBuilding();
        if (mBuilding)
        {
            Timing.RunCoroutine(ProcessCoroutine().CancelWith(gameObject));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private IEnumerator<float> ProcessCoroutine()
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(0.5f);
            if (mTaskCell)
            {
                continue;
            }
            
            if (State == TasksAssistant.TaskStates.None && mBuilding.State == 1)
            {
                State = TasksAssistant.TaskStates.New;
                TasksAssistant.main.ChangeTaskState(Params.Id, State);
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                if (mBuilding.State == 4 || mBuilding.State == -1)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                    yield break;
                }
            }
        }
    }
}
