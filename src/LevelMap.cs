/*
 * The world map that is loaded: its level buttons and buildings, and the map camera that pans and
 * zooms to them. A tap on the map (while interaction is on) clicks the level button or building
 * under it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelMap : MonoBehaviour
{
    public static LevelMap main;

    public Camera mapCamera;
    public float ZoomMiddle = 5f;
    /// <summary>
    /// How far the camera moves in a second when no time is given.
    /// </summary>
    public float cameraSpeed = 20f;

    [NonSerialized]
    public List<LevelButton> levelButtons = new List<LevelButton>();
    [NonSerialized]
    public List<Building> mapBuildings = new List<Building>();

    Coroutine moving;

    /// <summary>
    /// Raised with the target when the camera has arrived at it.
    /// </summary>
    public event Action<Transform> OnMoveFinishEvent;

    public LevelMap CurrentLocation
    {
        get
        {
            return this;
        }
    }

    void Awake()
    {
        main = this;
        levelButtons = GetComponentsInChildren<LevelButton>(true).ToList();
        mapBuildings = GetComponentsInChildren<Building>(true).ToList();
    }

    void Start()
    {
        foreach (Building building in mapBuildings)
            building.Initialize();
        foreach (LevelButton button in levelButtons)
            button.Initialize();
        TasksAssistant.main.ClearTasks();
        TasksAssistant.main.CreateTasks();
        StartWaitingEvents();
        AchievAssistant.main.CreateAndCheckAchievsForWorldById(ProfileAssistant.main.local_profile.CurrentMap);
    }

    /// <summary>
    /// Back on the map (LevelList.ShowPage with checkBuildingStates): the buildings look at the
    /// levels again, and the map events that wait for the map start.
    /// </summary>
    void OnEnable()
    {
        if (!LevelList.CheckBuildingStates || main != this)
            return;
        LevelList.CheckBuildingStates = false;
        CheckStateForAllBuildings();
        StartWaitingEvents();
    }

    void StartWaitingEvents()
    {
        if (MapEventAssistant.main.CurrentEvent == MapEventNames.None)
            MapEventAssistant.main.NextEvent();
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0) && ZXInteraction.IsEnabled)
            ProcessClick(mapCamera.ScreenToWorldPoint(Input.mousePosition));
    }

    /// <summary>
    /// Clicks the level button or building whose collider holds the point.
    /// </summary>
    public void ProcessClick(Vector2 point)
    {
        Collider2D hit = GetComponentsInChildren<Collider2D>().FirstOrDefault(x => x.enabled && x.OverlapPoint(point));
        if (hit)
            TryClickOnElement(hit.transform, target => target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
    }

    /// <summary>
    /// Clicks an element of the map; while a map tutorial plays, only the element it allows, and
    /// through the tutorial.
    /// </summary>
    public void TryClickOnElement(Transform element, Action<Transform> click)
    {
        if (!MapCutScene.isPlaying)
            click(element);
        else if (MapCutScene.main.CanClickMapObj(element.gameObject))
            MapCutScene.main.ElementClicked(element, click);
    }

    /// <summary>
    /// True when the time of a temporarily opened world is up; the world picker then opens.
    /// </summary>
    public bool TimeTravelFinished()
    {
        if (!SelectMap.CheckTravelFinish())
            return false;
        UIAssistant.main.ShowPage("SelectMap");
        return true;
    }

    public Vector2 TranslateFromMapToFieldCamera(Transform target)
    {
        return SessionAssistant.main.FieldCamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(target.position));
    }

    public void CheckStateForAllBuildings()
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        Building.CheckAllBuildingStates(profile.current_level, profile.last_open_level);
    }

    /// <summary>
    /// Lets go of the map before it is destroyed, and of its tasks, which read its level buttons.
    /// </summary>
    public void DestroyContent()
    {
        DisableMovingToTarget();
        TasksAssistant.main.ClearTasks();
        if (main == this)
            main = null;
    }

    /// <summary>
    /// Pans the camera to the target over time seconds (-1: at cameraSpeed), then calls callback
    /// with the target. customTarget goes to the target itself; offsets shift the end point.
    /// </summary>
    public void GoToTarget(Transform target, float time = -1f, Action<Transform> callback = null, bool customTarget = false, float offsetX = 0f, float offsetY = 0f)
    {
        DisableMovingToTarget();
        Vector3 end = target.position + new Vector3(offsetX, offsetY, 0f);
        end.z = mapCamera.transform.position.z;
        if (time < 0)
            time = Vector3.Distance(mapCamera.transform.position, end) / cameraSpeed;
        moving = StartCoroutine(Move(mapCamera.transform, end, time, () =>
        {
            if (callback != null)
                callback(target);
            if (OnMoveFinishEvent != null)
                OnMoveFinishEvent(target);
        }));
    }

    public void DisableMovingToTarget()
    {
        if (moving != null)
            StopCoroutine(moving);
        moving = null;
    }

    /// <summary>
    /// Zooms the camera to the size over time seconds (-1: at once), then calls callback.
    /// </summary>
    public void ZoomToValue(float size, Action callback = null, float time = -1f)
    {
        StartCoroutine(Zoom(size, Mathf.Max(0f, time), callback));
    }

    /// <summary>
    /// Shows the map tutorial that the first level's button holds, if it is still to be shown.
    /// </summary>
    public void TryShowFirstLevelTutorial()
    {
        LevelButton first = levelButtons.Find(x => x.path == 0 && x.levelNumber == 1);
        if (first)
            TryShowBeforeLevelTutorial(first.transform);
    }

    /// <summary>
    /// Shows the map tutorial that a level button holds, if it is still to be shown.
    /// </summary>
    public void TryShowBeforeLevelTutorial(Transform levelButton)
    {
        CallMapTutorial tutorial = levelButton.GetComponent<CallMapTutorial>();
        if (tutorial && tutorial.CanShowTutorial())
            tutorial.OpenMapObjTutorial();
    }

    IEnumerator Move(Transform mover, Vector3 end, float time, Action done)
    {
        Vector3 start = mover.position;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            mover.position = Vector3.Lerp(start, end, t / time);
            yield return null;
        }
        mover.position = end;
        moving = null;
        done();
    }

    IEnumerator Zoom(float size, float time, Action callback)
    {
        float start = mapCamera.orthographicSize;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            mapCamera.orthographicSize = Mathf.Lerp(start, size, t / time);
            yield return null;
        }
        mapCamera.orthographicSize = size;
        if (callback != null)
            callback();
    }

    /// <summary>
    /// The field's background on this map's levels that name none.
    /// </summary>
    public GameObject background;
}
