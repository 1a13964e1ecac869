/*
 * Builds the collection screen each time it is enabled. It reads the current location's set
 * definitions and creates one panel per set, with one card per building in that set. Each panel
 * then picks its own chest state, and the panels are reordered so claimable sets come first and
 * claimed sets last. It also clears the chest notification and saves collections on the device;
 * disabling destroys every created panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class CollectionChestController : MonoBehaviour
{

    /// <summary>
    /// Attribute key used both to find a set's buildings by set name and to set up each card.
    /// </summary>
    public static string CollectionKey = "CollectionChest";

    [HideInInspector]
    public CollectionChestGroupInfo[] Groups;

    public GameObject GroupItemPrefab;
    public GameObject CardPrefab;

    public Transform ParentForGroups;

    private void OnEnable()
    {
        // Removes any panels left under the parent so a rebuild does not duplicate sets.
        DestroyCollectionItems();

        Groups = LevelMap.main.CurrentLocation.GetComponent<CollectionChestMap>().groups;

        CreateContent();

        ClearNotificationCounter(NotificationCounterNames.CollectionsChest);

        UserProfileUtils.WriteProfileCollectionsOnDevice(true);
    }

    private void OnDisable()
    {
        DestroyCollectionItems();
    }

    private void DestroyCollectionItems()  {

        foreach (Transform child in ParentForGroups)  {

            Destroy(child.gameObject);
        }
    }

    public void CreateContent()
    {

        // Parallel to Groups: index i holds the chest state and the panel object of Groups[i],
        // which the reorder pass below relies on.
        List<CollectionGroupState> groupStates = new List<CollectionGroupState>();
        List<GameObject> groupPanels = new List<GameObject>();
        foreach (CollectionChestGroupInfo group in Groups)
        {
            List<Building> groupList = Building.GetBuildingListByAttributeName(CollectionKey, group.GroupName);

            GameObject newItem = Instantiate(GroupItemPrefab, Vector3.zero, Quaternion.identity, ParentForGroups);
            groupPanels.Add(newItem);
            CollectionChestGroup chestGr = newItem.GetComponent<CollectionChestGroup>();
            chestGr.Info = group;
            chestGr.ColorizedBack.color = group.BackColor;
            chestGr.ColorizedBack.sprite = group.BackSprite;
            Transform cardParent = chestGr.ParentForCards;

            // A set counts as locked if any one of its cards is Locked; a set with no buildings
            // stays unlocked, so its chest can open.
            bool isGroupLocked = false;
            foreach (Building item in groupList)
            {
                BuildingType bType = item.GetBuildTypeByKey(CollectionKey);

                CollectionItemCardState state = CollectionsPageController.GetCollectionState(item);

                CreateCollectionItem(cardParent, item, state);

                if (state == CollectionItemCardState.Locked)
                {
                    isGroupLocked = true;
                }
            }

            CollectionGroupState chestGrState = chestGr.ShowChest(isGroupLocked, group.GroupName);

            groupStates.Add(chestGrState);
        }

        // Done panels move to the end and Unlocked panels to the front, while Locked panels keep
        // their relative order. For example, A Locked, B Unlocked, C Done becomes B, A, C; two
        // Unlocked sets U1, U2 end up as U2, U1.
        int index = 0;
        foreach (CollectionChestGroupInfo group in Groups)
        {

            var state = groupStates[index];

            GameObject groupPanel = groupPanels[index];

            switch (state)
            {
                case CollectionGroupState.Done:
                    groupPanel.transform.SetSiblingIndex(groupPanel.transform.parent.childCount - 1);
                break;

                case CollectionGroupState.Unlocked:
                    groupPanel.transform.SetSiblingIndex(0);
                break;
            }
            index++;
        }
    }

    private void CreateCollectionItem(Transform gridTransform, Building baseObj, CollectionItemCardState state)  {

        // Only logs; the null building is still passed on to the card.
        if (baseObj == null) Debug.Log("CreateCollectionItem>> baseObj NULL!!!!!!!!!!!!!");

        GameObject newItem = Instantiate(CardPrefab, Vector3.zero, Quaternion.identity, gridTransform);

        CollectionOnPageItem cardItem = newItem.GetComponent<CollectionOnPageItem>();
        cardItem.Create(CollectionKey, baseObj, state);
        cardItem.CheckCardState(CollectionKey);
    }

    /// <summary>
    /// Only a counter of exactly 1 is reset, to -1, followed by saving element states and
    /// refreshing every counter display; any other value is left as it is.
    /// </summary>
    public static void ClearNotificationCounter(NotificationCounterNames notifName)
    {
        int counter = ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName];
        if (counter == 1)
        {
            ProfileAssistant.main.local_profile.WorldNotificationCounters[notifName] = -1;

            UserProfileUtils.WriteElementStates(true);

            NotificationCounter.RefreshAll();
        }
    }
}
