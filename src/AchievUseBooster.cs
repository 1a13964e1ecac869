/*
 * Counting achievement: boosters used, in-level and start-level ones (each use reports 1).
 */
public class AchievUseBooster : AchievCounter
{
}
