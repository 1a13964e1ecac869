/*
 * Shows one mail entry and carries out its action. Init fills the avatar and title from a
 * MailRequestData, and OkButtonPressed picks the action from RequestType: a Gift is received into
 * the profile, and a Wish sends the item to the friend who asked. When an action succeeds, the
 * request is deleted through MailController, the owning MailPage rebuilds its pages, and this
 * object is destroyed. MailPageScript must therefore be set before the button is pressed, which
 * MailPage.FillContent does.
 */
using TMPro;
using UnityEngine;

public enum MailRequestTypes
{
    Gift,
    Wish
}

public class MailRequest : MonoBehaviour
{
    [Tooltip("Тип запроса, Gift - подарок нам, Wish - у нас поппросили")]
    public MailRequestTypes RequestType;
    public InventoryItemInfo ItemId;
    public UserAvatarUI Avatar;
    public TextMeshProUGUI Title;

    [HideInInspector]
    public MailPage MailPageScript;

    private MailRequestData mData;

    public void Init(MailRequestData data)
    {
        this.mData = data;

        Avatar.facebookUserID = data.UserFBID;
        Avatar.Refresh();

        Title.text = data.UserFBName;
    }

    public void OkButtonPressed()
    {
        switch (RequestType)
        {
            case MailRequestTypes.Gift:
                TryReceiveGift();
                break;
            case MailRequestTypes.Wish:
                TrySendGift();
                break;
        }
    }

    private void TryReceiveGift()
    {
        // A life gift is refused while the profile already holds LifeLimit lives, and the message
        // is anchored to the first Button among the children. The request is kept for later.
        if (mData.GiftId == "life" && ProfileAssistant.main.local_profile[mData.GiftId] == ProfileAssistant.main.local_profile.LifeLimit)
        {
            var anchor = gameObject.GetComponentInChildren<UnityEngine.UI.Button>().transform;
            MailController.main.ShowTryLaterDueToMaxLife(anchor);
            return;
        }

        ReceiveGift();

        // After receiving, the player is offered to send the same item back, but only when
        // GiftAssistant allows it.
        var canTransmit = GiftAssistant.main.CanTransmitGift(mData.GiftId, false);
        if (canTransmit)
        {
            MailController.main.AskSendGiftForFriend(mData.UserFBID, mData.GiftId);
        }
        MailController.main.DeleteRequest(mData.RequestId);
        MailPageScript.MailsReceived();

        Destroy(gameObject);
    }

    private void TrySendGift()
    {
        // If sending is not allowed, only a message is shown and the request stays in the list.
        var isAble = GiftAssistant.main.CanTransmitGift(mData.GiftId, true);
        if (!isAble)
        {
            MailController.main.ShowTryLaterDueToLimitOnGift(transform);
            return;
        }

        // The callback may run later. On a false result nothing changes and the entry stays
        // visible.
        Online.main.TrySendGiftToFriend(mData.UserFBID, mData.GiftId, (result) => {
            if (result)
            {
                MailController.main.AskFriendForGift(mData.UserFBID);
                MailController.main.DeleteRequest(mData.RequestId);
                MailPageScript.MailsReceived();

                Destroy(gameObject);
            }
        });  
    }

    private void ReceiveGift()
    {
        // A life always adds exactly one, whatever ItemId.Count holds, while any other item adds
        // ItemId.Count.
        switch (mData.GiftId)
        {
            case "life":
                if (ProfileAssistant.main.local_profile[mData.GiftId] <= ProfileAssistant.main.local_profile.LifeLimit)
                   ProfileAssistant.main.RealLocalProfile[mData.GiftId] += 1;
                break;
            default:
                ProfileAssistant.main.RealLocalProfile[mData.GiftId] += ItemId.Count;
                break;
        }
    }
}
