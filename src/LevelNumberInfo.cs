/*
 * A level named in a view by its path and its number on that path.
 */
using System;

[Serializable]
public class LevelNumberInfo
{
    public int Path;
    public int Number;

    public int RealLevelNumber => Path == 0 ? Number : Path;

    public int GetLevel()
    {
        return Level.GetLevelId(Path, Number);
    }
}
