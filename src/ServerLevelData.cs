/*
 * Holds one level's accumulated analytics record in a form that Newtonsoft.Json can serialize.
 * `AnalyticsLevelInfo` creates it with the level's configuration and updates it after each
 * attempt. `AnalyticsNetwork.ConvertToHtml` reads it to build one report row per level.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class ServerLevelData
{
	public ServerLevelEstimateData LevelEstimation;

	/// <summary>
	/// Computed from other fields and excluded from JSON, so it is neither written nor read back.
	/// It leaves out World: Path 2, Number 3, Stage 0 gives "2-3-0".
	/// </summary>
	[JsonIgnore]
	public string ShortLevelNumberStr
	{
		get { return string.Format("{0}-{1}-{2}", Path, Number, Stage); }
	}

	/// <summary>
	/// FirstWin containers are set once, on the first win. The All containers are added to on every
	/// merge, whatever the outcome.
	/// </summary>
	public InventoryContainer BonusesUsedFirstWin = new InventoryContainer();
	public InventoryContainer BonusesUsedAll = new InventoryContainer();
	public InventoryContainer BonusesBoughtFirstWin = new InventoryContainer();
	public InventoryContainer BonusesBoughtAll = new InventoryContainer();
	public InventoryContainer ResourcesReachedFirstWin = new InventoryContainer();
	public InventoryContainer ResourcesReachedWithoutFirstWin = new InventoryContainer();
	public InventoryContainer ResourcesAllFirstWin = new InventoryContainer();
	public InventoryContainer ResourcesAllWithoutFirstWin = new InventoryContainer();
	public List<string> FieldTargets = new List<string>();

	public int World { get; set; }
	public int Path { get; set; }
	public int Number { get; set; }
	public int Stage { get; set; }
	public int FirstStarScore { get; set; }
	public int SecondStarScore { get; set; }
	public int ThirdStarScore { get; set; }
	public int LimitationMoves { get; set; }
	public int MovesMade { get; set; }
	public int RelaxMode { get; set; }
	public int LevelTutorShowing { get; set; }
	public int LimitationTime { get; set; }
	public int SpendLimitationTime { get; set; }
	public int ShuffleCount { get; set; }
	public int WinCount { get; set; }
	public int LosingCount { get; set; }
	/// <summary>
	/// The number of losses recorded before the first win, set once when that win is merged.
	/// </summary>
	public int WinAttempt { get; set; }
	public int SpendTime { get; set; }
	/// <summary>
	/// Both start at the first win's `SpendTime` and then track the fastest and slowest later wins.
	/// </summary>
	public int SpendTimeMin { get; set; }
	public int SpendTimeMax { get; set; }
	public int ExtraMovesUsed { get; set; }
	public int ExtraMovesBought { get; set; }
	public int ExtraTimeUsed { get; set; }
	public int ExtraTimeBought { get; set; }
}
