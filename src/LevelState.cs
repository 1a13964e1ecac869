/*
 * The stage values of a level record: Incomplete is a level not passed yet.
 */
public enum LevelState
{
    Incomplete = 0,
}
