/*
 * Keeps the player's profile: loads it from the device at start (a new one is written when none
 * is saved) and saves it, also when the game quits or pauses. While TempProfileUsed is set,
 * local_profile is the copy taken before the last change, so the map can show that change
 * happening, and nothing is written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProfileAssistant : MonoBehaviour
{
    public static ProfileAssistant main;

    public bool TempProfileUsed;
    /// <summary>
    /// The game was started from the editor on a level rather than from the map.
    /// </summary>
    public bool StartedFromEditor;
    /// <summary>
    /// Every booster counts as unlocked, whatever the profile says.
    /// </summary>
    public bool UnlockAllBoosters;
    /// <summary>
    /// The field shows its debug badges.
    /// </summary>
    public bool DebugMode;

    UserProfile tempProfile;

    public UserProfile RealLocalProfile { get; private set; }

    public UserProfile local_profile
    {
        get
        {
            return TempProfileUsed && tempProfile != null ? tempProfile : RealLocalProfile;
        }
    }

    void Awake()
    {
        main = this;
        bool saved = PlayerPrefs.HasKey(ProfileKeys.UserID);
        RealLocalProfile = UserProfileUtils.ReadProfileFromDevice();
        if (!saved)
            UserProfileUtils.WriteProfileOnDevice(RealLocalProfile);
    }

    /// <summary>
    /// The first time the map is loaded: the first world is open, the profile is written and the
    /// pass remembered.
    /// </summary>
    public IEnumerator FirstPass()
    {
        if (RealLocalProfile.worlds[1].State == MapCardState.Locked)
            RealLocalProfile.worlds[1].State = MapCardState.Unlocked;
        UserProfileUtils.WriteProfileOnDevice(RealLocalProfile);
        PlayerPrefs.SetInt("FirstPass", 1);
        PlayerPrefs.Save();
        yield break;
    }

    /// <summary>
    /// The player's friends among the players Online knows.
    /// </summary>
    public List<FriendUser> GetUserFriends()
    {
        return Online.main.players.OfType<FriendUser>().ToList();
    }

    public void CopyProfileToTemp()
    {
        tempProfile = RealLocalProfile.GetClone();
    }

    public void ClearTempProfile()
    {
        tempProfile = null;
    }

    public void SaveUserInventory()
    {
        UserProfileUtils.WriteProfileOnDevice(RealLocalProfile);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            SaveUserInventory();
    }

    void OnApplicationQuit()
    {
        SaveUserInventory();
    }
}
