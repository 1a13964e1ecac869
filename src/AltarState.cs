/*
 * The states of an altar (a character on the map), saved as numbers in the profile; a new altar
 * starts at TutorialDisable, a deactivated one is HideObject. The tasks read the numbers: a helped
 * character is 4 (Normal) or HideObject, a waiting chest 5 (CanObtainReward).
 */
public enum AltarState
{
    HideObject = -1,
    TutorialDisable = 0,
    TutorialShow,
    Show,
    WindowUnlock,
    Normal,
    CanObtainReward,
    TutorialComplete,
}
