/*
 * Builds the task panel. Each time the panel is enabled, it blocks map camera control, clears the
 * new-task markers and creates one cell per task whose state is not None. Disabling the panel
 * restores camera control and destroys those cells.
 */
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class TaskList : MonoBehaviour
{
    public Transform ScrollArea;
    public GameObject TaskCellPrefab;

    private void Awake()
    {
        TasksAssistant.main.TaskListPanel = this;
    }

    void OnEnable()
    {
        ZXInteraction.ControlCameraEnabled = false;
        CreateItems();
    }

    void OnDisable()
    {
        ZXInteraction.ControlCameraEnabled = true;
        
        // Destroy is deferred to the end of the frame, so removing children while iterating the
        // transform does not disturb the loop.
        foreach (Transform item in ScrollArea)
        {
            Destroy(item.gameObject);
        }
    }

    private void CreateItems()
    {
        TasksAssistant.main.ResetNewTasks();
        var tasks = TasksAssistant.main.TaskLogicList.FindAll(t => t.State != TasksAssistant.TaskStates.None);
        foreach (var task in tasks)
        {
            var newObj = Instantiate (TaskCellPrefab, Vector3.zero, Quaternion.identity, ScrollArea);
            var rect = newObj.GetComponent<RectTransform>();

            newObj.transform.localRotation = Quaternion.identity;
            rect.localScale = Vector3.one;

            var imageHolder = newObj.transform.FindDeepChild("ImageContainer");
            if (imageHolder)
            {
                var assets = Instantiate (task.ImagePrefab, imageHolder);
                var assetRect = assets.GetComponent<RectTransform>();
                // Offsets are read right after instantiation and written back after the position
                // reset, because setting localPosition on a RectTransform shifts its offsets.
                var offsetMin = assetRect.offsetMin;
                var offsetMax = assetRect.offsetMax;
                
                assets.transform.localScale = Vector3.one;
                assets.transform.localPosition = Vector3.zero;
                assetRect.offsetMin = offsetMin;
                assetRect.offsetMax = offsetMax;
                
                assets.GetComponent<Image>().sprite = task.Image;
            }

            // The TaskCell setter calls UpdateTaskCell, which adds the click listener and lets the
            // task fill in its own cell text.
            task.TaskCell = newObj;
        }
    }
}
