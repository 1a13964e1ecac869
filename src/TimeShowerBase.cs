/*
 * Shows a countdown to NextTime while enabled, using a MEC coroutine that runs every frame.
 * OnEnable calls StartTimer, and StartTimer runs Initialize; subclasses set NextTime there after
 * calling base. The component's notification counters stay off during the countdown. When time
 * runs out they are turned back on. OnDisable stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using TMPro;

public abstract class TimeShowerBase : MonoBehaviour
{
    public TextMeshProUGUI TimeLabel;
    protected DinaLabel mDinaLabel;
    protected DateTime NextTime ;
    CoroutineHandle mTimerHandle;

    void OnEnable()
    {
        StartTimer();
    }

    void OnDisable()
    {
        Timing.KillCoroutines(mTimerHandle);
    }

    protected virtual void Initialize()
    {
        // Falls back to a text component on this object.
        if (!TimeLabel)
            TimeLabel = GetComponent<TextMeshProUGUI>();

        if (TimeLabel)
        {
            mDinaLabel = TimeLabel.GetComponent<DinaLabel>();
            
        }
            
    }

    protected virtual void StartTimer()
    {
        Initialize();

        var counterScripts = this.GetComponents<NotificationCounterChanger>();
        foreach (var counterScript in counterScripts)
        {
            counterScript.DeactivateCounter();
        }

        NotificationCounter.RefreshAll();
        // Without a label no countdown runs, so the counters stay off.
        if (TimeLabel)
        {
            mTimerHandle = Timing.RunCoroutine(ProcessRoutine());
        }      
    }

    IEnumerator<float> ProcessRoutine()
    {
        while (true)
        {
            // Measured against local time.
            TimeSpan timeLeft = NextTime.Subtract(DateTime.Now);
            // When time is up it waits one frame, shows zeros, and refreshes the label. Then it
            // reactivates the counters and ends the coroutine.
            if (timeLeft.TotalSeconds <= 0)
            {
                yield return Timing.WaitForOneFrame;
                TimeLabel.text = "00:00";

                if (mDinaLabel)
                {
                    mDinaLabel.UpdateLabel();
                }

                var counterScripts = this.GetComponents<NotificationCounterChanger>();
                foreach (var counterScript in counterScripts)
                {
                    counterScript.ActivateCounter();
                }

                NotificationCounter.RefreshAll();

                yield break;
            }

            // Formatted by ToShortString.
            TimeLabel.text = timeLeft.ToShortString();
            yield return Timing.WaitForOneFrame;
        }
    }



   
}
