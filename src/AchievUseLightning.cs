/*
 * Counting achievement: lightnings used.
 */
public class AchievUseLightning : AchievCounter
{
}
