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

    /// <summary>
    /// Waits for the level's booster buttons, gives the booster free and hands its button to the
    /// cut-scene as the target of its step.
    /// </summary>
    public IEnumerator FindBoosterListAndAddFreeBoosterRoutine(string boosterID)
    {
        while (FindObjectOfType<BoosterList>() == null)
            yield return 0;
        BoosterList.freeBoosters.Add(boosterID);
        CutScene.main.targetUIButtonObj = System.Array.Find(FindObjectOfType<BoosterList>().GetComponentsInChildren<BoosterButton>(), x => x.boosterItemId == boosterID).gameObject;
    }

    public void PrepareInfinityBoosterAndPresentAfterLevel(string boosterID)
    {
    }
}
