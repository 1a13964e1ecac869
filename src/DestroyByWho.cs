/*
 * What destroyed a field object; the score table is looked up by it.
 */
public enum DestroyByWho
{
    Unknown,
    Matching,
    BombExplotion,
    Booster
}
