/*
 * Records one player's attempt at one level for analytics and folds it into a stored per-level
 * record. Gameplay code calls the setters and counters while the level runs, then `SetVictory` and
 * `LevelComplete` at the end. `CreateServerData` starts a new `ServerLevelData` holding only the
 * level's identity and configuration. `MergeWithServerData` adds this attempt to it: the first win
 * copies the full snapshot, later wins add to sums and min/max, and losses only count. Call
 * `SetLimitationMoves` and `SetExtraMovesUsed` before `SetMovesMade`, and `SetLimitationTime`
 * before `SetSpendTimeInTimeLevel`, because both results are derived from those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public class AnalyticsLevelInfo
{
	public enum LevelFinishType
	{
		Win,
		Loss,
		Quit
	}

	/// <summary>
	/// Stored as given and copied onto the server record at every merge, replacing whatever
	/// estimation it held, including with null if `SetEstimation` was never called.
	/// </summary>
	private ServerLevelEstimateData mLevelEstimation;
	/// <summary>
	/// If `SetVictory` is never called this stays at the enum's default value, `Win`, so the merge
	/// treats the attempt as a win.
	/// </summary>
	private AnalyticsLevelInfo.LevelFinishType mFinishType;

	private int mFirstStarScore;
	private int mSecondStarScore;
	private int mThirdStarScore;
	private int mLimitationMoves;
	private int mLimitationTime;
	private int mRelaxMode;
	private int mLevelTutShow;
	private int mMovesMade;
	private int mShuffleCount;
	private int mSpendTime;
	private int mSpendTimeInTimeLevel;
	private int mExtraMovesUsed;
	private int mExtraMovesBought;
	private int mExtraTimeUsed;
	private int mExtraTimeBought;

	private InventoryContainer mBonusesUsed = new InventoryContainer();
	private InventoryContainer mBonusesBought = new InventoryContainer();
	private InventoryContainer mResourcesReached = new InventoryContainer();
	private InventoryContainer mResourcesAll = new InventoryContainer();

	//поля и показатели для отчета - достигнутые значения
	private List<string> mFieldTargets = new List<string>();

	public int World { get; set; }
	public int Path { get; set; }
	public int Number { get; set; }
	public int Stage { get; set; }

	/// <summary>
	/// Same "world-path-number-stage" format as `LevelNumber`, but built from this instance's
	/// properties: World 1, Path 2, Number 3, Stage 0 gives "1-2-3-0".
	/// </summary>
	private string mLevelId
	{
		get { return string.Format("{0}-{1}-{2}-{3}", World, Path, Number, Stage); }
	}

	public void SetEstimation(ServerLevelEstimateData data)
	{
		mLevelEstimation = data;
	}


    public void SetVictory(AnalyticsLevelInfo.LevelFinishType finishType)
	{
		mFinishType = finishType;
	}

	public void SetFirstStarScore(int score)
	{
		mFirstStarScore = score;
	}

	public void SetSecondStarScore(int score)
	{
		mSecondStarScore = score;
	}

	public void SetThirdStarScore(int score)
	{
		mThirdStarScore = score;
	}

	public void SetLimitationMoves(int limitationMoves)
	{
		mLimitationMoves = limitationMoves;
	}

	public void SetLimitationTime(int limitationTime)
	{
		mLimitationTime = limitationTime;
	}

	public void SetRelaxMode(int relaxModeEnabled)
	{
		mRelaxMode = relaxModeEnabled;
	}

	public void SetLevelTutShow(int levelTutShowEnabled)
	{
		mLevelTutShow = levelTutShowEnabled;
	}

	/// <summary>
	/// Each extra-move use counts as 5 moves. With a limit of 20, one extra used and 7 moves left,
	/// the result is 20 + 5 - 7 = 18.
	/// </summary>
	public void SetMovesMade(int movesLeft)
	{
		mMovesMade = mLimitationMoves + mExtraMovesUsed * 5 - movesLeft;
	}

	/// <summary>
	/// Adds one per call rather than setting a value, so call it once for each shuffle.
	/// </summary>
	public void SetShuffleCount()
	{
		mShuffleCount++;
	}

	public void SetSpendTime(int time)
	{
		mSpendTime = time ;
	}

	/// <summary>
	/// With a 60 limit and 15 left, the result is 45. Unlike `SetMovesMade`, no extra-time term is
	/// included.
	/// </summary>
	public void SetSpendTimeInTimeLevel(int timeleft)
	{
		mSpendTimeInTimeLevel = mLimitationTime - timeleft;
	}

	/// <summary>
	/// Adds one use of the given booster per call.
	/// </summary>
	public void SetBonusesUsed(string boosterId)
	{
		mBonusesUsed[boosterId]++;
	}

	public void SetBonusesBought(string boosterId, int count)
	{
		mBonusesBought[boosterId]+= count;
	}

	public void SetExtraMovesUsed()
	{
		mExtraMovesUsed++;
	}

	public void SetExtraMovesBought(int goodCount)
	{
		mExtraMovesBought += goodCount;
	}

	public void SetExtraTimeUsed()
	{
		mExtraTimeUsed++;
	}

	public void SetExtraTimeBought(int goodCount)
	{
		mExtraTimeBought += goodCount;
	}

	/// <summary>
	/// Takes a snapshot of the building inventory and session score at the moment of the call;
	/// calling it again overwrites the snapshot. Whatever is stored here becomes
	/// `ResourcesReachedFirstWin` on a first win.
	/// </summary>
	public void SetResourcesReached()
	{
		mResourcesReached["wood"] = SessionAssistant.main.buildingInventory["wood"];
        mResourcesReached["gem"] = SessionAssistant.main.buildingInventory["gem"];
        mResourcesReached["mana"] = SessionAssistant.main.buildingInventory["mana"];
        mResourcesReached["score"] = SessionAssistant.main.score;

		GALevelFinished_GetResources("First");
	}

	/// <summary>
	/// Same snapshot as `SetResourcesReached`, but kept separately. `LevelComplete` calls it, so it
	/// reflects the totals at completion.
	/// </summary>
	public void SetResourcesAll()
	{
		mResourcesAll["wood"] = SessionAssistant.main.buildingInventory["wood"];
        mResourcesAll["gem"] = SessionAssistant.main.buildingInventory["gem"];
        mResourcesAll["mana"] = SessionAssistant.main.buildingInventory["mana"];
        mResourcesAll["score"] = SessionAssistant.main.score;

		GALevelFinished_GetResources("Complete");
	}

	public void GALevelFinished_GetResources(string type)
	{
	}

	/// <summary>
	/// Keeps each target type once, by its string name, in the order the types were first reached.
	/// A repeated report of the same type is ignored.
	/// </summary>
	public void TargetReached(FieldTarget targetType, string param)
	{
		if (!mFieldTargets.Contains(targetType.ToString()))
		{
			mFieldTargets.Add(targetType.ToString());
		}
	}

	/// <summary>
	/// Reads the level currently loaded in `LevelProfile.main`, not this instance's
	/// World/Path/Number/Stage, so the two ids can differ.
	/// </summary>
	public static string LevelNumber
	{
		get
		{
			var levelId = string.Format("{0}-{1}-{2}-{3}",
				LevelProfile.main.world,
				LevelProfile.main.path,
				LevelProfile.main.levelNumber,
				LevelProfile.main.stageNumber);
			return levelId;
		}
	}

	
	/// <summary>
	/// Refreshes the completion snapshot in `mResourcesAll` before the merge uses it.
	/// </summary>
	public void LevelComplete()
	{
		SetResourcesAll();

		for (var i = 0; i < mFieldTargets.Count; i++)
		{
			var fieldTarget = mFieldTargets[i];
		}

		for (var i = 0; i < mBonusesUsed.inventory.Count; i++)
		{
			var inv = mBonusesUsed.inventory.ElementAt(i);
		}

		for (var i = 0; i < mBonusesBought.inventory.Count; i++)
		{
			var inv = mBonusesBought.inventory.ElementAt(i);
		}
	}

	/// <summary>
	/// Fills in only the level's identity and configuration. Counters, containers and targets keep
	/// their defaults until `MergeWithServerData` sets them.
	/// </summary>
	public ServerLevelData CreateServerData()
	{
		var serverData = new ServerLevelData
		{
			World = World,
			Path = Path,
			Number = Number,
			Stage = Stage,
			FirstStarScore = mFirstStarScore,
			SecondStarScore = mSecondStarScore,
			ThirdStarScore = mThirdStarScore,
			LimitationMoves = mLimitationMoves,
			LimitationTime = mLimitationTime,
			RelaxMode = mRelaxMode,
			LevelTutorShowing = mLevelTutShow,
		};

		return serverData;
	}


	public void MergeWithServerData(ServerLevelData serverData)
	{
		switch (mFinishType)
		{
			case LevelFinishType.Win:
				// A `WinCount` of zero marks this as the first win, the only case that writes the
				// FirstWin fields and the single-attempt statistics.
				if (serverData.WinCount == 0)
				{
					// The losses recorded so far are the attempts it took to win: three losses and
					// then this win give 3.
					serverData.WinAttempt = serverData.LosingCount;

					serverData.BonusesBoughtFirstWin = mBonusesBought;
					serverData.BonusesUsedFirstWin = mBonusesUsed;
					serverData.ExtraMovesBought = mExtraMovesBought;
					serverData.ExtraMovesUsed = mExtraMovesUsed;
					serverData.ExtraTimeBought = mExtraTimeBought;
					serverData.ExtraTimeUsed = mExtraTimeUsed;
					serverData.FieldTargets = mFieldTargets;

					serverData.ShuffleCount = mShuffleCount;
					serverData.MovesMade = mMovesMade;
					serverData.SpendTime = mSpendTime;
					serverData.SpendLimitationTime = mSpendTimeInTimeLevel;

					// Min and max both start at the first win's time; later wins only widen this
					// range.
					serverData.SpendTimeMin = mSpendTime;
					serverData.SpendTimeMax = mSpendTime;

					serverData.ResourcesAllFirstWin = mResourcesAll;
					serverData.ResourcesReachedFirstWin = mResourcesReached;
					serverData.WinCount = 1;

                    //Resources that are left after every 10th level completed first
                    if ((Number % 10)==0 && AnalyticsAssistant.main)
                    {
                        AnalyticsAssistant.main.SetWResourceLeftAfter10sLevel(Number);
                    }
				}
				else
				{
					// Wins after the first add their resource snapshots into the WithoutFirstWin
					// totals, and the FirstWin fields stay as they were.
					foreach (var res in mResourcesAll.inventory)
					{
						serverData.ResourcesAllWithoutFirstWin[res.Key] += res.Value;
					}

					foreach (var res in mResourcesReached.inventory)
					{
						serverData.ResourcesReachedWithoutFirstWin[res.Key] += res.Value;
					}

					// With a stored min of 40, a max of 90 and this attempt at 30, min becomes 30
					// and max stays 90.
					serverData.SpendTimeMin = mSpendTime < serverData.SpendTimeMin ? mSpendTime : serverData.SpendTimeMin;
					serverData.SpendTimeMax = mSpendTime > serverData.SpendTimeMax ? mSpendTime : serverData.SpendTimeMax;

					serverData.WinCount++;
				}
				break;

			case LevelFinishType.Loss:
				serverData.LosingCount++;
				break;

			// A quit changes no counter, but its bonus totals below are still merged.
			case LevelFinishType.Quit:
				break;

			default:
				break;
		}

		// Bonus totals are added for every finish type, including losses and quits, unlike the
		// FirstWin containers.
		foreach (var bonus in mBonusesBought.inventory)
		{
			serverData.BonusesBoughtAll[bonus.Key] += bonus.Value;
		}

		foreach (var bonus in mBonusesUsed.inventory)
		{
			serverData.BonusesUsedAll[bonus.Key] += bonus.Value;
		}

		serverData.LevelEstimation = mLevelEstimation;
	}

	/// <summary>
	/// Looks up the store item's type and adds the purchase to the matching bought counter. Booster
	/// purchases are counted per item id, and `Life` or other types are not recorded.
	/// </summary>
	public void PurchaseItem(string itemId, int count)
	{
        Debug.Log("****************** Ananlytic Purchase Item");

        BerryStoreAssistant.ItemInfo itemInfo = BerryStoreAssistant.main.GetItemByID(itemId);

		switch (itemInfo.type)
		{
			case StoreItemType.Booster:
				SetBonusesBought(itemId, count);
				break;

			case StoreItemType.ExtraMove:
				SetExtraMovesBought(count);
				break;

			case StoreItemType.ExtraTime:
				SetExtraTimeBought(count);
				break;

			case StoreItemType.Life:
				break;

			default:
				break;
		}
	}
}
