/*
 * Reward logic tied to a quest building, whose Launch only checks whether that building reference
 * is set.
 */
using UnityEngine;

public class RewardLogicQuest : RewardLogicBase
{
    //*** Field ***////
    public QuestBuilding TargetQuestBuilding;
	
    //*** Properties ***//
    //*** Methods ***//
    public override void Launch()
    {
        if (TargetQuestBuilding != null)
        {
            return;
        }
        
    }

    //*** Buildings methods ***//
}
