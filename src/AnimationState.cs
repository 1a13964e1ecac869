/*
 * Values of the count of UI animations under way (CPanel.uiAnimation): None is no animation.
 */
public enum AnimationState
{
    None = 0,
}
