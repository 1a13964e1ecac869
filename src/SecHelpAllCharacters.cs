/*
 * World achievement: altars helped (AltarBuilding reports each one done).
 */
public class SecHelpAllCharacters : SecAchievBase
{
}
