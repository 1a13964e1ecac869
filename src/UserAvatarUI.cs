/*
 * A player's avatar in the UI, by Facebook id: its label shows the player's name.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class UserAvatarUI : MonoBehaviour
{
    public string facebookUserID;

    public void Refresh()
    {
        TextMeshProUGUI label = GetComponentInChildren<TextMeshProUGUI>(true);
        if (!label)
            return;
        User user = Online.main.players.FirstOrDefault(x => x.facebookID == facebookUserID);
        label.text = user != null ? user.name : string.Empty;
    }
}
