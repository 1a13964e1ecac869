/*
 * The size of a dialog cloud and the side its tail points to.
 */
public enum DialogCloudDirection
{
    SmallLeft,
    SmallRight,
    VeryBigRight,
    VeryBigUpWithRightTail,
}
