/*
 * A special object that a level's generators make now and then: its kind (Type, a prefab name),
 * its second name, its level and its share (Portion) among the simple chips' shares.
 */
using System;

[Serializable]
public class FieldObjectPortionInfo
{
    public string Type;
    public string SecondName;
    public int Level = 1;
    public int Portion;
}
