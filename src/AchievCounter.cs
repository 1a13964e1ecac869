/*
 * An achievement that counts events (the value ChangeAchievState passes), as AchievBandit does.
 * The count stops at the sum of the three aims; cup i is reached when the count covers the aims
 * of cups 1..i.
 */
using System;
using UnityEngine;

public class AchievCounter : AchievBase
{
	protected int mCount;

	public override int Check()
	{
		int taken = 0;
		for( int i = 0; i < isRewardToken.Length; i++ )
		{
			if( !isRewardToken[ i ] )
			{
				break;
			}
			taken++;
		}

		if( taken == isRewardToken.Length )
		{
			NeedTakeCup = -1;
		}
		else
		{
			int aim = 0;
			for( int i = 0; i < requirement.aimArray.Length; i++ )
			{
				aim += requirement.aimArray[ i ];
				if( mCount >= aim && !isRewardToken[ i ] )
				{
					NeedTakeCup = i + 1;
					break;
				}
			}
		}

		return NeedTakeCup;
	}

	public override int initFromJsonObj( object param )
	{
		return AddCount( Convert.ToInt32( param ) );
	}

	public override int SetNewData( object param )
	{
		if( param == null )
		{
			Debug.Log( GetType().Name + " param == null" );
			return 0;
		}

		return AddCount( GetIncrement( param ) );
	}

	/// <summary>
	/// How much one ChangeAchievState value adds to the count.
	/// </summary>
	protected virtual int GetIncrement( object param )
	{
		return Convert.ToInt32( param );
	}

	protected int AddCount( int value )
	{
		int finalAim = 0;
		foreach( int aim in requirement.aimArray )
		{
			finalAim += aim;
		}

		mCount = Math.Min( mCount + value, finalAim );
		currState = mCount;
		return Check();
	}

	protected override int GetUsageQ()
	{
		return mCount;
	}
}
