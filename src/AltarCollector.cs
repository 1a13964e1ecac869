/*
 * The altar that collects items from two sets of levels: each level of RewardLevels1 and
 * RewardLevels2 carries the altar's item until it is passed, and the altar has something to offer
 * once all of them are passed.
 */
using System.Linq;

public class AltarCollector : AltarBuilding
{
    public string[] RewardLevels1 = new string[0];
    public string[] RewardLevels2 = new string[0];

    protected override void ParseRewards(string[] rewardLevels)
    {
        base.ParseRewards(RewardLevels1.Concat(RewardLevels2).ToArray());
    }
}
