/*
 * Paths of the map: the main road (path 0); a branch is numbered after the main level it leaves.
 */
public enum PathMap
{
    Default = 0,
    Base = 0,
}
