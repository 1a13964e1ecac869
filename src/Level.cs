/*
 * Levels of the map.
 */
public class Level
{
    /// <summary>
    /// The id of a level: its number on the main road (path 0), or path * 1000 + number on a branch.
    /// </summary>
    public static int GetLevelId(int path, int levelNumber)
    {
        return path == 0 ? levelNumber : path * 1000 + levelNumber;
    }
}
