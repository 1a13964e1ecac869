/*
 * World achievement: mines built.
 */
public class SecBuildAllMines : SecAchievBase
{
}
