/*
 * A popup that lays itself out again when the screen turns.
 */
public interface IOrientationUpdateListener
{
    void OrientationChanged(bool visible);
}
