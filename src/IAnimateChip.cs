/*
 * A chip whose logic names the animation clips it plays.
 */
public interface IAnimateChip
{
    string[] GetClipNames();
}
