/*
 * Whether a map tutorial shows before or after its building enters a state.
 */
public enum StateAnchor
{
    Before,
    After,
}
