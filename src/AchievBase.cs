/*
 * Holds one achievement: its requirement, opaque saved state, claimed flag per cup tier and the
 * tier ready to claim. It turns these into progress numbers and text for display. Subclasses
 * supply evaluation and state through the virtual methods, which return zero here. Claiming adds
 * seeds to the local profile and disables the popup close button until the reward flyer finishes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AchievBase
{
	public object currState;
	/// <summary>
	/// 0 means no cup is ready, 1 to 3 is the tier to claim, and -1 means the third tier was
	/// claimed.
	/// </summary>
	public int NeedTakeCup;
	public bool[] isRewardToken = new bool[ 3 ];
	public AchieveRequirements requirement = new AchieveRequirements();

	protected Button mCloseButton;

	[Serializable]
	public class AchieveRequirements
	{
		public achievGlobalTypes globalType;
		public achievTypes type;
		public String stringID = String.Empty;
		public String typeParam = String.Empty;
		public String map = String.Empty;
		public String title = String.Empty;
		public String description = String.Empty;
		public int[] aimArray = new int[ 3 ];

		/// <summary>
		/// GetStringIdByTypes in AchievAssistant must produce the same format for lookups to match.
		/// </summary>
		public void CreateStringId()
		{
			this.stringID = String.Format( "{0}_{1}_{2}_{3}", this.globalType.ToString(), this.type.ToString(), this.typeParam, this.map );
		}
	}

	protected virtual int GetUsageQ()
	{
		return 0;
	}

	public virtual int Check()
	{
		return 0;
	}

	public virtual int initFromJsonObj( object param )
	{
		return 0;
	}

	public virtual int SetNewData( object param )
	{
		return 0;
	}

	public virtual void TakeReward( GameObject rewardicon, Button closeBtn, int globalRewardValue = 0 )
	{
		// The close button must be set, because EnableCloseButton dereferences it without a check.
		mCloseButton = closeBtn;
		EnableCloseButton( false );

		if( this.NeedTakeCup > 0 )
		{
			// Example: NeedTakeCup 2 marks isRewardToken[1], pays localRewards[1] for a Local
			// achievement and resets to 0; claiming tier 3 sets -1 instead.
			this.isRewardToken[ NeedTakeCup - 1 ] = true;
			int reward = (this.requirement.globalType != achievGlobalTypes.Local) ? 
						globalRewardValue : AchievAssistant.main.localRewards[ NeedTakeCup - 1 ];
			this.WinGold( rewardicon, reward );

			NeedTakeCup = ( NeedTakeCup == 3 ) ? -1 : 0;
		}
	}

	public virtual int GetCupProgressInOneDigit()
	{
		if( this.NeedTakeCup == 0 )
		{
			for( int i = 0; i < isRewardToken.Length; i++ )
			{
				if( !isRewardToken[ i ] )
				{
					return GetUsageQForCupByInd( i, GetUsageQ() );
				}
			}
		}
		else if( NeedTakeCup == -1 )
		{
			return requirement.aimArray[ requirement.aimArray.Length - 1 ];
		}
		else if( NeedTakeCup > 0 )
		{
			return requirement.aimArray[ NeedTakeCup - 1 ];
		}

		return 0;
	}

	public virtual float GetCupCompletionPercent()
	{
		if( this.NeedTakeCup == 0 )
		{
			for( int i = 0; i < isRewardToken.Length; i++ )
			{
				if( !isRewardToken[ i ] )
				{
					int arrCupAim = requirement.aimArray[ i ];
					int usageQ = GetUsageQForCupByInd( i, GetUsageQ() );
					return ( usageQ * 100f ) / arrCupAim;
				}
			}
		}
		else if( NeedTakeCup == -1 || NeedTakeCup > 0)
		{
			return 100.0f;
		}

		return 0.0f;
	}

	/// <summary>
	/// Tiers are cumulative: progress toward a tier is the usage minus the sum of all earlier aims.
	/// For example, aims {5, 10, 20} and usage 12 give 12 - 5 = 7 for tier index 1.
	/// </summary>
	protected virtual int GetUsageQForCupByInd( int ind, int usageQ )
	{
		int shifting = 0;

		for( int i = ind - 1; i >= 0; i-- )
		{
			shifting += requirement.aimArray[ i ];
		}

		return usageQ - shifting;
	}

	public virtual String GetCupCompletionText()
	{
		int cupAim = 0;

		if( NeedTakeCup == 0 )
		{
			for( int i = 0; i < isRewardToken.Length; i++ )
			{
				if( !isRewardToken[ i ] )
				{
					cupAim = requirement.aimArray[ i ];
					break;
				}
			}
		}
		else if( NeedTakeCup == -1 )
		{
			cupAim = requirement.aimArray[ requirement.aimArray.Length - 1 ];
		}
		else if( NeedTakeCup > 0 )
		{
			cupAim = requirement.aimArray[ NeedTakeCup - 1 ];
		}

		return String.Format( "{0} / {1}", GetCupProgressInOneDigit(), cupAim );
	}

	public void WinGold( GameObject rewardIcon, int inventoryValue )
	{
		ProfileAssistant.main.RealLocalProfile[ "seed" ] += inventoryValue;
		UserProfileUtils.WriteLocalProfileOnDevice();
		FlyerHelper.LaunchHangingFromTemplate(
			new IconFlyerData
			{
				key = "seed",
				startPos = rewardIcon.transform.position,
				itemCount = inventoryValue
			},
			null,
			null,
			() => {
				EnableCloseButton( true );
			}
		);
	}

	protected void EnableCloseButton( bool enable )
	{
		mCloseButton.interactable = enable;
	}

	public virtual bool isStemTextIsActive()
	{
		return true;
	}
}
