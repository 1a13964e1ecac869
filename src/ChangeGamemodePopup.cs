/*
 * Lets the player pick relax, move-limited or time-limited play and saves the choice to the
 * profile. Opening it records once that the popup has been seen, and the toggle states refresh one
 * frame after enabling.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class ChangeGamemodePopup : MonoBehaviour
{
    void OnEnable()
    {   
        if (!ProfileAssistant.main.local_profile.ChangeGameplayModePopupShowed)
        {
            ProfileAssistant.main.local_profile.ChangeGameplayModePopupShowed = true;
            ProfileAssistant.main.SaveUserInventory();
        }

		Timing.RunCoroutine(UpdateTogglesCoroutine());
    }

	private IEnumerator<float> UpdateTogglesCoroutine()
	{
		yield return Timing.WaitForOneFrame;

		var modeToggles = this.GetComponentsInChildren<GameModeToggle>();
		foreach (var t in modeToggles)
		{
			if (t)
			{
				t.UpdateValue();
			}
		}
	}

    public void ToggleChanged(bool val, GameLimitationForUI type)
    {
        // Switching a toggle off is ignored, so only a newly chosen mode is applied.
        if (val)
        {
            SetGameMode(type);
        }
    }

    public void SetGameMode(GameLimitationForUI gameplayType)
    {
        UnityEngine.Debug.LogFormat("SetGameplayMode = {0}", gameplayType.ToString());
        switch (gameplayType)
        {
            case GameLimitationForUI.Relax:
                // Relax leaves DominantGameplayMode as it was and only sets the relax flag.
                ProfileAssistant.main.local_profile.RelaxMode = true;
                break;
            case GameLimitationForUI.Moves:
                GameVariant.main.DominantGameplayMode = GameplayMode.Moves;
                ProfileAssistant.main.local_profile.RelaxMode = false;
                break;
            case GameLimitationForUI.Time:
                GameVariant.main.DominantGameplayMode = GameplayMode.Time;
                ProfileAssistant.main.local_profile.RelaxMode = false;
                break;
        }

        // Values that match no case change nothing but still save.
        ProfileAssistant.main.SaveUserInventory();
    }
}
