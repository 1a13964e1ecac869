/*
 * Settings of this variant of the game.
 */
using UnityEngine;

public class GameVariant : MonoBehaviour
{
    public static GameVariant main;

    public GameplayMode DominantGameplayMode;
    public bool CanUserChangeMode;
    /// <summary>
    /// Levels are started from one Play button instead of from their buttons on the map.
    /// </summary>
    public bool UnitedPlayButtonOnMap;

    void Awake()
    {
        main = this;
    }
}
