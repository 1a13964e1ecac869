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
    /// <summary>
    /// The game has one world map, so there is no world picker.
    /// </summary>
    public bool OneMapGame;
    /// <summary>
    /// Playing a level spends no life.
    /// </summary>
    public bool InfinityLife;
    /// <summary>
    /// Where the maps come from.
    /// </summary>
    public AssetsPathType AssetsBundlesType;

    void Awake()
    {
        main = this;
    }
}
