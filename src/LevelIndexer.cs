/*
 * A level number for each path of the map: path 0 is the main road, other paths are branches.
 * A new indexer stands at level 1 of the main road; a path never set reads as 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class LevelIndexer
{
    Dictionary<int, int> levels = new Dictionary<int, int> { { 0, 1 } };

    public int this[int path]
    {
        get
        {
            int level;
            return levels.TryGetValue(path, out level) ? level : 0;
        }
        set
        {
            levels[path] = value;
        }
    }

    public LevelIndexer GetClone()
    {
        LevelIndexer result = new LevelIndexer();
        result.levels = new Dictionary<int, int>(levels);
        return result;
    }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(levels);
    }

    /// <summary>
    /// Empty text keeps the current levels.
    /// </summary>
    public void FromJson(string json)
    {
        if (string.IsNullOrEmpty(json))
            return;
        levels = JsonConvert.DeserializeObject<Dictionary<int, int>>(json) ?? levels;
    }
}
