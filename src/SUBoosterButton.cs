/*
 * A start-level booster's button; bag holds the ids of the boosters chosen for the next level.
 */
using System.Collections.Generic;
using UnityEngine;

public class SUBoosterButton : MonoBehaviour
{
    public static List<string> bag = new List<string>();

    /// <summary>
    /// No booster is chosen any more.
    /// </summary>
    public static void Reset()
    {
        bag.Clear();
    }
}
