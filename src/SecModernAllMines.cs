/*
 * World achievement: mines upgraded.
 */
public class SecModernAllMines : SecAchievBase
{
}
