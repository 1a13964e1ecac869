/*
 * Destroys every time bomb on the board in one step once SessionAssistant.main.CanIWait allows it.
 * The "nuclearBomb" item is charged only if at least one bomb was found and the booster is not
 * free; with none, the button gives its useless-click feedback. The static busy flag and
 * CriticalOperation are held for the whole routine.
 */
using System.Collections;
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

public class ZXBoosterNuclearBomb : IBoosterLogicPrimitive
{
    public static bool busy = false;
    BoosterButton booster;

    public void BoosterActivate()
    {
        if (busy)
            return;

        StartCoroutine(BoosterRoutine());
    }

    IEnumerator BoosterRoutine()
    {
        SessionAssistant.main.CriticalOperation = true;
        busy = true;

        yield return StartCoroutine(Utils.WaitFor(() => SessionAssistant.main.CanIWait(), 0.1f));

        var timeBombs = SessionAssistant.main.FindTimeBombs();

        foreach (var bomb in timeBombs)
            bomb.GetComponent<Chip>().DestroyChip();

        if (timeBombs.Count > 0)
        {
            bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
            if (!freeBooster)
                ProfileAssistant.main.local_profile["nuclearBomb"]--;
        }
        else
        {
            boosterButton.UselessBoosterClick();
        }
        BoosterSuccess();
        SessionAssistant.main.CriticalOperation = false;
        boosterButton.HandleBackButtLight();
        ItemCounter.RefreshAll();
        busy = false;
    }

}
