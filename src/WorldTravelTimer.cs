/*
 * Shows a countdown to the opening of the current map while that map is only temporarily unlocked
 * and its open date lies ahead. OnEnable caches the map data and starts a once-per-second
 * coroutine that formats the remaining time. In every other case the children are hidden.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class WorldTravelTimer : MonoBehaviour
{
    public string ShowAnimationName;
    public string HideAnimationName;    
    MapCardData mMapData;
    TextMeshProUGUI mTimerLabel;

    void OnEnable()
    {
        mMapData = ProfileAssistant.main.local_profile.worlds[ProfileAssistant.main.local_profile.CurrentMap];
        // Only a future open date counts. A past or present date hides the timer even if the state
        // is temporary.
        if (mMapData.State == MapCardState.UnlockedTemporally && mMapData.OpenDate.Subtract(DateTime.Now).TotalSeconds > 0)
        {
            transform.ActivateAllChilds(true);
            GetComponent<Animation>().Play(ShowAnimationName);
            mTimerLabel = GetComponentInChildren<TextMeshProUGUI>();
            StartCoroutine(TimerCoroutine());            
        }
        else
        {
            transform.ActivateAllChilds(false);
        }
    }

    IEnumerator TimerCoroutine()
    {
        while (true)
        {
            string label = string.Empty;
            TimeSpan span = mMapData.OpenDate.Subtract(DateTime.Now);
            // When time runs out the label reads "00" and the coroutine ends.
            if (span.TotalSeconds <= 0)
            {
                mTimerLabel.text = "00";
                yield break;
            }
            else
            {
                // Examples: 2 days 5 hours gives "2d 5h", 3 h 20 m gives "3h 20m", 45 m 10 s gives
                // "45m 10s" and 30 s gives "30s". Exactly 24 hours falls to the hours branch as
                // "24h 0m", and exactly one hour shows "60m 0s".
                if (span.TotalHours > 24)
                {
                    label = string.Format("{0:##}d {1:#0}h", Mathf.FloorToInt((float)span.TotalDays), span.Hours);

                }
                else if (span.TotalHours > 1)
                {
                    label = string.Format("{0:##}h {1:#0}m", Mathf.FloorToInt((float)span.TotalHours), span.Minutes);
                }
                
                else if (span.TotalMinutes >= 1)
                {
                    label = string.Format("{0:##}m {1:#0}s", Mathf.FloorToInt((float)span.TotalMinutes), span.Seconds);
                }
                else
                {
                    label = string.Format("{0:#0}s", span.Seconds);
                }
            }
            mTimerLabel.text = label;
            // mMapData is not reloaded, so the countdown keeps the open date read in OnEnable.
            yield return new WaitForSeconds(1);
        }
    }
}
