/*
 * A player's avatar in the UI, the local player's or a friend's by Facebook id: its label shows the
 * player's name.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class UserAvatarUI : MonoBehaviour
{
    public string facebookUserID;
    /// <summary>
    /// The avatar is the local player's.
    /// </summary>
    public bool currentUser;

    public void Refresh()
    {
        TextMeshProUGUI label = GetComponentInChildren<TextMeshProUGUI>(true);
        if (!label)
            return;
        User user = currentUser ? ProfileAssistant.main.RealLocalProfile : Online.main.players.FirstOrDefault(x => x.facebookID == facebookUserID);
        label.text = user != null ? user.name : string.Empty;
    }
}
