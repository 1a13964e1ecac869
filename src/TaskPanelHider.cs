/*
 * Handles a pointer-down on this element by firing OnPointerDownEvent and then handing the same
 * tap to the map. The screen point becomes a map camera world point, and a MEC coroutine waits
 * until CPanel.uiAnimation is no longer above zero before calling LevelMap.main.ProcessClick.
 */
using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TaskPanelHider : MonoBehaviour, IPointerDownHandler
{
    public UnityEvent OnPointerDownEvent;

    private void OnEnable()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (CPanel.uiAnimation > 0)
            return;

        OnPointerDownEvent.Invoke();

        Vector3 click = LevelMap.main.mapCamera.ScreenPointToRay(eventData.position).origin;
        WaitAndClickOnMap(click);
    }

    void WaitAndClickOnMap(Vector2 point)
    {
        Timing.RunCoroutine(WaitAndClickOnMapRoutine(point));
    }

    IEnumerator<float> WaitAndClickOnMapRoutine(Vector2 point)
    {
        yield return Timing.WaitUntilFalse(() => CPanel.uiAnimation > 0);
        LevelMap.main.ProcessClick(point);
    }
}
