/*
 * Freezes the session timer for freezeSeconds seconds (60 unless changed) and shows
 * freezeActionPrefab under the base UI during that time. The item is charged and the counters and
 * button light are updated at once, before the freeze begins. The static busy flag turns away
 * BoosterActivate calls until the freeze has ended and the overlay is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

public class ZXBoosterFreezeTime: IBoosterLogicPrimitive
{
    public GameObject freezeActionPrefab;
    public static bool busy = false;
    BoosterButton booster;
    public int freezeSeconds = 60;

    public void BoosterActivate()
    {
        if (busy)
            return;

        StartCoroutine(FreezeTime());
    }

    IEnumerator FreezeTime()
    {
        busy = true;
        if (!BoosterList.isFreeBooster(boosterButton.boosterItemId))
            ProfileAssistant.main.local_profile[boosterButton.boosterItemId]--;
        BoosterSuccess();
        boosterButton.HandleBackButtLight();
        ItemCounter.RefreshAll();
        var freezeAction = Instantiate(freezeActionPrefab, SessionAssistant.main.BaseUI.transform);
        SessionAssistant.main.timeIsFreeze = true;
        yield return new WaitForSeconds(freezeSeconds);
        SessionAssistant.main.timeIsFreeze = false;
        Destroy(freezeAction);
        busy = false;
    }
}
