/*
 * Drives one set's panel, showing its chest as closed, opened with a claim button, or completed.
 * The choice depends on whether any card is locked and on the set's saved state in the player
 * profile. Claiming marks the saved state Done, adds each reward's count to the profile, fills the
 * award popup for this set, clears the chest notification, redraws the chest and saves. ShowChest
 * must run before ClaimBtnPressed, because it loads mData.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionChestGroup : MonoBehaviour
{
    public Transform ParentForCards;

    public Image ColorizedBack;

    public GameObject ChestClosed;
    public GameObject ChestOpened;
    public GameObject ChestCompleted;

    public GameObject ClaimButton;

    [HideInInspector]
    public CollectionChestGroupInfo Info;

    /// <summary>
    /// Loaded from the profile by ShowChest and updated by ClaimBtnPressed.
    /// </summary>
    private CollectionChestGroupData mData;

    /// <summary>
    /// Hides every chest until ShowChest activates the right one.
    /// </summary>
    public void OnEnable()  {
        ChestClosed.SetActive(false);
        ChestOpened.SetActive(false);
        ChestCompleted.SetActive(false);
    }

    public void ClaimBtnPressed()
    {
        mData.State = CollectionGroupState.Done;

        foreach (InventoryPrefabItemInfo item in Info.RewardItems)
        {
            ProfileAssistant.main.local_profile[item.ItemID] += item.Count;
        }
        ProfileAssistant.main.SaveUserInventory();

        UIAssistant.main.ShowPage("win_MixAwardCollection");

        // Looks up the popup panel by name after showing it, so the panel can be given this set's
        // name.
        CPanel page = UIAssistant.main.panels.Find((x) => x.name == "win_MixAwardCollection");
        MixAwardPopupCollection pop = page.GetComponent<MixAwardPopupCollection>();
        if (pop) 
        {
            pop.CurrGroupName = Info.GroupName;
            pop.UpdateContent();
        }

        CollectionChestController.ClearNotificationCounter(NotificationCounterNames.CollectionsChest);

        // With locked false and the state now Done, this shows the completed chest and hides the
        // claim button.
        ShowChest(false, Info.GroupName);

        UserProfileUtils.WriteProfileCollectionsOnDevice(true);
    }

    public CollectionGroupState ShowChest(bool locked, string groupName)  {

        // If locked is true, the result is Locked whatever is saved. Otherwise a saved Done stays
        // Done, and a saved Locked or Unlocked both give Unlocked. The saved state itself is not
        // changed here.
        CollectionGroupState state = CollectionGroupState.Locked;
        mData = ProfileAssistant.main.local_profile.collectionChestGroups[groupName];

        if (!locked && mData.State == CollectionGroupState.Done)
        {
            state = CollectionGroupState.Done;
        }
        if (!locked && mData.State == CollectionGroupState.Unlocked)
        {
            state = CollectionGroupState.Unlocked;
        }
        if (!locked && mData.State == CollectionGroupState.Locked)
        {
            state = CollectionGroupState.Unlocked;
        }

        switch (state)
        {
            case CollectionGroupState.Locked:
                ChestClosed.SetActive(true);
                ChestOpened.SetActive(false);
                ChestCompleted.SetActive(false);
                ClaimButton.SetActive(false);
            break;

            case CollectionGroupState.Unlocked:
                ChestClosed.SetActive(false);
                ChestOpened.SetActive(true);
                ChestCompleted.SetActive(false);
                ClaimButton.SetActive(true);
            break;

            case CollectionGroupState.Done:
                ChestClosed.SetActive(false);
                ChestOpened.SetActive(false);
                ChestCompleted.SetActive(true);
                ClaimButton.SetActive(false);
            break;
        }

        return state;
    }
}
