/*
 * The players the game knows online: the local player and the friends, as the game's server lists
 * them with their best scores. Gifts to friends go through the server; signing in goes through
 * Facebook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

public class Online : MonoBehaviour
{
    public static Online main;

    public List<User> players = new List<User>();
    public FacebookMode mode = FacebookMode.Offline;

    const string FirstLoginKey = "FirstFBLoginRewardTaken";

    void Awake()
    {
        main = this;
    }

    public void InitUsers()
    {
        players.Clear();
        players.Add(ProfileAssistant.main.local_profile);
        players.AddRange(GameServer.Friends.Select(x => new FriendUser
        {
            userID = x.id,
            facebookID = x.id,
            name = x.name,
            lastLevelId = x.lastLevel,
            score = new Dictionary<int, int>(x.scores)
        }));
    }

    /// <summary>
    /// Sends the gift to the friend through the server; the callback, if any, hears whether it went.
    /// </summary>
    public void TrySendGiftToFriend(string facebookId, string giftId, Action<bool> callback)
    {
        bool isFriend = GameServer.Friends.Any(x => x.id == facebookId);
        if (isFriend)
            GameServer.Send(facebookId, "Gift", giftId);
        if (callback != null)
            callback(isFriend);
    }

    /// <summary>
    /// Signs in to Facebook: the profile takes the player's name and id; the first sign-in ever
    /// gives its reward.
    /// </summary>
    public void Login()
    {
        FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, success =>
        {
            if (!success)
                return;
            UserProfileUtils.UpdateProfileByFBData(ProfileAssistant.main.RealLocalProfile, FB.Me);
            mode = FacebookMode.Online;
            if (PlayerPrefs.GetInt(FirstLoginKey, 0) == 0)
            {
                GiftAssistant.main.TakeRewardForFirstLogin();
                PlayerPrefs.SetInt(FirstLoginKey, 1);
            }
            ProfileAssistant.main.SaveUserInventory();
            ItemCounter.RefreshAll();
        });
    }

    public void Logout()
    {
        FB.LogOut();
        mode = FacebookMode.Offline;
    }
}
