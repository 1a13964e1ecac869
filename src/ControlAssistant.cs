/*
 * The player's pointer and keys as the game reads them.
 */
using UnityEngine;

public class ControlAssistant : MonoBehaviour
{
    public static ControlAssistant main;

    void Awake()
    {
        main = this;
    }

    public bool ShiftPressed
    {
        get
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }
    }

    /// <summary>
    /// The pointer's position on the screen.
    /// </summary>
    public Vector2 GetVectorFromTouch()
    {
        return Input.mousePosition;
    }
}
