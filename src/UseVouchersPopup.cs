/*
 * On enable, shows only the children whose ObjectActiveValue matches the profile's FirstTraveling
 * flag, then waits for UI animations to finish before offering the vouchers tutorial.
 * FreeTraveling clears the flag, so the next opening shows the other set of children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class UseVouchersPopup : MonoBehaviour
{

    void OnEnable()
    {
        bool traveling = ProfileAssistant.main.local_profile.FirstTraveling;
        ObjectActiveValue[] oavArray = GetComponentsInChildren<ObjectActiveValue>(true);
        foreach (ObjectActiveValue oav in oavArray)
        {
            oav.gameObject.SetActive(traveling == oav.ActiveValue);
            DebugHelper.LogFormat(DebugName.MapTutorials, "UseVouchersPopup obj name={0} set Active={1}", oav.gameObject.name, traveling == oav.ActiveValue);
        }

        Timing.RunCoroutine(OpenTutor());
    }

    IEnumerator<float> OpenTutor()
    {
        // In MEC, yielding 0f waits one frame, so the tutorial opens only once CPanel.uiAnimation
        // drops to 0.
        while (CPanel.uiAnimation > 0)
        {
            yield return 0f;
        }

        CallMapTutorial cmt = GetComponentInChildren<CallMapTutorial>();
        if (cmt && cmt.CanShowTutorial((int)MapTutorials.VouchersNotTraveling))
        {
            List<int> showed = new List<int>();
            showed.Add((int)MapTutorials.VouchersNotTraveling);
            cmt.OpenMapObjTutorial(showed);
        }
    }
    public void FreeTraveling()
    {
        ProfileAssistant.main.local_profile.FirstTraveling = false;
        DebugHelper.LogFormat(DebugName.MapTutorials, "FreeTravelingPressed");
    }
}
