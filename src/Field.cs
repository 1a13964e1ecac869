/*
 * The data of the field being played, taken from LevelProfile.main: its colours and their shares.
 */
using System.Collections.Generic;
using System.Linq;

public class Field
{
    public List<ContentColorItem> colorItems;
    /// <summary>
    /// The sum of the colours' shares: the simple chips' share in a generator's draw.
    /// </summary>
    public int simpleChipSumPortions;

    public Field(LevelProfile level)
    {
        colorItems = level.colorItems.Select(x => x.Clone()).ToList();
        simpleChipSumPortions = colorItems.Sum(x => x.Portion);
    }

    /// <summary>
    /// A colour id drawn by the colours' shares.
    /// </summary>
    public int GetRandomSimpleChipColorId()
    {
        int number = UnityEngine.Random.Range(0, simpleChipSumPortions);
        foreach (ContentColorItem item in colorItems)
        {
            number -= item.Portion;
            if (number < 0)
                return item.colorId;
        }
        return colorItems[0].colorId;
    }
}
