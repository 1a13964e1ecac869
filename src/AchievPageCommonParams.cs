/*
 * Stores the index of the last shown achievement page between openings.
 */
using UnityEngine;

public class AchievPageCommonParams : MonoBehaviour
{
    public int currentPage {
        get;
        set;
    }
}
