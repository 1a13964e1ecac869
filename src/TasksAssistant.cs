/*
 * Runs the tasks of the current map. Task states are kept as a JSON list in PlayerPrefs, and
 * CreateTasks instantiates a logic object for each unfinished task of the current world from
 * inspector-set TaskParameters. Logic objects report back through ChangeTaskState, which saves at
 * once, refreshes the New counter badge and destroys a logic object once it is Done. One shared
 * highlight effect is moved across the map to the target a task points at. Awake sets main and
 * loads saved states, so it must run before any other call.
 */
using MEC;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// param holds type-specific strings; TaskLogicLevelsCoins reads the first two as level numbers.
/// </summary>
[Serializable]
public class TaskParameters
{
    public int World;
    public int Id;
    public TaskTypes TaskType;
    public GameObject LogicPrefab;
    public string[] param;
}

public class TasksAssistant : MonoBehaviour
{
    /// <summary>
    /// Saved as its int value, so member order is part of the stored format.
    /// </summary>
    public enum TaskStates
    {
        None,
        New,
        Progress,
        Done
    }

    public static TasksAssistant main;

    [Header("Panels")]
    public TaskList TaskListPanel;
    public TextMeshProUGUI CounterLabel;
    public List<TaskParameters> mTasks;

    [Header("Effects")]
    public TaskEffect taskEffectPrefab;
    TaskEffect taskEffect;

    public TaskLogicBase activeTaskLogic = null;

    List<TaskLogicBase> mTaskLogicList;

    List<TaskSaveData> mSavedTaks = new List<TaskSaveData>();

#region builds
    void Awake()
    {
        main = this;

        // One effect instance is reused for every highlight and starts hidden.
        taskEffect = Instantiate(taskEffectPrefab);
        taskEffect.GetComponent<SpriteAlpha>().Alpha = 0;
        taskEffect.gameObject.SetActive(false);

        LoadFromDevice();
    }

    #region savedata

    public void SaveToDevice()
    {
        string json = JsonConvert.SerializeObject(mSavedTaks);
        PlayerPrefs.SetString("SavedTasks", json);
    }

    public void LoadFromDevice()
    {
        string json = PlayerPrefs.GetString("SavedTasks");
        if (!String.IsNullOrEmpty(json))
        {
            mSavedTaks = JsonConvert.DeserializeObject<List<TaskSaveData>>(json);
        }
    }

    /// <summary>
    /// Never returns null: an unknown Id gets a new entry with State 0, None, which is stored on
    /// the next save.
    /// </summary>
    public TaskSaveData GetTaskData(int taskId)
    {
        var data = mSavedTaks.Find(saved => saved.Id == taskId);
        if (data == null)
        {
            data = new TaskSaveData() { Id = taskId };
            mSavedTaks.Add(data);
        }

        return data;
    }

    public TaskStates GetTaskState(int taskId)
    {
        var data = GetTaskData(taskId);
        return (TaskStates)data.State;
    }

    /// <summary>
    /// Saves on every change. Done also removes and destroys the task's logic object so its polling
    /// stops, which needs the mTaskLogicList built by CreateTasks.
    /// </summary>
    public void ChangeTaskState(int taskId, TaskStates state)
    {

        var data = mSavedTaks.Find(saved => saved.Id == taskId);
        if (data == null)
        {
            data = new TaskSaveData() { Id = taskId };
            mSavedTaks.Add(data);
        }

        data.State = (int)state;

        SaveToDevice();

        if (state == TaskStates.New)
        {
            ChangeNewTasksCounter();
        }

        if (state == TaskStates.Done)
        {
            var logic = mTaskLogicList.Find(t => t.Params.Id == taskId);
            if (logic)
            {
                mTaskLogicList.Remove(logic);
                Destroy(logic.gameObject);
            }

            ChangeNewTasksCounter();
        }
    }

    #endregion

    void ChangeNewTasksCounter()
    {
        // Only live logic objects are counted, so Done tasks and tasks of other worlds never show
        // in the badge.
        List<TaskLogicBase> newTasks = mTaskLogicList.FindAll(logic => logic.State == TaskStates.New);
        if (newTasks == null || newTasks.Count == 0)
        {
            CounterLabel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            CounterLabel.transform.parent.gameObject.SetActive(true);
            CounterLabel.text = newTasks.Count.ToString();
        }
    }

    /// <summary>
    /// Rebuilds the logic list under a child named Tasks, created if absent; Done tasks get no
    /// logic object.
    /// </summary>
    public void CreateTasks()
    {
        mTaskLogicList = new List<TaskLogicBase>();

        Transform tasksRoot = transform.Find("Tasks");
        if (!tasksRoot)
        {
            var root = new GameObject("Tasks");
            root.transform.parent = this.transform;
            tasksRoot = root.transform;
        }

        int world = ProfileAssistant.main.local_profile.CurrentMap;
        var myTasks = GetTasks(world);

        foreach (var taskParams in myTasks)
        {
            var prefab = taskParams.LogicPrefab.GetComponent<TaskLogicBase>();

            var data = main.GetTaskData(taskParams.Id);
            TaskStates state = (TaskStates)data.State;
            if (state != TaskStates.Done)
            {
                var logic = Instantiate(prefab, tasksRoot);
                // State and Params are set before Process, which parses Params and starts the
                // state polling.
                logic.State = state;
                logic.Params = taskParams;
                logic.Process();
                mTaskLogicList.Add(logic);
            }
        }

        // Persists the entries GetTaskData created for tasks seen for the first time.
        SaveToDevice();

        ChangeNewTasksCounter();
    }

    public void ClearTasks()
    {
        Transform tasksRoot = transform.Find("Tasks");
        if (tasksRoot)
        {
            // Removed at once, so a CreateTasks later in the same frame does not find the old
            // root.
            DestroyImmediate(tasksRoot.gameObject);
        }
    }

    public List<TaskLogicBase> TaskLogicList { get { return mTaskLogicList; } }
    #endregion

    #region TasksEditor

    public List<TaskParameters> GetTasks(int world)
    {
        if (mTasks == null) mTasks = new List<TaskParameters>();

        var tasks = mTasks.FindAll(prm => prm.World == world);
        if (tasks == null)
        {
            tasks = new List<TaskParameters>();
        }

        return tasks;
    }

    public int AddNewTask(int world, TaskTypes taskType, GameObject prefab)
    {
        int id = 1;

        if (mTasks.Count > 0)
        {
            // Ids are one above the maximum over all worlds; e.g. ids 1, 2 and 7 give 8.
            id = mTasks.Max(t => t.Id) + 1;
        }

        var param = new TaskParameters();
        param.Id = id;
        param.World = world;
        param.TaskType = taskType;
        param.LogicPrefab = prefab;

        mTasks.Add(param);

        return id;
    }

    public void RemoveTask(int id)
    {
        int index = mTasks.FindIndex(t => t.Id == id);
        if (index != -1)
        {
            mTasks.RemoveAt(index);
        }
    }

    public void RemoveTask(TaskParameters taskParam)
    {
        mTasks.Remove(taskParam);
    }
    #endregion

    #region ResetNewTasks
    /// <summary>
    /// Moves every New task to Progress in both logic and save data, so the badge then hides.
    /// </summary>
    public void ResetNewTasks()
    {
        var logicList = mTaskLogicList.FindAll(t => t.State == TaskStates.New);
        foreach (var task in logicList)
        {
            task.State = TaskStates.Progress;
            TaskSaveData data = GetTaskData(task.Params.Id);
            data.State = (int)task.State;
        }

        SaveToDevice();

        ChangeNewTasksCounter();
    }
    #endregion

    #region other

    /// <summary>
    /// Uses a PivotPoint child when one is found. The first call shows the effect in place with its
    /// show animation, and later calls glide it to the new target.
    /// </summary>
    public void HighlightMapObject(GameObject obj)
    {
        var pivotPoint = obj.transform.FindDeepChild("PivotPoint", true);
        if (!pivotPoint)
        {
            pivotPoint = obj.transform;
        }

        if (!taskEffect.gameObject.activeInHierarchy)
        {
            taskEffect.gameObject.SetActive(true);
            Vector2 newPos = LevelMap.main.TranslateFromMapToFieldCamera(pivotPoint);
            taskEffect.transform.position = newPos;
            Debug.Log("TaskAsistant: ShowTaskEffect");
            taskEffect.GetComponent<Animation>().Play("TaskEffectShow");
        }
        else
        {
            Debug.Log("TaskAsistant: MoveEffect");
            // Stops an earlier move so only one coroutine drives the effect.
            StopAllCoroutines();
            StartCoroutine(MoveEffectCoroutine(pivotPoint));
        }
    }

    Vector3 velocity = Vector3.zero;

    /// <summary>
    /// Smooths toward the target over about 0.1 s each frame, following it if the map moves, and
    /// ends once the squared speed falls below 0.1.
    /// </summary>
    IEnumerator MoveEffectCoroutine(Transform target)
    {
        while (true)
        {
            yield return 0;
            Vector2 newPos = LevelMap.main.TranslateFromMapToFieldCamera(target);
            taskEffect.transform.position = Vector3.SmoothDamp(taskEffect.transform.position, newPos, ref velocity, 0.1f);

            if (velocity.sqrMagnitude < 0.1f)
                break;
        }
    }

    public void HidePanel()
    {
        if (activeTaskLogic != null)
        {
            activeTaskLogic.Hide();

            main.HideTaskEffect();
        }
    }

    public void HideTaskEffect()
    {
        Debug.Log("TaskAsistant: HideTaskEffect");
        taskEffect.GetComponent<Animation>().Play("TaskEffectHide");
    }

    /// <summary>
    /// Returns minus a quarter of the task list Bg width over the screen width; e.g. an 800-wide Bg
    /// on a 1600-pixel screen gives -0.125.
    /// </summary>
    public float GetScreenOffsetX()
    {
        var bg = TaskListPanel.transform.Find("Bg").GetComponent<RectTransform>();
        float listWidth = bg.rect.width;
        float screenWidth = Screen.width;

        return -listWidth * 0.25f / screenWidth;
    }
    #endregion
}
