/*
 * Project-wide settings, set on the game's root object.
 */
using UnityEngine;

public class ProjectParameters : MonoBehaviour
{
    public static ProjectParameters main;

    public int dailyreward_hour;
    public bool RelaxModeTurnOnByDefault;
    /// <summary>
    /// The items, and their counts as text, that the first Facebook login gives.
    /// </summary>
    public StringPairContainer firstFBLoginReward = new StringPairContainer();

    void Awake()
    {
        main = this;
    }
}
