/*
 * World achievement: open-level buildings bought (OpenLevelBuilding and AirStation report each purchase).
 */
public class SecBuildAllBuildings : SecAchievBase
{
}
