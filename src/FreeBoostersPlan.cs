/*
 * Which level gives which booster free once (the booster tutorial's step, or a skip before it).
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FreeBoosterData
{
    public int levelToFree;
    public string boosterID;
}

public class FreeBoostersPlan : MonoBehaviour
{
    public FreeBoosterData[] FreeBoosterDataArr = new FreeBoosterData[0];

    public void ShowFreeBoosterWithoutCutScena(string boosterID)
    {
        BoosterList.freeBoosters.Add(boosterID);
    }

    public IEnumerator FindBoosterListAndAddFreeBoosterRoutine(string boosterID)
    {
        while (FindObjectOfType<BoosterList>() == null)
            yield return 0;
        BoosterList.freeBoosters.Add(boosterID);
    }

    public void PrepareInfinityBoosterAndPresentAfterLevel(string boosterID)
    {
    }
}
