/*
 * Names of the badge counters kept in the profile.
 */
public enum NotificationCounterNames
{
    AchievementsCommon,
    AchievementsMap,
    CollectionsChest,
    CollectionsBuildingsPanel,
    CollectionsCharactersPanel,
    CollectionsObstaclesPanel,
    DailyBonus,
}
