/*
 * The chip colours of the game, by colour id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorGroupAssistant : MonoBehaviour
{
    public static ColorGroupAssistant main;

    public List<ContentColorItem> colorItems = new List<ContentColorItem>();

    void Awake()
    {
        main = this;
    }

    public ContentColorItem GetColorItemById(int colorId)
    {
        return colorItems.Find(x => x.colorId == colorId);
    }
}
