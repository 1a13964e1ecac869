/*
 * Base for map tasks. A task starts its own Process when enabled with parameters. The task list
 * hands it a UI cell through TaskCell, which hooks the cell's button to OnClick. Clicks keep at
 * most one task active through TasksAssistant, playing activate and deactivate clips on the cells.
 * Subclasses fill in text, and SetProgressRoutine sizes a progress bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class TaskLogicBase : MonoBehaviour
{
    public TaskTypes TaskType;
    public LocalizedField Title;
    public GameObject ImagePrefab;
    public Sprite Image;

    [HideInInspector]
    public TaskParameters Params;
    [HideInInspector]
    public TasksAssistant.TaskStates State;
    protected GameObject mTaskCell;

    public GameObject TaskCell
    {
        set
        {
            mTaskCell = value;
            // Every assignment adds another listener to the given cell's button, so each new cell
            // gets exactly one listener.
            UpdateTaskCell();
        }
        get { return mTaskCell; }
    }

    void OnEnable()
    {
        // Process runs only when Params is set with a nonzero Id, and again on every later enable.
        // Params must therefore be assigned before the object becomes active.
        if (Params != null && Params.Id != 0)
        {
            Process();
        }
    }

    void Start()
    {
        
    }

    public abstract void Process();

    protected virtual void UpdateTaskCell()
    {
        var btn = TaskCell.GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    protected virtual void OnClick()
    {
        // Hides whichever task was active before showing this one; clicking the task that is
        // already active does nothing here.
        if (this != TasksAssistant.main.activeTaskLogic)
        {
            if (TasksAssistant.main.activeTaskLogic != null)
            {
                TasksAssistant.main.activeTaskLogic.Hide();
            }
            Show();
        }
    }

    public virtual void Show()
    {
        Debug.Log("TaskLogicBase: Show");
        TasksAssistant.main.activeTaskLogic = this;
        var anim = TaskCell.transform.GetComponent<Animation>();
        anim.Play("TaskActivate");
    }
    
    public virtual void Hide()
    {
        Debug.Log("TaskLogicBase: Hide");
        TasksAssistant.main.activeTaskLogic = null;
        var anim = TaskCell.transform.GetComponent<Animation>();
        anim.Play("TaskDeactivate");
    }

    protected IEnumerator SetProgressRoutine(int maxCount, int progressCount)
    {
        // Waits until the end of the frame before reading the bar's rect width.
        yield return new WaitForEndOfFrame();
        
        var progressRect = TaskCell.transform.FindDeepChild("Progress").GetComponent<RectTransform>();
        progressRect.gameObject.SetActive(true);
        var lvlCount = maxCount;
        // progressCount is the number left, so this is the number done. For example, width 300,
        // max 10 and 4 left give 6 done and a level width of 30, so offsetX = -(300 - 180) = -120.
        var progressLevels = lvlCount - progressCount;
        var levelWidth = progressRect.rect.width / lvlCount;
        var offsetX = -(progressRect.rect.width - levelWidth * progressLevels);
        progressRect.offsetMax = new Vector2(offsetX, 0);
    }
}
