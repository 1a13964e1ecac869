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
}
