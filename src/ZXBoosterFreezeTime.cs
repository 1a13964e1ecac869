using System.Collections;
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

public class ZXBoosterFreezeTime: IBoosterLogicPrimitive
{
    public GameObject freezeActionPrefab;
    public static bool busy = false;
    BoosterButton booster;

    public void BoosterActivate()
    {
    }

    IEnumerator FreezeTime()
    {
        yield return 0;
    }
}
