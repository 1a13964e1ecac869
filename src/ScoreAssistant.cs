/*
 * Turns game events into points and floating score bubbles. Each public entry point looks up a row
 * in an inspector-filled table, and may multiply it by the combo streak. It then passes the base
 * points to ShowCalculatedScore, which scales them by SessionAssistant.scoreC and the stage. The
 * result is added to the session score and shown as a bubble. Awake publishes the one instance in
 * the static main field, so callers need it awake before scoring. Jelly scores appear after a
 * half-second coroutine delay; all others apply at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public class ScoreAssistant : MonoBehaviour
{
	public static ScoreAssistant main;

	[Header("Score for jellies")]
	public List<FieldObjectScoreData> FieldObjectScoreList = new List<FieldObjectScoreData>();

	[Header("Score for snag jelly")]
	public List<MultiLevelSnagScoreData> DestroyJellyScoreList = new List<MultiLevelSnagScoreData>();

	[Header("Score for chips from solution")]
	public int ScoreEndLevelBombSpawn;

	[Header("Score for creation")]
	public List<ChipScoreData> CreateSpecialChipScoreList = new List<ChipScoreData>();

	[Header("Score for mix")]
	public List<MixScoreData> ChipMixScoreList = new List<MixScoreData>();

	[Header("Score Bar")]
	public float ScoreBarExtention;
	public float FirstStarPosition = 0.5f;
	public float SecondStarPosition = 0.75f;
	public float ThirdStarPosition = 1f;

	public ComboFeedback ComboFeedback;

	public List<string> NutChipList = new List<string>()
	{
		"Stone",
		"StoneFerrum",
	};

	[Header("Combo settings")]
	public float ComboScaleMax = 2f;
	public float ComboScaleStep = 0.15f;

	private void Awake()
	{
		main = this;
	}

	public void ShowCalculatedScore(int s, Vector3 pos, int chipId, float scale)
	{
		// Chip ids are offset by one when looked up in the colour group.
		Color color = ColorGroupAssistant.main.GetColorItemById(chipId + 1).color;
		ShowCalculatedScore(s, pos, color, scale);
	}

	public void ShowCalculatedScore(int s, Vector3 pos, Color color, float scale)
	{
		int level = LevelProfile.main.level;
		int stage = LevelProfile.main.stageNumber + 1;

		// Example: s = 10, scoreC = 1.5, stageNumber = 1 gives RoundToInt(15) * 2 = 30.
		int score = Mathf.RoundToInt((s * SessionAssistant.scoreC)) * (stage);

		// Zero or negative results are neither added nor shown.
		if (score > 0)
		{
			SessionAssistant.main.score += score;
            
			ScoreBubble.Bubbling(score, pos, color, scale);
		}
	}

	public void SetScoreForSolutionCount(int chipsCount, Vector3 pos, int chipId)
	{
		ChipScoreData data = CreateSpecialChipScoreList.FirstOrDefault(x => x.chipType == "SimpleChip");
		// Example: 4 chips at 20 points each with combo 2 give 160 base points, before stage
		// scaling.
		int score = data.score * chipsCount;

		// The combo multiplier scales both the points and the bubble size.
		int combo = ComboFeedback.CheckComboMultiplier();
		int multiScore = score * combo;

		ShowCalculatedScore(multiScore, pos, chipId, data.scale * GetComboScale(combo));
	}

	public void SetScoreForJellyDestroy(Vector3 pos, int level)
	{
		Timing.RunCoroutine(JellyScoreShowWithDelay(pos, level));
	}

	IEnumerator<float> JellyScoreShowWithDelay(Vector3 pos, int level)
	{
		// Levels of zero or below still wait, then award nothing.
		yield return Timing.WaitForSeconds(.5f);

		if (level > 0)
		{
			var data = DestroyJellyScoreList.FirstOrDefault(x => x.level == level);
			ShowCalculatedScore(data.score, pos, data.bubbleColor, data.scale);
		}
	}

	public void SetScoreForCreation(string chipType, Vector3 pos, int chipId)
	{
		ChipScoreData data = CreateSpecialChipScoreList.FirstOrDefault(x => x.chipType == chipType);
		int score = data.score;

		int combo = ComboFeedback.CheckComboMultiplier();
		int multiScore = score * combo;

		ShowCalculatedScore(multiScore, pos, chipId, data.scale * GetComboScale(combo));
	}

	public void SetScoreForMix(Chip chipA, Chip chipB)
	{
		SetScoreForMix(chipA, chipB, chipA.slot.transform.position);
	}

	public void SetScoreForMix(Chip chipA, Chip chipB, Vector3 pos)
	{
		// A pair matches in either order, so one row covers A+B and B+A.
		var data = ChipMixScoreList.FirstOrDefault(x => (x.a == chipA.chipType && x.b == chipB.chipType)
				|| (x.b == chipA.chipType && x.a == chipB.chipType));

		Color color = data.bubbleColor;
		// Without a custom colour, chipA's colour is used if its id is non-negative, else chipB's;
		// if both ids are negative the table colour stays.
		if (!data.customColor)
		{
			if(chipA.id >=0 || chipB.id >=0)
			{
				color = chipA.id >= 0 ? ColorGroupAssistant.main.GetColorItemById(chipA.id + 1).color : ColorGroupAssistant.main.GetColorItemById(chipB.id + 1).color;
			}
		}

		ShowCalculatedScore(data.score, pos, color, data.scale);
	}

	public void ShowScoreForFieldObject(FieldObject fieldObj, DestroyByWhoData byWho)
	{
		// A missing destroyer logs and returns without scoring.
		if (byWho == null)
		{
			DebugHelper.LogFormat(DebugName.Score, "DestroyByWhoData for Object {0} = null.", fieldObj.ObjectName);
			return;
		}

		FieldObjectScoreData foSD = FieldObjectScoreList.Find(x => x.ObjectName == fieldObj.ObjectName);

		if (foSD != null)
		{
			FieldObjectDetailScoreData byWhoSD = foSD.scores.Find(x => x.ByWho == byWho.byWho );

			if (byWhoSD != null)
			{
				// Levels 0 and 1 both map to index 0. The indexer grows the list on demand, so a
				// missing level gives a default entry with score 0, which is logged below and adds
				// nothing.
				ScoreData scoreData = byWhoSD[Mathf.Max(0, fieldObj.Level - 1)];

				int colorId = fieldObj.GetColorIdForScoreBubble();
				// A non-negative colour id from the object overrides the table colour.
				Color bubbleColor = colorId >= 0 ? ColorGroupAssistant.main.GetColorItemById(colorId + 1).color : scoreData.bubbleColor;

				if (scoreData.score == 0)
				{
					DebugHelper.LogFormat(DebugName.Score, "Score for Object {0} = 0. ByWho {1}, {2}", fieldObj.ObjectName,
						byWho.byWho, byWho.name);
				}

				ShowCalculatedScore(scoreData.score, fieldObj.transform.position, bubbleColor, scoreData.scale);
			}
			else
			{
				DebugHelper.LogFormat(DebugName.Score, "Score for Object {0} not found. ByWho {1}, {2}", fieldObj.ObjectName, byWho.byWho, byWho.name);
			}
		}
		else
		{
			DebugHelper.LogFormat(DebugName.Score, "Score for Object {0} not found. ByWho {1}", fieldObj.ObjectName, byWho.byWho);
		}
	}

	private float GetComboScale(int combo)
	{
		// Example: combo 3 gives 1 + 2 * 0.15 = 1.3; combo 8 gives 2.05, which is capped to 2.
		float scale = Mathf.Min(ComboScaleMax, 1 + (combo - 1) * ComboScaleStep);
		return scale;
	}

	[System.Serializable]
	public class MixScoreData
	{
		/// <summary>
		/// Chip type names; lookup ignores their order.
		/// </summary>
		public string a;
		public string b; 
		public int score;
		public bool customColor;
		public Color bubbleColor;
		public float scale = 1f;
	}

	[System.Serializable]
	public class ChipScoreData
	{
		public string chipType;
		public int level;
		public int score;
		public Color bubbleColor;
		public float scale = 1f;
	}

	[System.Serializable]
	public class MultiLevelSnagScoreData
	{
		public int level;
		public int score;
		public Color bubbleColor;
		public float scale = 1f;
	}

	[System.Serializable]
	public class StoneLaw
	{
		public string chipType;
		public int hammer;
		public int combinationNear;
		public int bomb;
		public Color bubbleColor;
		public float scale = 1f;
	}

	[System.Serializable]
	public class ScoreData
	{
		public int score;
		public Color bubbleColor;
		public float scale = 1f;

		public ScoreData()
		{
			// Entries created on demand by the indexer start with a black bubble and zero score.
			bubbleColor = Color.black;
		}
	}

	public class ShowScoreData
	{

		public DestroyByWhoData byWhoData;
		public ScoreData scoreData;
	}

	public class DestroyByWhoData
	{
		public DestroyByWho byWho;
		public string name;

		public DestroyByWhoData(DestroyByWho _byWho, string nm)
		{
			byWho = _byWho;
			name = nm;
		}

		public DestroyByWhoData(DestroyByWho _byWho)
		{
			byWho = _byWho;
			name = null;
		}

	}

	[System.Serializable]
	public class FieldObjectScoreData
	{
		public string ObjectName;

		public List<FieldObjectDetailScoreData> scores = new List<FieldObjectDetailScoreData>();

		/// <summary>
		/// Unlike ShowScoreForFieldObject, this uses level directly as the index and does not read
		/// byWhoName. It returns null when no row matches byWho.
		/// </summary>
		public ScoreData GetScoreData(DestroyByWho byWho, int level, string byWhoName = null)
		{
			FieldObjectDetailScoreData destScore = null;

			destScore = scores.Find(x => x.ByWho == byWho);

			if(destScore != null)
			{
				return destScore[level];
			}

			return null;
		}
	}

	[System.Serializable]
	public class FieldObjectDetailScoreData
	{
		public DestroyByWho ByWho;
		public string ByWhoName;

		public List<ScoreData> levels = new List<ScoreData>();

		/// <summary>
		/// Both get and set grow levels first, so any non-negative index is accepted and reading
		/// can lengthen the list.
		/// </summary>
		public ScoreData this[int index]
		{
			get
			{
				Exists(index);
				return levels[index];
			}

			set
			{
				Exists(index);
				levels[index] = value;
			}
		}

		private void Exists(int index)
		{
			if (index >= levels.Count)
			{
				// Example: Count 2 and index 4 give i = 2, so three entries are added and Count
				// becomes 5.
				for (int i = index - levels.Count, y = 0; y <= i; ++y)
				{
					levels.Add(new ScoreData());
				}
			}
		}
	}

}
