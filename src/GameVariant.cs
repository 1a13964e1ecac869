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
    /// <summary>
    /// The level-win reward is the alchemist's: a bottle multiplies the coins by the level's stage.
    /// </summary>
    public bool AlchemistWinAward;
    /// <summary>
    /// The alchemist's coin multiplier for stage 1, 2, ...
    /// </summary>
    public float[] StageMultipliers = new float[0];

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// The coins' multiplier for a stage; 1 for a stage that has none.
    /// </summary>
    public float GetStageMultiplier(int stage)
    {
        return stage >= 1 && stage <= StageMultipliers.Length ? StageMultipliers[stage - 1] : 1f;
    }
}
