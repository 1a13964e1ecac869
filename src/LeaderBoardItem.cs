/*
 * Fills one leaderboard row from a User and lets the player send a life gift to a real Facebook
 * friend listed there. Set shows the one-based place, avatar, name and current-level score, and
 * shows the send button only for friends that are not fake; the arrow on it shows whether a gift
 * can be sent now. SendLifeToFriend starts the send through Online.main. The status moves from No
 * to Processing, and the LifeWasSendToFriend callback then sets it to Transmitted or back to No.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
	public TextMeshProUGUI placeLabel;
	public TextMeshProUGUI nameLabel;
	public TextMeshProUGUI scoreLabel;
	public GameObject greenBg;
	public GameObject arrowUp;
	public GameObject redBg;
	public GameObject arrowDown;
	public GameObject shining;
	public UserAvatarUI avatar;
	public Button sendLifeButton;

    private Transform ArrowLife;

    private bool friendAlreadyGifted;

    /// <summary>
    /// Reset to No on every OnEnable. It blocks repeat sends while a send is processing or done.
    /// </summary>
    private GiftTransmitStatus status;

    private readonly string GiftId = "life";

    public bool IsFBFriend
    {
        get;
        private set;
    }

    public int Place
    {
        get;
        private set;
    }

    void OnEnable()
    {
        status = GiftTransmitStatus.No;
    }
	
	/// <summary>
	/// place is a zero-based index: 0 is shown as "1", and Place becomes 1.
	/// </summary>
	public void Set( User user, int place)
	{
        Place = place + 1;

        placeLabel.text = (place + 1).ToString();
		// Marks the avatar as the player's own when the user is a UserProfile.
		avatar.currentUser = user is UserProfile;
		avatar.facebookUserID = user.facebookID;
		avatar.Refresh();
		nameLabel.text = user.name;
		scoreLabel.text = user.GetScore(LevelProfile.main.level).ToString();
        IsFBFriend = user is FriendUser && !(user as FriendUser).fake;
        if(sendLifeButton)
        {
            sendLifeButton.gameObject.SetActive(IsFBFriend);
            if(IsFBFriend)
            {
                bool canBeSent = false;
                // The arrow is looked up and updated only when the button has an "Icons"
                // descendant.
                if(sendLifeButton.transform.FindDeepChild("Icons", true))
                {
                    if(GiftAssistant.main.CanTransmitGift(GiftId, false))
                    {
                        canBeSent = true;
                    }

                    ArrowLife = sendLifeButton.transform.FindDeepChild("Arrow", true);
                    ArrowLife.gameObject.SetActive(canBeSent);
                }
            }
           
        }
    }
	
	public string GetId()
	{
		return avatar.facebookUserID;
	}

	/// <summary>
	/// Winner shows the green background and up arrow, loser the red background and down arrow.
	/// Shining appears only for a winner in first place. A missing greenBg is logged rather than
	/// used.
	/// </summary>
	public void SetWinnerOrLoserMark(bool winner, bool firstPlace = false)
	{
        if (greenBg == null)
            DebugHelper.LogFormat(DebugName.Leaderboard, "LeaderBoardItem: greenBg == null");
        else
            greenBg.SetActive(winner);
        arrowUp.SetActive(winner);

        if (firstPlace && winner)
        {
            shining.SetActive(true);
        }
        else
        {
            shining.SetActive(false);
        }

        redBg.SetActive(!winner);
        arrowDown.SetActive(!winner);
	}

    /// <summary>
    /// Acts only while status is No. If the gift limit blocks sending, it shows a try-later message
    /// instead.
    /// </summary>
    public void SendLifeToFriend()
    {
        if(status == GiftTransmitStatus.No)
        {
            if(GiftAssistant.main.CanTransmitGift(GiftId, false))
            {
                DebugHelper.LogFormat(DebugName.Facebook, "Send life to FB friend '{0}'", avatar.facebookUserID);

                Animation anim = sendLifeButton.GetComponent<Animation>();

                if(anim)
                {
                    anim.Play();
                }

                ArrowLife.gameObject.SetActive(false);

                Online.main.TrySendGiftToFriend(avatar.facebookUserID, GiftId, LifeWasSendToFriend);

                status = GiftTransmitStatus.Processing;
            }
            else
            {
                MailController.main.ShowTryLaterDueToLimitOnGift(base.transform);
            }
        }
    }

    /// <summary>
    /// On success, calls AskFriendForGift for this friend and counts one more transmitted "life"
    /// gift. On failure, status goes back to No so the player can try again.
    /// </summary>
    private void LifeWasSendToFriend(bool success)
    {
        if (success)
        {
            string idFriend = GetId();

            status = GiftTransmitStatus.Transmitted;
            MailController.main.AskFriendForGift(idFriend);

            GiftAssistant.main.IncrementTransmittedGift(GiftId);
        }
        else
        {
            status = GiftTransmitStatus.No;
        }
    }
}
