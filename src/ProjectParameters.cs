/*
 * Project-wide settings, set on the game's root object.
 */
using System.Collections.Generic;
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
    /// <summary>
    /// How long a destroyed chip stays in its slot, in seconds.
    /// </summary>
    public float chip_destroy_delay = 0.2f;
    /// <summary>
    /// The praises a combo shows, one at random.
    /// </summary>
    public List<ComboFeedback.Feedback> feedbacks = new List<ComboFeedback.Feedback>();

    void Awake()
    {
        main = this;
    }
}
