/*
 * Counting achievement: level wins, a level passed again counting again.
 */
public class AchievPassOneLevel : AchievCounter
{
}
