/*
 * A side of a slot on the field: the four straight sides, the four corners and none.
 */
public enum Side
{
    Null,
    Top,
    Bottom,
    Left,
    Right,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
