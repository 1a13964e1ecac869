/*
 * State of a world (map) card.
 */
public enum MapCardState
{
    Locked,
    Unlocked,
    UnlockedTemporally,
    Done,
}
