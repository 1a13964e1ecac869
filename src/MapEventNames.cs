/*
 * Names of the events that MapEventAssistant queues on the map.
 */
public enum MapEventNames
{
    /// <summary>
    /// None is the first member, so its value is 0, which is what a field of this type holds before
    /// anything assigns it.
    /// </summary>
    None,
    Delay,
    OpenLevels,
    ShowCurrentLevel,
    CheckBuildingsState,
    GoToBuilding,
    GoToCharacter,
    ShowAltarBuilding,
    ShowDialogCloud,
    CharacterTutorial,
    ShowQuestBuilding,
    PurchaseQuestBuilding,
    QuestBuildingTutorial,
    OpenLevelBuildingTutor,
    GetBonusTutorial,
    OpenTrevelPopup,
    FlyVauchers,
    DailyBonusWindow,
    RewardLevelCommonWindow,
    RewardLevelBoosterWindow,
    TimeBombPopup,
    GameFinish,
}
