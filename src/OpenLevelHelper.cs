/*
 * Opens levels in two phases. OpenLevelsInRealProfile commits last_open_level, current_level and
 * the per-path sub-level indexes to the real profile and writes them to the device, after copying
 * the profile to the temp one. OpenLevels then repeats the advance one level at a time on
 * local_profile with TempProfileUsed set, opening buttons, rechecking buildings and stepping
 * through sub-levels. At the end it queues ShowCurrentLevel, which moves the camera to the next
 * level and gives input back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OpenLevelHelper : MonoBehaviour
{

    /// <summary>
    /// Изменяет настоящий профиль (не временный)
    /// </summary>
   public void OpenLevelsInRealProfile(int openLevelsTo, InventoryItemInfo itemsToAdd = null)
    {
        // The temp copy is taken before the real profile changes.
        ProfileAssistant.main.TempProfileUsed = false;
        ProfileAssistant.main.CopyProfileToTemp();

        if(itemsToAdd != null)
        {
            // Items are added even when no levels open, and the early-return write saves them.
            ProfileAssistant.main.RealLocalProfile[itemsToAdd.ItemID] += itemsToAdd.Count;
        }

        int levelFrom = ProfileAssistant.main.RealLocalProfile.last_open_level;
        int levelTo = openLevelsTo;
        // Example: last_open_level 4 and openLevelsTo 7 give 3 levels. last_open_level becomes 7,
        // current_level rises by 1 only, and paths 5, 6 and 7 each get the highest sub-level
        // number among their buttons.
        int levels = levelTo - levelFrom;
        if (levels <= 0)
        {
            UserProfileUtils.WriteLocalProfileOnDevice();
            return;
        }

        ProfileAssistant.main.RealLocalProfile.last_open_level = levelTo;
        ProfileAssistant.main.RealLocalProfile.current_level += 1;
        int i = 1;
        while (levelFrom + i <= levelTo)
        {
            List<LevelButton> sublevelButtons = LevelMap.main.levelButtons.FindAll(but => but.path == (levelFrom + i));
            if (sublevelButtons.Count > 0)
            {
                ProfileAssistant.main.RealLocalProfile.LastOpenLevelIndexer[levelFrom + i] = sublevelButtons.Max(x => x.levelNumber);
            }

            i++;
        }
        UserProfileUtils.WriteLocalProfileOnDevice();
    }

    public void OpenLevels(int openLevelsTo, Animator buildingAnimator = null)
    {
        StartCoroutine(OpenLevelsCoroutine(openLevelsTo, buildingAnimator));
    }

    private IEnumerator OpenLevelsCoroutine(int openLevelsTo, Animator buildingAnimator)
    {
        // Nothing to open: the event is removed and the temp profile is cleared without any
        // animation.
        ProfileAssistant.main.TempProfileUsed = true;
        int levelFrom = ProfileAssistant.main.local_profile.last_open_level;
        int levelTo = openLevelsTo;
        int levels = levelTo - levelFrom;
        if (levels <= 0)
        {
            MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevels);
            ProfileAssistant.main.TempProfileUsed = false;
            ProfileAssistant.main.ClearTempProfile();
            yield break;
        }

        Dictionary<int, List<LevelProfile>> worldLevels = Level.GetCurrentWorldLevels();
        List<LevelButton> levelButtons = LevelMap.main.levelButtons;
        int i = 1;

        Transform cameraTarget = transform.FindDeepChild("cameraTarget", false);
        if (cameraTarget)
        {
            LevelMap.main.GoToTarget(cameraTarget, -1f, null, true, 0f, 0f);
        }

        // Waits 1.5 s for the camera, then waits until layer 0 of the building animator has left
        // the Show state.
        yield return new WaitForSeconds(1.5f);
        if(buildingAnimator != null)
        {
            AnimatorStateInfo animatorState = buildingAnimator.GetCurrentAnimatorStateInfo(0);
            while(animatorState.IsName("Show"))
            {
                yield return 0;
                animatorState = buildingAnimator.GetCurrentAnimatorStateInfo(0);
            }
        }

        List<Building> buildings = LevelMap.main.mapBuildings;
        // Every 0.3 s, raises the local last_open_level by one and rechecks every building against
        // it, so buildings reveal in step with the levels.
        while (levelFrom + i <= levelTo)
        {
            yield return new WaitForSeconds(0.3f);

            ProfileAssistant.main.local_profile.last_open_level = levelFrom + i;
            foreach (Building building in buildings)
            {
                building.CheckState(ProfileAssistant.main.local_profile.current_level, levelFrom + i);
            }

            // Открываем локальный уровень, если получилось
            LevelButton button = levelButtons.Find(x => x.path == 0 && x.levelNumber == levelFrom + i);
            // i is advanced only after the Find that uses it has run. Later lookups use
            // button.levelNumber.
            i++;
            if (button)
            {
                button.Initialize(ProfileAssistant.main.local_profile);
                LevelMap.main.GoToTarget(button.transform, 2f, null, false, 0f, 0f);

                // Sets the indexer to the highest world sub-level first. The sub-level coroutine
                // then steps it up in ascending order.
                if (button.path == 0 && worldLevels.ContainsKey(button.levelNumber))
                {
                    int lastSubLevelNumber = worldLevels[button.levelNumber].Max(x => x.levelNumber);
                    ProfileAssistant.main.local_profile.LastOpenLevelIndexer[button.levelNumber] = lastSubLevelNumber;
                }

                List<LevelButton> subLevelButtons = levelButtons.FindAll(but => but.path == button.levelNumber);
                if (subLevelButtons.Count > 0)
                {
                    subLevelButtons.Sort((x, y) =>
                    {
                        if (x.levelNumber > y.levelNumber)
                            return 1;
                        else if (x.levelNumber < y.levelNumber)
                            return -1;
                        else
                            return 0;
                    });
                    // Runs alongside the main loop and is not awaited.
                    StartCoroutine(OpenSubLevelsCoroutine(subLevelButtons));
                }
            }
        }

        // The current-level step is queued before OpenLevels removes its own event.
        MapEventAssistant.main.AddEvent(MapEventNames.ShowCurrentLevel, GoToCurrentLevel, 9, true, false, true, true);
        MapEventAssistant.main.RemoveEvent(MapEventNames.OpenLevels);
    }

    private IEnumerator OpenSubLevelsCoroutine(List<LevelButton> subLevelButtons)
    {
        foreach (LevelButton subLevelButton in subLevelButtons)
        {
            yield return new WaitForSeconds(0.3f);
            ProfileAssistant.main.local_profile.LastOpenLevelIndexer[subLevelButton.path] = subLevelButton.levelNumber;
            subLevelButton.Initialize(ProfileAssistant.main.local_profile);
        }
    }

    /// <summary>
    /// Blocks input while the camera moves. Input is restored when the camera arrives, or at once
    /// if no button exists for the new current level.
    /// </summary>
    private void GoToCurrentLevel(object param)
    {
        ZXInteraction.SetGlobalInteraction(false);
        StartCoroutine(GoToCurrentLevelCorrotine());
    }

    private IEnumerator GoToCurrentLevelCorrotine()
    {
        yield return new WaitForSeconds(0.3f);
        // Example: current_level 4 becomes 5 here, matching the single +1 already written to the
        // real profile. The camera then moves to main-path button 5, if it exists.
        ProfileAssistant.main.local_profile.current_level += 1;
        LevelButton currLevelButton = LevelMap.main.levelButtons.Find(x => x.path == 0 && x.levelNumber == ProfileAssistant.main.local_profile.current_level);
        if (currLevelButton)
        {
            LevelMap.main.GoToTarget(currLevelButton.transform, -1, tr =>
            {
                MapEventAssistant.main.RemoveEvent(MapEventNames.ShowCurrentLevel);
                LevelButton.ShowNextLevel();
                Building.CheckAllBuildingStates(ProfileAssistant.main.local_profile.current_level, ProfileAssistant.main.local_profile.last_open_level);
                ZXInteraction.SetGlobalInteraction(true);
            });
        }
        else
        {
            ZXInteraction.SetGlobalInteraction(true);
        }

        // Runs right after the camera move starts, without waiting for it to finish.
        ProfileAssistant.main.SaveUserInventory();
    }
}
