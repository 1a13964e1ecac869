/*
 * A player's avatar on the map, at the level the player stands at: the local player's own, or a
 * friend's by Facebook id. Its label shows whose it is.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class UserAvatarMap : MonoBehaviour
{
    public bool currentUser;
    public string facebookUserID;

    public void Refresh()
    {
        TextMeshProUGUI label = GetComponentInChildren<TextMeshProUGUI>(true);
        if (!label)
            return;
        User user = currentUser ? ProfileAssistant.main.local_profile : Online.main.players.FirstOrDefault(x => x.facebookID == facebookUserID);
        label.text = user != null ? user.name : string.Empty;
    }
}
