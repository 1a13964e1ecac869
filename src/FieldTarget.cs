/*
 * The kinds of goal a level can have.
 */
public enum FieldTarget
{
    Color,
    SugarDrop,
    Duel,
    Score,
}
