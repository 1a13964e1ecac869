/*
 * Tells whether the game is paused: a paused game has stopped time.
 */
using UnityEngine;

public class GamePauseController : MonoBehaviour
{
    public static GamePauseController main;

    void Awake()
    {
        main = this;
    }

    public bool IsGamePaused()
    {
        return Time.timeScale == 0;
    }
}
