/*
 * Spawns a booster prefab's power-ups onto the field at this UI object's position and hands them
 * to the session to collapse. Launch starts the coroutine, which first waits for UI animation to
 * end. It then spawns the chips and shrinks this copy to zero, and CleanUp destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BanditBonusFlyer : MonoBehaviour
{
    public void Launch(string boosterPrefabName)
    {
        StartCoroutine(LaunchCoroutine(boosterPrefabName));
    }

    IEnumerator LaunchCoroutine(string boosterPrefabName)
    {
        // Spawning waits, one frame at a time, until CPanel.uiAnimation drops to zero.
        while (CPanel.uiAnimation > 0)
        {
            yield return 0;
        }

        var boosterPrefab = ContentAssistant.main.GetPrefab<SUBoosterBase>(boosterPrefabName);
        var powerUps = new List<Chip>();

        foreach (var powerup in boosterPrefab.powerups)
        {
            // Ladybird entries become a free bird, and any other name is passed on as a power-up
            // type. Both convert this object's position as a screen point.
            if (powerup == "Ladybird")
            {
                Vector3 powerup_pos = SessionAssistant.main.FieldCamera.ScreenToWorldPoint(transform.position);
                var freebird = FieldAssistant.main.AddFreeBirdFromPosition(powerup_pos);
                powerUps.Add(freebird);
            }
            else
            {
                Vector3 powerup_pos = SessionAssistant.main.FieldCamera.ScreenToWorldPoint(transform.position);
                Chip powerup_chip = FieldAssistant.main.AddPowerupFromPosition(powerup, powerup_pos);
                powerUps.Add(powerup_chip);
            }
        }

        iTween.ScaleTo
        (
          gameObject,
            iTween.Hash
            (
               "scale", Vector3.zero,
               "delay", 0.3f,
               "time", 2.5f,
               "easeType", iTween.EaseType.linear,
               "onComplete", "CleanUp"
            )
        );

        SessionAssistant.main.CollapsePowerupsAndContinue(powerUps, true);

    }

    void CleanUp()
    {
        Destroy(this.gameObject);
    }
}
