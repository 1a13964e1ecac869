/*
 * Project-wide settings, set on the game's root object.
 */
using UnityEngine;

public class ProjectParameters : MonoBehaviour
{
    public static ProjectParameters main;

    public int dailyreward_hour;
    public bool RelaxModeTurnOnByDefault;

    void Awake()
    {
        main = this;
    }
}
