/*
 * The states of an altar (a character on the map), saved as numbers in the profile, in the order
 * the altar goes through them; a new altar starts at TutorialDisable, a deactivated one is
 * HideObject.
 */
public enum AltarState
{
    HideObject = -1,
    TutorialDisable = 0,
    TutorialShow,
    Show,
    WindowUnlock,
    CanObtainReward,
    Normal,
    TutorialComplete,
}
