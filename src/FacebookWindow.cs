/*
 * Lets the player log in or out and shows the local profile's name and avatar. After a login
 * request, it refreshes every second until the online mode becomes Online.
 */
using System.Collections;
using UnityEngine;

using TMPro;

public class FacebookWindow : MonoBehaviour {

    public TextMeshProUGUI nameLabel;

    public UserAvatarUI userAvatarUI;

    public void Connect() {
        if(Online.main.mode == FacebookMode.Offline) {
            Online.main.Login();
            StopAllCoroutines();
            StartCoroutine(ConnectCoroutine());
        }
    }

    IEnumerator ConnectCoroutine() {
        WaitForSeconds waiter = new WaitForSeconds(1.0f);
        while(Online.main.mode != FacebookMode.Online) {
            yield return waiter;
            Refresh();
        }
    }

    public void Disconnect() {
        if(Online.main.mode == FacebookMode.Online) {
            Online.main.Logout();
        }
    }

    void OnEnable() {
        Refresh();
    }

    private void OnDisable() {

    }

    public void Refresh() {
        if(nameLabel) {
            nameLabel.text = ProfileAssistant.main.RealLocalProfile.name;
        }
        // The avatar component must be assigned; only the label is optional.
        userAvatarUI.Refresh();
    }
}
