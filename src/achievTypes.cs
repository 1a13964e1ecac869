/*
 * What an achievement counts. The Sec* kinds are the world achievements that AchievAssistant
 * makes for each world (CreateRequirementsForWorld); the rest come from the requirement list.
 */
public enum achievTypes
{
	UseBandit,
	CollectResources,
	DestroySlotContent,
	GetMineResources,
	PassDifferentLevels,
	PassMap,
	PassOneLevel,
	UseBooster,
	UseLightning,
	SecAllLevels1Time,
	SecAllLevels2Time,
	SecAllLevels3Time,
	SecHelpAllCharacters,
	SecBuildAllMines,
	SecModernAllMines,
	SecBuildAllBuildings,
}
