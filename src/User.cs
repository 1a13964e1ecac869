/*
 * A player as the profile and the friends list know it: name, Facebook id and the best score of
 * each level.
 */
using System.Collections.Generic;

public class User
{
    public string name = string.Empty;
    public string facebookID = string.Empty;
    public Dictionary<int, int> score = new Dictionary<int, int>();
    /// <summary>
    /// The id of the level the player has reached.
    /// </summary>
    public int lastLevelId;

    /// <summary>
    /// The best score of the level, 0 when it was never played.
    /// </summary>
    public int GetScore(int level)
    {
        int value;
        return score.TryGetValue(level, out value) ? value : 0;
    }
}
