/*
 * The player's mailbox on the game's server: the requests in (gifts friends sent) and out (friends'
 * wishes the player may answer), fetched by GetAllRequests; accepted or answered requests are
 * deleted on the server. It also asks friends for gifts and says when a request must wait.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MailController : MonoBehaviour
{
    public static MailController main;

    List<MailRequestData> requests = new List<MailRequestData>();

    void Awake()
    {
        main = this;
    }

    public void GetAllRequests()
    {
        requests = GameServer.Requests.Select(x => new MailRequestData
        {
            RequestId = x.id,
            RequestType = x.type == "Wish" ? MailRequestTypes.Wish : MailRequestTypes.Gift,
            GiftId = x.gift,
            UserFBID = x.friend,
            UserFBName = GameServer.Friends.Where(f => f.id == x.friend).Select(f => f.name).FirstOrDefault() ?? string.Empty
        }).ToList();
    }

    public List<MailRequestData> GetGiftRequests()
    {
        return requests.Where(x => x.RequestType == MailRequestTypes.Gift).ToList();
    }

    public List<MailRequestData> GetWishRequests()
    {
        return requests.Where(x => x.RequestType == MailRequestTypes.Wish).ToList();
    }

    public void DeleteRequest(string requestId)
    {
        requests.RemoveAll(x => x.RequestId == requestId);
        GameServer.DeleteRequest(requestId);
    }

    /// <summary>
    /// After a gift was sent to the friend: asks the friend for one back.
    /// </summary>
    public void AskFriendForGift(string friendId)
    {
        GameServer.Send(friendId, "Wish", "life");
    }

    /// <summary>
    /// After a gift from the friend was accepted: puts the friend's gift back in the player's
    /// outgoing mail, to answer when the player likes.
    /// </summary>
    public void AskSendGiftForFriend(string friendId, string giftId)
    {
        GameServer.Receive(friendId, "Wish", giftId);
        GetAllRequests();
    }

    public void ShowTryLaterDueToMaxLife(Transform anchor)
    {
        ShowCloud(anchor, "mail_lives_full");
    }

    public void ShowTryLaterDueToLimitOnGift(Transform anchor)
    {
        ShowCloud(anchor, "mail_gift_limit");
    }

    static void ShowCloud(Transform anchor, string key)
    {
        DialogCloud cloud = DialogCloudAssistant.main.GetDialog(DialogCloudDirection.SmallRight,
            new List<DialogCloudInfo> { new DialogCloudInfo { Message = LocalizationAssistant.main[key] } });
        cloud.transform.position = anchor.position;
        cloud.ShowDialog();
    }
}
