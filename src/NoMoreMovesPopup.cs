/*
 * Handles the out-of-moves offer buttons. Either choice switches to the Field page, resumes play
 * and sends a cloned icon flying, handing the chosen SessionAssistant call to that flyer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NoMoreMovesPopup : MonoBehaviour
{

    public void AddExtraMoves()
    {
        AddExtra(() => SessionAssistant.main.AddExtraMoves());
    }

    public void AddExtraTime()
    {
        AddExtra(() => SessionAssistant.main.AddExtraTime());
    }


    void AddExtra(System.Action func)
    {
        if (CPanel.uiAnimation > 0) return;

        UIAssistant.main.ShowPage("Field");

        IconUIFlyer flyer = CreateFlyer();

        SessionAssistant.main.isPlaying = true;
        flyer.LaunchStraight(0.5f, func);
    }

    /// <summary>
    /// Clones the first active IconUIFlyer under this popup into BaseUI at the same world position,
    /// which keeps the clone out of the popup's hierarchy. It then points the clone's source at the
    /// clone's own FlyerTarget.
    /// </summary>
    private IconUIFlyer CreateFlyer()
    {
        IconUIFlyer source = GetComponentInChildren<IconUIFlyer>(false);
        GameObject o = Instantiate(source.gameObject, SessionAssistant.main.BaseUI.transform);
        o.transform.position = source.transform.position;
        Vector3 defScale = o.transform.localScale;
        o.transform.localScale = defScale;
        IconUIFlyer flyer = o.GetComponent<IconUIFlyer>();
        flyer.inventoryName = null;
        flyer.inventoryValue = 5;
        FlyerTarget flyerTarget = o.GetComponent<FlyerTarget>();
        flyer.flyerSource = flyerTarget;
        return flyer;
    }
}
