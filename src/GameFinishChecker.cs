/*
 * Tells when the game on a world map is finished: every building of the map has done its part
 * and every level of the world is passed. Then the world is done (SelectMap.FinishMapData), the
 * profile says the game is completed and the game-finish popup opens, once the page that finished
 * the world has closed.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public static class GameFinishChecker
{
    public static void CheckGameCompletion()
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        // A world finished already, or whose finish waits for the world picker, is not finished again.
        if (profile.worlds[profile.CurrentMap].State == MapCardState.Done || SelectMap.Worlds.container.ContainsKey(profile.CurrentMap) || !LevelMap.main.mapBuildings.All(IsDone))
            return;
        if (Level.GetCurrentWorldLevels().Values.SelectMany(x => x).Any(x => profile.levels[x.level].Stage == Stage.Idle))
            return;
        SelectMap.FinishMapData(profile.CurrentMap);
        profile.GameCompleted = true;
        ProfileAssistant.main.SaveUserInventory();
        UIAssistant.main.StartCoroutine(ShowWhenClosed(UIAssistant.main.GetCurrentPage()));
    }

    /// <summary>
    /// The game-finish popup is claimed over the map: a popup that finished the world (a chest, a
    /// reward) closes first.
    /// </summary>
    static IEnumerator ShowWhenClosed(string page)
    {
        while (page != PagesEnum.LevelList.ToString() && UIAssistant.main.GetCurrentPage() == page)
            yield return null;
        UIAssistant.main.ShowPageWithAnimControlDelay("GameFinish", false, true);
    }

    /// <summary>
    /// The air station's part is to be bought, the teleport's is the finish itself; every other
    /// building says when it is done.
    /// </summary>
    static bool IsDone(Building building)
    {
        return building is AirStation ? building.State == (int)BuildingState.Purchased : building is AltarTeleport || building.IsBuildingScenarioDone();
    }

    /// <summary>
    /// With the game finished, the altar teleport of the map (if it has one) gets its last stage.
    /// </summary>
    public static void TryFinishAltarTeleport()
    {
        AltarTeleport teleport = Object.FindObjectOfType<AltarTeleport>();
        if (teleport && ProfileAssistant.main.local_profile.GameCompleted)
            teleport.Finish();
    }
}
