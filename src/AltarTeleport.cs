/*
 * The altar that the teleport stones fly to when the game is finished: each stone that arrives
 * lights the stage named after it, and the altar tells of it in its cloud.
 */
using System;
using UnityEngine;

public class AltarTeleport : AltarBuilding
{
    Action cloudHidden;

    /// <summary>
    /// Sends every stone that has not arrived yet.
    /// </summary>
    public void Finish()
    {
        foreach (TeleportStone stone in FindObjectsOfType<TeleportStone>())
            if (!stone.IsFinished)
                stone.Launch();
    }

    public void SetStage(string stoneName)
    {
        Transform stage = transform.FindDeepChild(stoneName, true);
        if (stage)
            stage.gameObject.SetActive(true);
    }

    public void ShowCloud(Action hidden)
    {
        cloudHidden = hidden;
        ShowDialogCloud();
    }

    protected override void DialogCloudWasHidden(DialogCloud dialog)
    {
        base.DialogCloudWasHidden(dialog);
        if (cloudHidden != null)
            cloudHidden();
        cloudHidden = null;
    }
}
