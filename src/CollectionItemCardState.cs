/*
 * State of one collection card.
 */
public enum CollectionItemCardState
{
    Locked,
    Unlocked,
    Done,
}
