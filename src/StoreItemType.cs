/*
 * What a store item is, for the game's analytics of what is bought.
 */
public enum StoreItemType
{
    Booster,
    ExtraMove,
    ExtraTime,
    Life
}
