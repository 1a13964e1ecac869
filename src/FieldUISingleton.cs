/*
 * The UI over the field (the level's HUD): what flies from the field looks for its target here.
 */
using UnityEngine;

public class FieldUISingleton : MonoBehaviour
{
    public static FieldUISingleton main;

    void Awake()
    {
        main = this;
    }
}
