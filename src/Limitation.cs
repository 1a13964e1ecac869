/*
 * What limits a level being played: nothing (relax mode), moves or time.
 */
public enum Limitation
{
    None,
    Moves,
    Time,
}
