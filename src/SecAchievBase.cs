/*
 * A world achievement (the Sec* kinds): one step whose three aims are all the same number, the
 * count of things in the world (altars, mines, buildings, levels). When the count reaches it the
 * achievement has its one cup to claim (the last), and claiming it completes the achievement.
 */
public class SecAchievBase : AchievCounter
{
	public override int Check()
	{
		int last = isRewardToken.Length - 1;
		if( isRewardToken[ last ] )
		{
			NeedTakeCup = -1;
		}
		else if( mCount >= requirement.aimArray[ last ] )
		{
			NeedTakeCup = last + 1;
		}

		return NeedTakeCup;
	}
}
