/*
 * The level's booster buttons; the ids in freeBoosters are used without being taken from the profile.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterList : MonoBehaviour
{
    public static List<string> freeBoosters = new List<string>();

    public static bool isFreeBooster(string boosterItemId)
    {
        return freeBoosters.Contains(boosterItemId);
    }

    /// <summary>
    /// The tutorial's booster comes first among the level's buttons.
    /// </summary>
    public void SortingLockedBoosterList()
    {
        if (CutScene.main && !string.IsNullOrEmpty(CutScene.main.CurrTutorBoosterId))
            transform.Find(CutScene.main.CurrTutorBoosterId)?.SetAsFirstSibling();
    }
}
