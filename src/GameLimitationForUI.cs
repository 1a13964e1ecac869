/*
 * The play modes the player can pick on the change-game-mode page.
 */
public enum GameLimitationForUI
{
    Relax,
    Moves,
    Time,
}
