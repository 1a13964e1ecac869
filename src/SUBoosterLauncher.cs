/*
 * A start-level booster's launcher on the SUBoostersOnStartLevel page: Launch takes the booster
 * from the profile and puts it on the field, where what it carries flies from here. FlyerCount
 * counts the launched boosters still at work.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class SUBoosterLauncher : Launcher
{
    public static int FlyerCount;

    public string BoosterId;
    public SUBoosterBase boosterPrefab;

    public void Launch()
    {
        ProfileAssistant.main.local_profile[BoosterId]--;
        ProfileAssistant.main.SaveUserInventory();
        FlyerCount++;
        SUBoosterBase booster = Instantiate(boosterPrefab, transform.position, Quaternion.identity);
        booster.Launcher = this;
        Timing.RunCoroutine(WaitForBooster(booster));
    }

    static IEnumerator<float> WaitForBooster(SUBoosterBase booster)
    {
        while (booster)
            yield return 0;
        FlyerCount--;
    }
}
