/*
 * A world's card in the world picker (the card's place among its siblings gives the world): its
 * child named after the world's state (Locked, Unlocked, UnlockedTemporally, Done) is the one shown.
 * Pressing it travels to an open world; a locked one asks, on the vouchers page, to travel there for
 * a while: free the first time, then for vouchers.
 */
using System;
using UnityEngine;

public class SelectMapCard : MonoBehaviour
{
    /// <summary>
    /// The card whose world the vouchers page is asked about.
    /// </summary>
    public static SelectMapCard chosen;

    public int travelMinutes = 60;
    public int travelVouchers = 1;

    int MapIndex
    {
        get
        {
            return transform.GetSiblingIndex() + 1;
        }
    }

    /// <summary>
    /// Shows the world's state; a world opened for a while whose time is up is locked again.
    /// </summary>
    public void Init()
    {
        MapCardData world = ProfileAssistant.main.local_profile.worlds[MapIndex];
        if (world.State == MapCardState.UnlockedTemporally && world.OpenDate <= DateTime.Now)
            world.State = MapCardState.Locked;
        Show(world.State);
    }

    public void OnClick()
    {
        if (ProfileAssistant.main.local_profile.worlds[MapIndex].State != MapCardState.Locked)
        {
            FindObjectOfType<LevelList>(true).LoadMap(MapIndex);
            return;
        }
        chosen = this;
        UIAssistant.main.ShowPage("UseVouchers", false, true);
    }

    /// <summary>
    /// Opens the world for travelMinutes, free or for travelVouchers vouchers (not when the player
    /// has too few), and travels there.
    /// </summary>
    public void TravelTemporarily(bool free)
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        if (!free && profile["voucher"] < travelVouchers)
            return;
        // Set before the vouchers are paid, so the profile that paying saves holds it.
        profile.worlds[MapIndex].State = MapCardState.UnlockedTemporally;
        if (free)
            profile.worlds[MapIndex].OpenDate = DateTime.Now.AddMinutes(travelMinutes);
        else
            SelectMap.AddTravilingTime(MapIndex, travelMinutes, travelVouchers);
        UIAssistant.main.ShowPreviousPage();
        FindObjectOfType<LevelList>(true).LoadMap(MapIndex);
    }

    public void Done(Action finished)
    {
        Show(MapCardState.Done);
        finished();
    }

    public void Unlock()
    {
        Show(MapCardState.Unlocked);
    }

    void Show(MapCardState state)
    {
        foreach (MapCardState each in Enum.GetValues(typeof(MapCardState)))
        {
            Transform child = transform.Find(each.ToString());
            if (child)
                child.gameObject.SetActive(each == state);
        }
    }
}
