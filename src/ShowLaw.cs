/*
 * When a help page stops showing: after it was shown once, or once its "don't show again" box is
 * ticked.
 */
public enum ShowLaw
{
    once,
    untilDeactivated,
}
