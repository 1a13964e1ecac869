/*
 * Freezes the session timer for freezeSeconds: if a Launcher is set, a pooled or newly created UI
 * object flies to the time flyer target and, on arrival, returns to the pool and starts the
 * freeze. The booster reports success and destroys its own GameObject at once, without waiting for
 * the flight.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using Random = UnityEngine.Random;
using UnityEngine;

/// <summary>
/// Класс реализующий замораживание игрового времени.
/// </summary>
public class ZXSUBoosterFreezeTime : SUBoosterBase
{
    public GameObject freezeActionPrefab;

    /// <summary>
    /// Объект интерфейса, летящий к таймеру.
    /// </summary>
    public GameObject flyerUIPrefab;

    /// <summary>
    /// Время заморозки (в секундах).
    /// </summary>
    public int freezeSeconds = 60;

    protected override void BoosterActivation()
    {
        if (Launcher != null)
        {
            FlyerTarget target = FindObjectsOfType<FlyerTarget>().FirstOrDefault(x => x.flyerType == IconFlyer.FlyerType.Time);
            var obj = PoolManager.main.GetObject("FreezeTimeUI");
            if (!obj)
            {
                obj = Instantiate(flyerUIPrefab, SessionAssistant.main.BaseUI.transform);
                var scale = obj.transform.localScale;
                obj.transform.localScale = scale;
            }
            Launcher.MoveToTargetUI(target.gameObject, obj, () =>
            {
                var o = obj.GetComponent<PoolObject>();
                o.ReturnToPool();
                if (!SessionAssistant.main.timeIsFreeze)
                {
                    SessionAssistant.main.timeIsFreeze = true;
                    // The unfreeze timer runs on MEC without CancelWith, so it keeps going after
                    // this booster's GameObject is destroyed; while time is already frozen, a new
                    // arrival neither restarts nor extends it.
                    Timing.RunCoroutine(RunTimerForFreezingCoroutine());
                }
            });
        }
        StartCoroutine(BoosterRoutine());
    }

    IEnumerator<float> RunTimerForFreezingCoroutine()
    {
        yield return Timing.WaitForSeconds(freezeSeconds);
        SessionAssistant.main.timeIsFreeze = false;
    }

    private IEnumerator BoosterRoutine()
    {
        Debug.Log("FreezeTime");
        BoosterSuccess();
        Destroy(gameObject);
        yield return 0;
    }
}
