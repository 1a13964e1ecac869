/*
 * Tracks a task over an inclusive range of main-path level numbers, which it reads once from
 * Params.param. A coroutine polls every half second. It marks the task New once last_open_level
 * reaches the first remaining level, and Done once no level in range is left with Stage below 3.
 * The cached list of remaining buttons drives the progress bar and the clicks that move the map
 * camera from level to level.
 */
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class TaskLogicLevelsCoins : TaskLogicBase
{
    protected int mLevelStart = -1;
    protected int mLevelEnd;

    protected List<LevelButton> mLevelButtons;

    public TaskLogicLevelsCoins() : base() { }

    public override void Process()
    {
        ParseLevels();

        // Starts at -1 so the first click selects index 0.
        mCurrentIndex = -1;

        StartCoroutine(ProcessCoroutine());
    }

    IEnumerator ProcessCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (mTaskCell)
            {
                continue;
            }

            int lastLevel = ProfileAssistant.main.local_profile.last_open_level;
            // E.g. if the first remaining button is level 5, a last_open_level of 5 makes the task
            // New.
            if (State == TasksAssistant.TaskStates.None && mLevelButtons.Count > 0 && lastLevel >= mLevelButtons[0].levelNumber)
            {
                State = TasksAssistant.TaskStates.New;
                TasksAssistant.main.ChangeTaskState(Params.Id, State);
            }

            if (State == TasksAssistant.TaskStates.New || State == TasksAssistant.TaskStates.Progress)
            {
                // Rebuilt each tick so that levels cleared since the last check drop out.
                ParseLevels();

                if (mLevelButtons.Count == 0)
                {
                    State = TasksAssistant.TaskStates.Done;
                    TasksAssistant.main.ChangeTaskState(Params.Id, State);
                }
            }
        }
    }

    void ParseLevels()
    {
        if (mLevelStart == -1)
        {
            int levelStart = 1;
            int levelEnd = 2;

            int parsed;
            if (int.TryParse(Params.param[0], out parsed))
            {
                levelStart = parsed;
            }

            if (int.TryParse(Params.param[1], out parsed))
            {
                levelEnd = parsed;
            }

            mLevelStart = levelStart;
            mLevelEnd = levelEnd;
        }

        mLevelButtons = new List<LevelButton>();

        // Levels whose saved Stage is 3 or more no longer count against the task.
        var levels = LevelMap.main.levelButtons

            .FindAll(lb => lb.path == (int)PathMap.Base
                && lb.levelNumber >= mLevelStart
                && lb.levelNumber <= mLevelEnd
                && ProfileAssistant.main.local_profile.levels[lb.level].Stage < 3);
        if (levels != null)
        {
            mLevelButtons.AddRange(levels);
        }
    }

    protected override void UpdateTaskCell()
    {
        base.UpdateTaskCell();

        int currentLevel = ProfileAssistant.main.local_profile.current_level;

        var lbl = TaskCell.transform.FindDeepChild("Title", true).GetComponent<TextMeshProUGUI>();
        string s = Title.GetText();
        lbl.text = String.Format(s, mLevelStart, mLevelEnd);

        // Passes the range size and the remaining count; e.g. levels 5 to 10 with two left gives 6
        // and 2.
        StartCoroutine(SetProgressRoutine(mLevelEnd - mLevelStart + 1, mLevelButtons.Count));
    }

    protected int mCurrentIndex;

    protected override void OnClick()
    {
        base.OnClick();

        // Each click moves to the next remaining level, wrapping to the first after the last.
        mCurrentIndex++;
        if (mCurrentIndex >= mLevelButtons.Count)
        {
            mCurrentIndex = 0;
        }

        LevelButton button = mLevelButtons[mCurrentIndex];
        LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle, null, -1);
        LevelMap.main.GoToTarget(button.transform, -1, (Transform tr) =>
        {
            TasksAssistant.main.HighlightMapObject(button.gameObject);
        }, false, TasksAssistant.main.GetScreenOffsetX());
    }

    public override void Hide()
    {
        LevelMap.main.DisableMovingToTarget();

        base.Hide();
        // Lets the next click after reopening start from the first remaining level again.
        mCurrentIndex = -1;
    }
}
