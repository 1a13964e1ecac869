/*
 * An int that profile containers can hold and clone; converts to and from int.
 */
using System;

public class IntClonable : ICloneable
{
    public int value;

    public object Clone()
    {
        return MemberwiseClone();
    }

    public static implicit operator int(IntClonable number)
    {
        return number == null ? 0 : number.value;
    }

    public static implicit operator IntClonable(int number)
    {
        return new IntClonable { value = number };
    }
}
