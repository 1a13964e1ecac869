/*
 * What a target selector looks for on the field, in the order of its priorities.
 */
public enum TargetPriorityTypes
{
    RandomChip,
    BestCombination,
    Bonus,
    Stone,
    Block,
    BlockCanContainsChip,
    Scores,
    Jelly,
    TargetColor,
    Trailer,
    SugarDrop
}
