/*
 * State of the chest of one collection set.
 */
public enum CollectionGroupState
{
    Locked,
    Unlocked,
    Done,
}
