/*
 * Where on the map a level was started from.
 */
public enum LevelMapType
{
    LevelButton,
    Altar,
}
