/*
 * Shows or hides all direct children on enable, based on the current level's limitation and relax
 * mode; with no LevelProfile.main they are hidden.
 */
using UnityEngine;

public class LimitationMask : MonoBehaviour
{
    public GameLimitationForUI[] visibleMaskSettings;

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        if (LevelProfile.main == null)
        {
            SetVisible(false);
            return;
        }

        var limsVis = false;
        foreach (var val in visibleMaskSettings)
        {
            // Visible if any setting matches: Relax in relax mode, or Moves or Time when it is the
            // level's real limitation outside relax mode. E.g. [Moves] on a Time level stays
            // hidden.
            if ((val == GameLimitationForUI.Relax && ProfileAssistant.main.local_profile.RelaxMode) ||
                (val == GameLimitationForUI.Moves &&
                 LevelProfile.main.realLimitation == Limitation.Moves &&
                 !ProfileAssistant.main.local_profile.RelaxMode) ||
                (val == GameLimitationForUI.Time && LevelProfile.main.realLimitation == Limitation.Time && !ProfileAssistant.main.local_profile.RelaxMode))
            {
                limsVis = true;
                break;
            }
        }

        SetVisible(limsVis);
    }

    void SetVisible(bool v)
    {
        foreach (Transform a in transform)
        {
            a.gameObject.SetActive(v);
        }
    }
}
