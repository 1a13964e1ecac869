/*
 * A chip colour: its id (1-based; a chip's id is colorId - 1), its share among a level's new
 * chips and its colour for score bubbles.
 */
using System;
using UnityEngine;

[Serializable]
public class ContentColorItem
{
    public int colorId;
    public int Portion = 1;
    public Color color = Color.white;

    public ContentColorItem Clone()
    {
        return (ContentColorItem)MemberwiseClone();
    }
}
