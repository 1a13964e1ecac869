/*
 * Stage values of a level record (LevelInfo.Stage): Idle is a level not passed yet.
 */
public static class Stage
{
    public const int Idle = 0;
}
