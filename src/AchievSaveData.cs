/*
 * Saved state of one achievement, kept by AchievAssistant in PlayerPrefs ("SavedAchiev") as JSON:
 * its string id, its counter state and which of its three cups have been claimed.
 */
public class AchievSaveData
{
	public string Id { get; set; }
	public object CurrState { get; set; }
	public bool[] IsRewardToken { get; set; } = new bool[ 3 ];
}
