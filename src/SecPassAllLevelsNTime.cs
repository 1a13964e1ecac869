/*
 * World achievement: every level of the world passed N times, that is its level record's Stage
 * at N or more. The aim is the number of the world's levels, known once the world is loaded
 * (Level.all); the count is read from the profile on each check, like AchievPassDiffLevels.
 */
using System.Collections.Generic;
using System.Linq;

public class SecPassAllLevelsNTime : SecAchievBase
{
	private int mTimes;

	public SecPassAllLevelsNTime( int times )
	{
		mTimes = times;
	}

	public override int Check()
	{
		List<LevelProfile> levels = Level.all.Values
			.Select( x => x.FirstStageProfile )
			.Where( x => x.world.ToString() == requirement.map )
			.ToList();

		// Before the world's levels are loaded there is nothing to compare with.
		if( levels.Count == 0 )
		{
			return NeedTakeCup;
		}

		requirement.aimArray = new int[] { levels.Count, levels.Count, levels.Count };

		Dictionary<int, LevelInfo> records = ProfileAssistant.main.local_profile.levels.container;
		LevelInfo record;
		mCount = levels.Count( x => records.TryGetValue( x.level, out record ) && record.Stage >= mTimes );
		currState = mCount;

		return base.Check();
	}

	public override int initFromJsonObj( object param )
	{
		return 0;
	}

	public override int SetNewData( object param )
	{
		return Check();
	}
}
