using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using UnityEngine;

public class TargetSelectorBase : MonoBehaviour
{
	public string Key;

	public bool RadiusOption;

	public int2 Radius;

	public bool StraightOption;

	public bool MaxDistanseOption;

	public bool CanGoThroughWall;

	public int TargetCount = 1;

	protected TargetPriorityObject mTargetSettings;

	protected FieldObject mFieldObject;

	public Side[] sides = new Side[4]
	{
		Side.Left,
		Side.Right,
		Side.Top,
		Side.Bottom
	};

	public string AdditionalObjName;

	private string mMyObjName;

	public TargetPriorityObject SearchSettings => mTargetSettings;

	private string MyObjName
	{
		get
		{
			if (mMyObjName == null && mFieldObject != null)
			{
				mMyObjName = mFieldObject.ObjectName;
			}
			return mMyObjName;
		}
	}

	private void Awake()
	{
		mTargetSettings = SessionAssistant.main.TargetPriorities.Find((TargetPriorityObject x) => (x.Name == Key));
		mTargetSettings.TargetCount = TargetCount;
		mFieldObject = GetComponentInParent<FieldObject>();
		if (!string.IsNullOrEmpty(AdditionalObjName) && mFieldObject == null)
		{
			mMyObjName = AdditionalObjName;
		}
	}

	public virtual List<Slot> FindSlots(Slot slotFrom = null, string ignoredSourceObjName = null)
	{
		List<Slot> allSlots = Slot.all.Values.ToList();
		List<Slot> candidates = new List<Slot>();
		if (!RadiusOption && !StraightOption)
		{
			candidates = allSlots;
		}
		else if (RadiusOption)
		{
			int2 leftEdge = slotFrom.coord + Utils.SideOffset(Side.Left) * Radius.x;
			int2 topLeft = leftEdge + Utils.SideOffset(Side.Top) * Radius.y;
			for (int i = 0; i < Radius.x * 2 + 1; i++)
			{
				int2 target = topLeft + Utils.SideOffset(Side.Right) * i;
				for (int j = 0; j < Radius.y * 2 + 1; j++)
				{
					Slot slot = Slot.GetSlot(target + Utils.SideOffset(Side.Bottom) * j);
					if ((bool)slot)
					{
						candidates.Add(slot);
					}
				}
			}
		}
		if (!CanGoThroughWall && (bool)slotFrom)
		{
			foreach (Side straightSide in Utils.straightSides)
			{
				if (slotFrom.wallMask[straightSide])
				{
					Slot behindWall = Slot.GetSlot(slotFrom.coord + Utils.SideOffset(straightSide));
					candidates.Remove(behindWall);
				}
			}
		}
		candidates.Remove(slotFrom);
		List<Slot> straightSlots = new List<Slot>();
		Dictionary<Side, Slot> farthestBySide = new Dictionary<Side, Slot>();
		if (StraightOption)
		{
			int2 fromCoord = slotFrom.coord;
			int foundCount = 4;
			int distance = 1;
			while (foundCount > 0)
			{
				foundCount = 0;
				Side[] array = sides;
				foreach (Side side in array)
				{
					Slot slot = Slot.GetSlot(fromCoord + Utils.SideOffset(side) * distance);
					if (candidates.Contains(slot))
					{
						foundCount++;
						straightSlots.Add(slot);
						if (farthestBySide.ContainsKey(side))
						{
							farthestBySide[side] = slot;
						}
						else
						{
							farthestBySide.Add(side, slot);
						}
					}
				}
				distance++;
			}
			candidates = straightSlots;
		}
		if (MaxDistanseOption)
		{
			candidates = farthestBySide.Values.ToList();
		}
		candidates.RemoveAll(delegate(Slot x)
		{
			FieldObject topFieldObject = x.GetTopFieldObject();
			return topFieldObject != null && ((ignoredSourceObjName != null && ((Component)topFieldObject).gameObject.name == ignoredSourceObjName) || (mFieldObject != null && mFieldObject.ObjectName == topFieldObject.ObjectName));
		});
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots Before GlobalIgnores: {0}", candidates.Count);
		if (!string.IsNullOrEmpty(MyObjName))
		{
			List<Slot> globallyIgnored = new List<Slot>();
			foreach (Slot slot in candidates)
			{
				FieldObject fieldObject = null;
				if ((bool)slot.block)
				{
					fieldObject = slot.block;
				}
				else if ((bool)slot.chip)
				{
					fieldObject = slot.chip.logic;
				}
				if (!fieldObject)
				{
					continue;
				}
				TargetGlobalIgnore targetGlobalIgnore = SessionAssistant.main.TargetGlobalIgnores.FirstOrDefault((TargetGlobalIgnore x) => x.ObjectName == fieldObject.ObjectName);
				if (targetGlobalIgnore != null)
				{
					switch (targetGlobalIgnore.IgnoreType)
					{
					case TargetIgnoreType.None:
						globallyIgnored.Add(slot);
						break;
					case TargetIgnoreType.Some:
						if (!targetGlobalIgnore.ByWhomList.Contains(MyObjName))
						{
							globallyIgnored.Add(slot);
						}
						break;
					}
				}
			}
			candidates = candidates.Except(globallyIgnored).ToList();
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots After GlobalIgnores: {0}", candidates.Count);
		List<string> ignoreList = GetIgnoreList();
		List<Slot> locallyIgnored = new List<Slot>();
		foreach (string itemToIgnore in ignoreList)
		{
			locallyIgnored.AddRange(candidates.FindAll(delegate(Slot x)
			{
				FieldObject topFieldObject = x.GetTopFieldObject();
				return (bool)topFieldObject && topFieldObject.ObjectName == itemToIgnore;
			}));
		}
		candidates = candidates.Except(locallyIgnored).ToList();
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots After Local Ignores: {0}", candidates.Count);
		List<Slot> chosenSlots = new List<Slot>();
		int priorityMax = int.MaxValue;
		List<TargetPriorityData> maxPriorites = mTargetSettings.GetMaxPriorites(priorityMax);
		while (candidates.Count > 0 && maxPriorites.Count > 0 && chosenSlots.Count < TargetCount)
		{
			List<TargetPriorityData> priorityDataList = maxPriorites;
			List<Slot> found = FindCrushPriorityTargets(ref candidates, priorityDataList, TargetCount - chosenSlots.Count);
			DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector ChosenSlots: {0}", found.Count);
			chosenSlots.AddRange(found);
			if (chosenSlots.Count == TargetCount)
			{
				break;
			}
			priorityMax = maxPriorites[0].Priority;
			maxPriorites = mTargetSettings.GetMaxPriorites(priorityMax);
		}
		foreach (Slot slot in chosenSlots)
		{
			slot.Freezed = true;
			if ((bool)slot.GetTopFieldObject())
			{
				DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector Freeze slot {0}, FieldObject {1}", slot, slot.GetTopFieldObject());
			}
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector Found {0} slots", chosenSlots.Count);
		return chosenSlots;
	}

	private List<Slot> FindCrushPriorityTargets(ref List<Slot> slots, List<TargetPriorityData> priorityDataList, int targetCountMax)
	{
		List<Slot> list = new List<Slot>();
		priorityDataList.Sort((TargetPriorityData a, TargetPriorityData b) => (a.Potential <= b.Potential) ? 1 : (-1));
		foreach (TargetPriorityData item in priorityDataList)
		{
			int count;
			switch (item.PriorityType)
			{
			case TargetPriorityTypes.RandomChip:
			{
				List<Chip> list3 = (from y in from x in slots
						where x.chip != null && !x.chip.busy && !x.chip.destroying && x.block == null
						select x
					select y.chip).ToList();
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					list3 = list3.Where((Chip x) => x.chipType == item.TargetSubtype).ToList();
				}
				if (item.ContainTrailer)
				{
					list3 = list3.Where(delegate(Chip x)
					{
						Transform transform = x.transform.FindDeepChild("TrailerAnchor");
						return (bool)transform && transform.childCount == 0;
					}).ToList();
				}
				while (list3.Count > 0 && list.Count < targetCountMax)
				{
					Chip chip = list3[Random.Range(0, list3.Count)];
					list3.Remove(chip);
					Slot slot = chip.slot;
					list.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.BestCombination:
			{
				List<SessionAssistant.Move> list2 = SessionAssistant.main.FindMoves(accidentalCombo: true);
				if (list2.Count > 1)
				{
					list2.RemoveAll((SessionAssistant.Move x) => x.solution == null || x.solution.chips.Exists((Chip c) => !c.FreeForCatch));
				}
				if (list2.Count <= 1 || list.Count >= targetCountMax)
				{
					break;
				}
				list2.Sort((SessionAssistant.Move a, SessionAssistant.Move b) => (int)Mathf.Sign(b.potencial - a.potencial));
				SessionAssistant.Move move = list2[0];
				if (move.solution == null)
				{
					Slot slot2 = Slot.GetSlot(move.to);
					if ((bool)slot2 && (bool)slot2.chip && slot2.chip.FreeForCatch)
					{
						list.Add(slot2);
						slots.Remove(slot2);
					}
					else
					{
						Slot slot3 = Slot.GetSlot(move.from);
						if ((bool)slot3 && (bool)slot3.chip && slot3.chip.FreeForCatch)
						{
							list.Add(slot3);
							slots.Remove(slot3);
						}
					}
				}
				else
				{
					List<Chip> list4 = (from x in move.solution.chips
						where x.chipType == "SimpleChip"
						select x).ToList();
					if (list4.Count > 0)
					{
						Chip chip2 = list4[Random.Range(0, list4.Count)];
						list.Add(chip2.slot);
						slots.Remove(chip2.slot);
					}
				}
				break;
			}
			case TargetPriorityTypes.Bonus:
			{
				List<Chip> list5 = (from y in from x in slots
						where x.chip != null && x.chip.FreeForCatch && x.chip.chipType != "SimpleChip" && x.block == null
						select x
					select y.chip).ToList();
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					list5 = list5.Where((Chip x) => x.chipType == item.TargetSubtype).ToList();
				}
				while (list5.Count > 0 && list.Count < targetCountMax)
				{
					Chip chip3 = list5[Random.Range(0, list5.Count)];
					list5.Remove(chip3);
					Slot slot12 = chip3.slot;
					list.Add(slot12);
					slots.Remove(slot12);
				}
				break;
			}
			case TargetPriorityTypes.Stone:
			{
				List<Slot> list8 = (from x in slots
					where x.chip != null && x.chip.FreeForCatch && (x.chip.chipType == "Stone" || x.chip.chipType == "StoneFerrum")
					select x).ToList();
				count = Mathf.Min(list8.Count, targetCountMax - list.Count);
				for (int j = 0; j < count; j++)
				{
					Slot slot5 = list8[Random.Range(0, list8.Count)];
					list8.Remove(slot5);
					list.Add(slot5);
					slots.Remove(slot5);
				}
				break;
			}
			case TargetPriorityTypes.BlockCanContainsChip:
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					List<Slot> list7 = slots.Where((Slot x) => x.block != null && x.block.ObjectName == item.TargetSubtype && !x.block.destroying && x.block.CanItContainChip).ToList();
					count = Mathf.Min(list7.Count, targetCountMax - list.Count);
					for (int k = 0; k < count; k++)
					{
						Slot slot6 = list7[Random.Range(0, list7.Count)];
						list7.Remove(slot6);
						list.Add(slot6);
						slots.Remove(slot6);
					}
				}
				else
				{
					List<Slot> list14 = slots.Where((Slot x) => x.block != null && x.block.CanItContainChip).ToList();
					count = Mathf.Min(list14.Count, targetCountMax - list.Count);
					for (int num3 = 0; num3 < count; num3++)
					{
						Slot slot13 = list14[Random.Range(0, list14.Count)];
						list14.Remove(slot13);
						list.Add(slot13);
						slots.Remove(slot13);
					}
				}
				break;
			case TargetPriorityTypes.Block:
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					List<Slot> list2 = slots.Where((Slot x) => x.block != null && x.block.ObjectName == item.TargetSubtype && !x.block.destroying).ToList();
					count = Mathf.Min(list2.Count, targetCountMax - list.Count);
					for (int l = 0; l < count; l++)
					{
						Slot slot7 = list2[Random.Range(0, list2.Count)];
						list2.Remove(slot7);
						list.Add(slot7);
						slots.Remove(slot7);
					}
					break;
				}
				else
				{
					List<Slot> list9 = slots.Where((Slot x) => x.block != null && !x.block.destroying).ToList();
					count = Mathf.Min(list9.Count, targetCountMax - list.Count);
					for (int m = 0; m < count; m++)
					{
						Slot slot8 = list9[Random.Range(0, list9.Count)];
						list9.Remove(slot8);
						list.Add(slot8);
						slots.Remove(slot8);
					}
					break;
				}
			case TargetPriorityTypes.Scores:
			{
				List<Slot> list11 = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.chip.chipType == "SimpleChip").ToList();
				count = Mathf.Min(list11.Count, targetCountMax - list.Count);
				for (int n = 0; n < count; n++)
				{
					Slot slot9 = list11[Random.Range(0, list11.Count)];
					list11.Remove(slot9);
					list.Add(slot9);
					slots.Remove(slot9);
				}
				break;
			}
			case TargetPriorityTypes.Jelly:
			{
				List<Slot> list10 = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.jelly != null).ToList();
				count = Mathf.Min(list10.Count, targetCountMax - list.Count);
				for (int i = 0; i < count; i++)
				{
					Slot slot4 = list10[Random.Range(0, list10.Count)];
					list10.Remove(slot4);
					list.Add(slot4);
					slots.Remove(slot4);
				}
				break;
			}
			case TargetPriorityTypes.TargetColor:
			{
				List<Slot> list12 = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.chip.chipType == "SimpleChip" && x.chip.IsColored() && SessionAssistant.main.countOfEachTargetCount[x.chip.id] > 0).ToList();
				count = Mathf.Min(list12.Count, targetCountMax - list.Count);
				for (int num = 0; num < count; num++)
				{
					Slot slot10 = list12[Random.Range(0, list12.Count)];
					list12.Remove(slot10);
					list.Add(slot10);
					slots.Remove(slot10);
				}
				break;
			}
			case TargetPriorityTypes.Trailer:
			{
				List<Slot> list13 = slots.Where(delegate(Slot x)
				{
					FieldObject topFieldObject = x.GetTopFieldObject();
					return !(!topFieldObject || topFieldObject.Freezed || !topFieldObject.TrailerAnchor || topFieldObject.TrailerAnchor.childCount == 0) && (string.IsNullOrEmpty(item.TargetSubtype) || topFieldObject.TrailerAnchor.GetChild(0).GetComponent<TrailerGenerator>().ItemID == item.TargetSubtype);
				}).ToList();
				count = Mathf.Min(list13.Count, targetCountMax - list.Count);
				for (int num2 = 0; num2 < count; num2++)
				{
					Slot slot11 = list13[Random.Range(0, list13.Count)];
					list13.Remove(slot11);
					list.Add(slot11);
					slots.Remove(slot11);
				}
				break;
			}
			}
		}
		return list;
	}

	private List<string> GetIgnoreList()
	{
		return mTargetSettings.IgnoreList;
	}

	public static bool CanSelectObject(string sourceObjectName, FieldObject targetObject, bool needCheckDestroying = true)
	{
		if (targetObject.destroying)
		{
			return false;
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector CanSelectObject sourceObjectName {0} targetObject{1}", sourceObjectName, targetObject.ObjectName);
		TargetGlobalIgnore targetGlobalIgnore = SessionAssistant.main.TargetGlobalIgnores.FirstOrDefault((TargetGlobalIgnore x) => x.ObjectName == targetObject.ObjectName);
		if (targetGlobalIgnore != null)
		{
			switch (targetGlobalIgnore.IgnoreType)
			{
			case TargetIgnoreType.None:
				DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector CanSelectObject return false1");
				return false;
			case TargetIgnoreType.Some:
				if (!targetGlobalIgnore.ByWhomList.Contains(sourceObjectName))
				{
					DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector CanSelectObject return false2");
					return false;
				}
				break;
			}
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector CanSelectObject return true");
		return true;
	}

	public bool CanSelectObject(FieldObject targetObject, bool needCheckDestroying = true)
	{
		bool flag = CanSelectObject(Key, targetObject, needCheckDestroying);
		if (!flag)
		{
			return false;
		}
		return !mTargetSettings.IgnoreList.Contains(targetObject.ObjectName);
	}
}
