/*
 * The channels of the game's debug log.
 */
namespace UnityEngine
{
    /// <summary>
    /// DebugHelper writes the value's name in square brackets before each message, so renaming a
    /// value renames its channel in every logged line.
    /// </summary>
    public enum DebugName
    {
        Achievements,
        ChipDestroying,
        ChipStates,
        CutScene,
        Facebook,
        Ladybird,
        Leaderboard,
        LevelMap,
        LevelTargets,
        MapEventAssistant,
        MapTutorials,
        MUBoosters,
        ObjectGenerator,
        Score,
        SessionAssistant,
        Sound,
        SUBooster,
        TargetSelector,
    }
}
