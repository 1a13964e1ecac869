/*
 * The limit a level is played with: moves or time.
 */
public enum GameplayMode
{
    Moves,
    Time,
}
