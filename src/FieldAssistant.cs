/*
 * The field of the level being played.
 */
using UnityEngine;

public class FieldAssistant : MonoBehaviour
{
    public static FieldAssistant main;

    /// <summary>
    /// True while the field is being made.
    /// </summary>
    public bool FieldCreation;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Starts LevelProfile.main: the field page opens.
    /// </summary>
    public void StartLevel()
    {
        UIAssistant.main.ShowPage("Field");
    }
}
