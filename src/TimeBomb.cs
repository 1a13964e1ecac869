/*
 * A coloured chip with a timer: each move of the player takes one off, and at zero the level is
 * lost. Destroyed in time, it goes like any chip.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimeBomb : AChipBase
{
    public int StartTimerVal = 5;
    public int CurrTimerVal;

    int mSwapEvent;

    void Awake()
    {
        CurrTimerVal = StartTimerVal;
    }

    /// <summary>
    /// The swaps count from the bomb's first frame: a level's session starts after its field is built.
    /// </summary>
    void Start()
    {
        mSwapEvent = SessionAssistant.main.swapEvent;
    }

    void Update()
    {
        SessionAssistant session = SessionAssistant.main;
        if (destroying || !session.isPlaying || session.swapEvent == mSwapEvent)
            return;
        CurrTimerVal -= session.swapEvent - mSwapEvent;
        mSwapEvent = session.swapEvent;
        DebugHelper.LogFormat(DebugName.SessionAssistant, "Time bomb {0}: {1} moves left", chip.slot ? chip.slot.coord.ToString() : "", CurrTimerVal);
        if (CurrTimerVal <= 0)
            session.TimeBombExploded();
    }

    public void IncreaseCurrTimerVal(int value)
    {
        CurrTimerVal += value;
    }

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        if (!stack.Contains(chip))
            stack.Add(chip);
        return stack;
    }
}
