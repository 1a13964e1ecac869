/*
 * Counting achievement: boosters used; the requirement's typeParam names which booster.
 */
public class AchievUseBooster : AchievCounter
{
}
