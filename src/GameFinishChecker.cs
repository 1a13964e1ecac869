/*
 * Tells when the game is finished: every building of the map has done its part and every level is
 * passed. Then the profile says so and the game-finish popup opens.
 */
using System.Linq;
using UnityEngine;

public static class GameFinishChecker
{
    public static void CheckGameCompletion()
    {
        UserProfile profile = ProfileAssistant.main.local_profile;
        if (profile.GameCompleted || !LevelMap.main.mapBuildings.All(x => x.IsBuildingScenarioDone()) || !profile.AllLevelsComplete())
            return;
        profile.GameCompleted = true;
        ProfileAssistant.main.SaveUserInventory();
        UIAssistant.main.ShowPageWithAnimControlDelay("GameFinish");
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
