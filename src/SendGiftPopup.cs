/*
 * Lists the player's friends as selectable cells each time the popup is enabled. Send then gifts
 * itemInfo to every selected friend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SendGiftPopup : MonoBehaviour
{
    public ToggledUserCell UserCellPrefab;

    public InventoryItemInfo itemInfo;

    private readonly List<ToggledUserCell> mUserCells = new List<ToggledUserCell>();

    void OnEnable()
    {
        // The previous cells are destroyed below, so the list is emptied first. Otherwise Send
        // would still read those destroyed cells.
        mUserCells.Clear();

        var friends = ProfileAssistant.main.GetUserFriends();
        var area = transform.FindDeepChild("Area", false);
        if (area)
        {
            foreach (Transform item in area)
            {
                Destroy(item.gameObject);
            }

            foreach (var friend in friends)
            {
                var instance = Instantiate(UserCellPrefab, area);
                instance.transform.localScale = Vector3.one;
                instance.Init(friend);

                mUserCells.Add(instance);
            }
        }
    }


    public void Send()
    {
        //no more sends while animation
        if (CPanel.uiAnimation > 0) return;

        // Each send passes a null callback, so its result is not checked, and the popups close
        // right away.
        var cells = mUserCells.FindAll(x => x.IsSelected);
        foreach (var toggledUserCell in cells)
        {
            Online.main.TrySendGiftToFriend(toggledUserCell.Avatar.facebookUserID, itemInfo.ItemID, null);
        }

        GiftAssistant.CloseRewardPopups(false);
    }
}
