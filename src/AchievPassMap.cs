/*
 * Counting achievement: maps passed. SelectMap.FinishMapData reports a finished map with a
 * PassMapData whose mapQ is the number of maps it adds.
 */
public class AchievPassMap : AchievCounter
{
	protected override int GetIncrement( object param )
	{
		return ( (PassMapData)param ).mapQ;
	}
}
