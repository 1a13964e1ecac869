/*
 * Fills the collection tabs (characters, buildings, obstacles) with cards built from buildings
 * that carry the "CollectionCommon" attribute, one card for each distinct attribute name. The tab
 * system's Prepare handlers rebuild a tab's grid; the Show handlers clear its notification badge
 * and make every card check its saved state. All cards are destroyed when the component is
 * disabled, so each opening builds them again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[Serializable()]
public class PageActivity
{
    public GameObject pageGameObj;
    public bool isDefault;
    public bool isActive = true;
    public NotificationCounterNames NotifName;
}
public class CollectionsPageController : MonoBehaviour
{
    public GameObject CollectionsCommonParamsObject;

    public GameObject buttonsParent;
    public GameObject ItemPrefab;

    [HideInInspector]
    public int mCurrTab;

    /// <summary>
    /// Static and so shared by all instances; it is the attribute key used for building lookups and
    /// also the profile dictionary that CheckCardState reads.
    /// </summary>
    public static string CollectionKey = "CollectionCommon";
    public string buttonSound = "UIButton";

    void Awake()
    {
    }

    private void Init()
    {

    }

    void OnEnable()
    {
        Debug.Log("CollectionsPageController>> OnEnable");
    }

    void OnDisable()
    {
        DestroyCollectionItems();
    }

    /// <summary>
    /// With no grid given, it clears every GridLayoutGroup under this object, including inactive
    /// ones. Unity's Destroy takes effect at the end of the frame, so old children stay until then.
    /// </summary>
    private void DestroyCollectionItems(Transform gridTransform = null)
    {
        if (gridTransform == null)
        {
            var tooglePanels = GetComponentsInChildren<GridLayoutGroup>(true);
            foreach (var panel in tooglePanels)
            {
                foreach (Transform child in panel.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        else
        {
            foreach (Transform child in gridTransform)
            {
                Destroy(child.gameObject);
            }
        }



    }

    /// <summary>
    /// Show handlers already clear the same counter; the second call does nothing because the
    /// counter is then -1, not 1.
    /// </summary>
    private void ChangePage(TabPage page)
    {
        ClearNotificationCounter(page.NotificationName);
        foreach (var item in page.GetComponentsInChildren<CollectionOnPageItem>())
        {
            if(item)
            {
                item.CheckCardState(CollectionKey);
            }
        }


    }

    /// <summary>
    /// Keys buildings by their collection attribute name. The first building with a name wins
    /// unless a later one is unlocked. Example: A locked, B unlocked, C locked under one name
    /// leaves B.
    /// </summary>
    private Dictionary<string, Building> CreateUniqueItems(List<Building> buildings)
    {
        var uniqueItems = new Dictionary<string, Building>();
        foreach (var character in buildings)
        {
            Building existBuilding;
            var spriteName = character.GetAttributeName(CollectionKey);
            if (uniqueItems.TryGetValue(spriteName, out existBuilding) == false)
            {
                uniqueItems.Add(spriteName, character);
                Debug.LogFormat("character.BuildingCollectionNameProp {0}", spriteName);
            }
            else
            {
                var currStatus = GetCollectionState(character);
                if (currStatus == CollectionItemCardState.Unlocked)
                {
                    uniqueItems[spriteName] = character;
                }
            }
        }

        return uniqueItems;
    }

    /// <summary>
    /// The grid is emptied even when the tab's notification name matches no case, leaving that tab
    /// empty.
    /// </summary>
    private void CreateContent(TabPage page)
    {
        var tooglePanel = page.GetComponentInChildren<GridLayoutGroup>().transform;
        DestroyCollectionItems(tooglePanel);
        switch (page.NotificationName)
        {
            case NotificationCounterNames.CollectionsCharactersPanel:
                {
                    var characterList = Building.GetBuildingListByAttributeType(CollectionKey, BuildingType.Character);
                    var uniqueItems = CreateUniqueItems(characterList);
                    foreach (var character in uniqueItems.Values)
                    {
                        var state = GetCollectionState(character);
                        CreateCollectionItem(tooglePanel, character, state);
                    }
                    break;
                }


            case NotificationCounterNames.CollectionsBuildingsPanel:
                {
                    var buildinList = Building.GetBuildingListByAttributeType(CollectionKey, BuildingType.Building);
                    var uniqueItems = CreateUniqueItems(buildinList);
                    foreach (var building in uniqueItems.Values)
                    {
                        var state = GetCollectionState(building);
                        CreateCollectionItem(tooglePanel, building, state);
                    }
                    break;
                }

            case NotificationCounterNames.CollectionsObstaclesPanel:
                {
                    var obstacleList = Building.GetBuildingListByAttributeType(CollectionKey, BuildingType.Obstacle);
                    var uniqueItems = CreateUniqueItems(obstacleList);
                    foreach (var obstacle in uniqueItems.Values)
                    {
                        var state = GetCollectionState(obstacle);
                        CreateCollectionItem(tooglePanel, obstacle, state);
                    }
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// A card counts as unlocked exactly when the building's scenario is done.
    /// </summary>
    public static CollectionItemCardState GetCollectionState(Building building)
    {
        return building.IsBuildingScenarioDone() ? CollectionItemCardState.Unlocked : CollectionItemCardState.Locked;
    }

    private void CreateCollectionItem(Transform parentGrid, Building baseObj, CollectionItemCardState state)
    {
        if (baseObj == null)
        {
            Debug.Log("CreateCollectionItem>> baseObj NULL!!!!!!!!!!!!!");
        }
        // The card is spawned under the grid so that its layout positions it, then Create fills
        // it.
        var newItem = Instantiate(ItemPrefab, Vector3.zero, Quaternion.identity, parentGrid);

        var item = newItem.GetComponent<CollectionOnPageItem>();
        item.Create(CollectionKey, baseObj, state);
    }

    public void CharactersOnPrepare(TabPage page)
    {
        CreateContent(page);
    }

    public void CharactersOnShow(TabPage page)
    {
        Debug.Log("CollectionPageController CharactersOnShow");
        ClearNotificationCounter(NotificationCounterNames.CollectionsCharactersPanel);
        ChangePage(page);
    }

    public void BuildingsOnPrepare(TabPage page)
    {
        CreateContent(page);
    }

    public void BuildingsOnShow(TabPage page)
    {
        ClearNotificationCounter(NotificationCounterNames.CollectionsBuildingsPanel);
        ChangePage(page);
    }

    /// <summary>
    /// Deactivates the obstacles tab when no obstacle carries the collection attribute, so no empty
    /// tab is built.
    /// </summary>
    public void ObstaclesOnPrepare(TabPage page)
    {
        var obstacleList = Building.GetBuildingListByAttributeType(CollectionKey, BuildingType.Obstacle);
        if (obstacleList.Count > 0)
        {
            CreateContent(page);
        }
        else
        {
            page.Active = false;
        }
    }

    public void ObstaclesOnShow(TabPage page)
    {
        ClearNotificationCounter(NotificationCounterNames.CollectionsObstaclesPanel);
        ChangePage(page);
    }

    /// <summary>
    /// Only a counter equal to 1 is reset, to -1; after that the element states are saved and the
    /// badges refresh. Any other value is left alone.
    /// </summary>
    private void ClearNotificationCounter(NotificationCounterNames notifName)
    {
        var notifCounter = (int)ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName];
        if (notifCounter == 1)
        {
            ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName] = -1;
            UserProfileUtils.WriteElementStates(true);
            UpdateNotificationCounters();
        }
    }

    private void UpdateNotificationCounters()
    {
        // Refreshes the badge components found under the tab buttons.
        var notifCountersComponents = buttonsParent.GetComponentsInChildren<WorldNotificationCounter>();
        foreach (var notif in notifCountersComponents)
        {
            notif.UpdateCounter();
        }
    }

    private void ChangePosition(int direction)
    {

    }
}
