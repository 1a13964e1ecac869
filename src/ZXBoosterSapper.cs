/*
 * Adds addSectorsQ timer sectors to every time bomb returned by the attached TargetSelectorBase,
 * either as an ordinary booster or while the game is ending, in which case it also resumes play.
 * The static busy flag blocks re-entry across all instances while a run is in progress, and
 * CriticalOperation is held for the same span.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Логика работы бустера сапёр: добавляет секторы таймера бомбам с часовым механизмом
/// </summary>
public class ZXBoosterSapper : IBoosterLogicPrimitive
{
    private BoosterButton booster;
    // Сколько секторов добавляется к таймеру каждой бомбы.
    private int addSectorsQ = 5;
    private List<Slot> mTargets = new List<Slot>();

    // Занят ли бустер.
    public static bool busy = false;

    public void BoosterActivateInGameEnd()
    {
        if (busy)
            return;

        IncreaseBombTimeInGameEnd();
    }

    private void IncreaseBombTimeInGameEnd()
    {
        SessionAssistant.main.CriticalOperation = true;
        busy = true;

        mTargetSelector = GetComponent<TargetSelectorBase>();
        mTargets.Clear();
        mTargets = mTargetSelector.FindSlots();
        foreach (var bombSlot in mTargets)
        {
            // The cast assumes the selector returns only slots whose chip logic is a TimeBomb; any
            // other chip would throw here.
            TimeBomb bomb = (TimeBomb)bombSlot.chip.logic;
            bombSlot.Freezed = false;
            bomb.IncreaseCurrTimerVal(addSectorsQ);
        }

        // The sapper stock is reduced whenever time bombs remain on the field, without the
        // free-booster check used in BoosterActivate.
        if (SessionAssistant.main.FindTimeBombs().Count > 0)
            ProfileAssistant.main.local_profile["sapper"]--;

        // Возобновление партии после окончания игры.
        SessionAssistant.main.CriticalOperation = false;
        // Reopens the session that had been finishing: play is flagged active, the finish flag
        // cleared and Continue called before counters refresh.
        SessionAssistant.main.isPlaying = true;
        SessionAssistant.main.finishGameActivated = false;
        SessionAssistant.main.Continue();
        ItemCounter.RefreshAll();
        busy = false;
        MapEventAssistant.main.RemoveEvent(MapEventNames.TimeBombPopup, true);
    }

    public void BoosterActivate()
    {
        if (busy)
            return;

        IncreaseBombTime();
    }

    private void IncreaseBombTime()
    {
        SessionAssistant.main.CriticalOperation = true;
        busy = true;

        mTargetSelector = GetComponent<TargetSelectorBase>();
        mTargets.Clear();
        mTargets = mTargetSelector.FindSlots();
        foreach (var bombSlot in mTargets)
        {
            TimeBomb bomb = (TimeBomb)bombSlot.chip.logic;
            bombSlot.Freezed = false;
            bomb.IncreaseCurrTimerVal(addSectorsQ);
        }

        if (SessionAssistant.main.FindTimeBombs().Count > 0)
        {
            bool freeBooster = BoosterList.isFreeBooster(boosterButton.boosterItemId);
            if (!freeBooster)
                ProfileAssistant.main.local_profile["sapper"]--;
        }

        BoosterSuccess();
        SessionAssistant.main.CriticalOperation = false;
        boosterButton.HandleBackButtLight(string.Empty);
        ItemCounter.RefreshAll();
        busy = false;
    }
}
