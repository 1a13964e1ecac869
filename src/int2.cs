/*
 * A pair of ints: a slot's coordinate on the field (x to the right, y up).
 */
using System;

[Serializable]
public struct int2 : IEquatable<int2>
{
    public int x;
    public int y;

    public int2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static int2 operator +(int2 a, int2 b)
    {
        return new int2(a.x + b.x, a.y + b.y);
    }

    public static int2 operator -(int2 a, int2 b)
    {
        return new int2(a.x - b.x, a.y - b.y);
    }

    public static int2 operator *(int2 a, int b)
    {
        return new int2(a.x * b, a.y * b);
    }

    public static bool operator ==(int2 a, int2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(int2 a, int2 b)
    {
        return !(a == b);
    }

    public bool Equals(int2 other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is int2 && this == (int2)obj;
    }

    public override int GetHashCode()
    {
        return x * 1000 + y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }

    /// <summary>
    /// Whether the point lies in the rectangle from (minX, minY) to (maxX, maxY), edges included.
    /// </summary>
    public bool IsItHit(int minX, int minY, int maxX, int maxY)
    {
        return x >= minX && x <= maxX && y >= minY && y <= maxY;
    }
}
