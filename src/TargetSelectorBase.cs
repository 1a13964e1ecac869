/*
 * Picks board slots as targets for an effect and marks the picked slots as frozen. On Awake the
 * component finds its priority settings in SessionAssistant.main by Key and finds its owning
 * FieldObject. FindSlots starts from every slot or a rectangle around a source slot, then narrows
 * the set by straight lines, wall checks and ignore rules. It then fills up to TargetCount slots
 * by asking the settings for priority groups under a falling bound, and hands each group to
 * FindCrushPriorityTargets. CanSelectObject applies the same global and local ignore rules to a
 * single object.
 */
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using UnityEngine;

public class TargetSelectorBase : MonoBehaviour
{
	/// <summary>
	/// Name used in Awake to find the TargetPriorityObject; the instance CanSelectObject also
	/// passes it as the source name for global ignores.
	/// </summary>
	public string Key;

	public bool RadiusOption;

	/// <summary>
	/// Half-extents of the search rectangle around slotFrom: x steps each way horizontally and y
	/// steps each way vertically, so (1,2) covers 3 by 5 = 15 coordinates.
	/// </summary>
	public int2 Radius;

	public bool StraightOption;

	/// <summary>
	/// Keeps only the last slot found on each side by the straight walk; farthestBySide is filled
	/// only when StraightOption is set.
	/// </summary>
	public bool MaxDistanseOption;

	public bool CanGoThroughWall;

	/// <summary>
	/// Upper bound on the slots FindSlots returns; Awake also writes it into the shared settings
	/// object.
	/// </summary>
	public int TargetCount = 1;

	protected TargetPriorityObject mTargetSettings;

	protected FieldObject mFieldObject;

	/// <summary>
	/// Directions walked by the straight search; their order sets the order of slots added within
	/// each distance step.
	/// </summary>
	public Side[] sides = new Side[4]
	{
		Side.Left,
		Side.Right,
		Side.Top,
		Side.Bottom
	};

	/// <summary>
	/// Used as this selector's own object name only when no FieldObject exists among the parents.
	/// </summary>
	public string AdditionalObjName;

	private string mMyObjName;

	public TargetPriorityObject SearchSettings => mTargetSettings;

	/// <summary>
	/// Filled lazily from the field object's ObjectName and cached; stays null when neither a field
	/// object nor AdditionalObjName is present, which skips the global ignore pass.
	/// </summary>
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
		// The settings object comes from the session list, so every selector with the same Key
		// shares it and sees the TargetCount written by whichever Awake ran last.
		mTargetSettings.TargetCount = TargetCount;
		mFieldObject = GetComponentInParent<FieldObject>();
		if (!string.IsNullOrEmpty(AdditionalObjName) && mFieldObject == null)
		{
			mMyObjName = AdditionalObjName;
		}
	}

	/// <summary>
	/// slotFrom is dereferenced whenever RadiusOption or StraightOption is set.
	/// ignoredSourceObjName is matched against the GameObject name, not ObjectName.
	/// </summary>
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
			// The corner is reached by Radius.x steps Left and Radius.y steps Top. From there i
			// walks Right and j walks Bottom, so every coordinate of the rectangle is tried and
			// coordinates with no slot are skipped. The rectangle includes slotFrom itself.
			int2 leftEdge = slotFrom.coord + Utils.SideOffset(Side.Left) * Radius.x;
			int2 topLeft = leftEdge + Utils.SideOffset(Side.Top) * Radius.y;
			for (int i = 0; i < Radius.x * 2 + 1; i++)
			{
				int2 target = topLeft + Utils.SideOffset(Side.Right) * i;
				for (int j = 0; j < Radius.y * 2 + 1; j++)
				{
					Slot slot = Slot.GetSlot(target + Utils.SideOffset(Side.Bottom) * j);
					if (slot)
					{
						candidates.Add(slot);
					}
				}
			}
		}
		// Only the direct neighbour across a wall on a straight side is dropped; slots farther out
		// in that direction remain candidates.
		if (!CanGoThroughWall && slotFrom)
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
		// Drops the source slot so the effect does not target the slot it starts from; removing a
		// null slotFrom changes nothing.
		candidates.Remove(slotFrom);
		List<Slot> straightSlots = new List<Slot>();
		Dictionary<Side, Slot> farthestBySide = new Dictionary<Side, Slot>();
		// Each round steps one cell farther along every side and counts the sides that hit a
		// candidate. The walk ends only when all sides miss at the same distance. A gap on one
		// side therefore does not stop that side while another side still finds slots.
		if (StraightOption)
		{
			int2 fromCoord = slotFrom.coord;
			int foundCount = 4;
			int distance = 1;
			while (foundCount > 0)
			{
				foundCount = 0;
				foreach (Side side in sides)
				{
					Slot slot = Slot.GetSlot(fromCoord + Utils.SideOffset(side) * distance);
					if (candidates.Contains(slot))
					{
						foundCount++;
						straightSlots.Add(slot);
						if (farthestBySide.ContainsKey(side))
						{
							// Overwritten on each hit, so the entry ends as the farthest hit for
							// that side.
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
		// Removes slots whose top object has the excluded GameObject name or shares this
		// selector's ObjectName, so an object never targets its own kind.
		candidates.RemoveAll(delegate(Slot x)
		{
			FieldObject topFieldObject = x.GetTopFieldObject();
			return topFieldObject != null && ((ignoredSourceObjName != null && topFieldObject.gameObject.name == ignoredSourceObjName) || (mFieldObject != null && mFieldObject.ObjectName == topFieldObject.ObjectName));
		});
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots Before GlobalIgnores: {0}", candidates.Count);
		// The block takes precedence over the chip here. An ignore type of None excludes the
		// object for everyone, Some excludes it unless MyObjName is in ByWhomList, and objects
		// without an entry stay.
		if (!string.IsNullOrEmpty(MyObjName))
		{
			List<Slot> globallyIgnored = new List<Slot>();
			foreach (Slot slot in candidates)
			{
				FieldObject fieldObject = null;
				if (slot.block)
				{
					fieldObject = slot.block;
				}
				else if (slot.chip)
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
			// Except also removes duplicate slots from candidates.
			candidates = candidates.Except(globallyIgnored).ToList();
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots After GlobalIgnores: {0}", candidates.Count);
		// Local ignores come from the settings' IgnoreList and match the top field object's
		// ObjectName.
		List<string> ignoreList = GetIgnoreList();
		List<Slot> locallyIgnored = new List<Slot>();
		foreach (string itemToIgnore in ignoreList)
		{
			locallyIgnored.AddRange(candidates.FindAll(delegate(Slot x)
			{
				FieldObject topFieldObject = x.GetTopFieldObject();
				return topFieldObject && topFieldObject.ObjectName == itemToIgnore;
			}));
		}
		candidates = candidates.Except(locallyIgnored).ToList();
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector FindSlots After Local Ignores: {0}", candidates.Count);
		List<Slot> chosenSlots = new List<Slot>();
		// The first request uses int.MaxValue as the bound. After each round the bound becomes the
		// Priority of the first entry in the group just used. The loop stops when candidates run
		// out, no group is returned, or TargetCount is reached.
		int priorityMax = int.MaxValue;
		List<TargetPriorityData> maxPriorites = mTargetSettings.GetMaxPriorites(priorityMax);
		while (candidates.Count > 0 && maxPriorites.Count > 0 && chosenSlots.Count < TargetCount)
		{
			List<TargetPriorityData> priorityDataList = maxPriorites;
			// Only the remaining quota is passed, and chosen slots are removed from candidates, so
			// later rounds cannot pick them again.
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
			// Each chosen slot is frozen before being returned.
			slot.Freezed = true;
			if (slot.GetTopFieldObject())
			{
				DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector Freeze slot {0}, FieldObject {1}", slot, slot.GetTopFieldObject());
			}
		}
		DebugHelper.LogFormat(DebugName.TargetSelector, "TargetSelector Found {0} slots", chosenSlots.Count);
		return chosenSlots;
	}

	/// <summary>
	/// Handles one priority group. Entries are sorted by Potential from high to low, because the
	/// comparer returns -1 when a is larger. Each entry draws random slots without replacement
	/// until its pool is empty or targetCountMax is reached. Picked slots are removed from the
	/// caller's list.
	/// </summary>
	private List<Slot> FindCrushPriorityTargets(ref List<Slot> slots, List<TargetPriorityData> priorityDataList, int targetCountMax)
	{
		List<Slot> chosenSlots = new List<Slot>();
		priorityDataList.Sort((TargetPriorityData a, TargetPriorityData b) => (a.Potential <= b.Potential) ? 1 : (-1));
		foreach (TargetPriorityData item in priorityDataList)
		{
			int count;
			switch (item.PriorityType)
			{
			case TargetPriorityTypes.RandomChip:
			{
				// Candidate chips must not be busy or destroying, and their slot must have no
				// block.
				List<Chip> chips = (from y in from x in slots
						where x.chip != null && !x.chip.busy && !x.chip.destroying && x.block == null
						select x
					select y.chip).ToList();
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					chips = chips.Where((Chip x) => x.chipType == item.TargetSubtype).ToList();
				}
				// Keeps chips that have a TrailerAnchor child with nothing attached to it.
				if (item.ContainTrailer)
				{
					chips = chips.Where(delegate(Chip x)
					{
						Transform transform = x.transform.FindDeepChild("TrailerAnchor");
						return transform && transform.childCount == 0;
					}).ToList();
				}
				while (chips.Count > 0 && chosenSlots.Count < targetCountMax)
				{
					Chip chip = chips[Random.Range(0, chips.Count)];
					chips.Remove(chip);
					Slot slot = chip.slot;
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.BestCombination:
			{
				// Moves are searched over the whole board. When there is more than one move, those
				// without a solution or with any chip not FreeForCatch are removed. If one move or
				// none remains, or the quota is full, this entry adds nothing.
				List<SessionAssistant.Move> moves = SessionAssistant.main.FindMoves(accidentalCombo: true);
				if (moves.Count > 1)
				{
					moves.RemoveAll((SessionAssistant.Move x) => x.solution == null || x.solution.chips.Exists((Chip c) => !c.FreeForCatch));
				}
				if (moves.Count <= 1 || chosenSlots.Count >= targetCountMax)
				{
					break;
				}
				// Sign of b minus a sorts by potencial from high to low, so moves[0] is the best
				// move.
				moves.Sort((SessionAssistant.Move a, SessionAssistant.Move b) => (int)Mathf.Sign(b.potencial - a.potencial));
				SessionAssistant.Move move = moves[0];
				if (move.solution == null)
				{
					Slot toSlot = Slot.GetSlot(move.to);
					if (toSlot && toSlot.chip && toSlot.chip.FreeForCatch)
					{
						chosenSlots.Add(toSlot);
						slots.Remove(toSlot);
					}
					else
					{
						Slot fromSlot = Slot.GetSlot(move.from);
						if (fromSlot && fromSlot.chip && fromSlot.chip.FreeForCatch)
						{
							chosenSlots.Add(fromSlot);
							slots.Remove(fromSlot);
						}
					}
				}
				else
				{
					// Takes one random SimpleChip from the best move's solution, so this entry
					// adds at most one slot.
					List<Chip> simpleChips = (from x in move.solution.chips
						where x.chipType == "SimpleChip"
						select x).ToList();
					if (simpleChips.Count > 0)
					{
						Chip chip = simpleChips[Random.Range(0, simpleChips.Count)];
						chosenSlots.Add(chip.slot);
						slots.Remove(chip.slot);
					}
				}
				break;
			}
			case TargetPriorityTypes.Bonus:
			{
				// Bonuses are free chips of any type other than SimpleChip that sit in slots
				// without a block, optionally narrowed to one chip type.
				List<Chip> bonuses = (from y in from x in slots
						where x.chip != null && x.chip.FreeForCatch && x.chip.chipType != "SimpleChip" && x.block == null
						select x
					select y.chip).ToList();
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					bonuses = bonuses.Where((Chip x) => x.chipType == item.TargetSubtype).ToList();
				}
				while (bonuses.Count > 0 && chosenSlots.Count < targetCountMax)
				{
					Chip chip = bonuses[Random.Range(0, bonuses.Count)];
					bonuses.Remove(chip);
					Slot slot = chip.slot;
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.Stone:
			{
				List<Slot> stones = (from x in slots
					where x.chip != null && x.chip.FreeForCatch && (x.chip.chipType == "Stone" || x.chip.chipType == "StoneFerrum")
					select x).ToList();
				// The draw count is the smaller of the pool size and the remaining quota; with 5
				// stones and 2 slots left, 2 stones are drawn.
				count = Mathf.Min(stones.Count, targetCountMax - chosenSlots.Count);
				for (int j = 0; j < count; j++)
				{
					Slot slot = stones[Random.Range(0, stones.Count)];
					stones.Remove(slot);
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			// With a subtype, the block's ObjectName must match and the block must not be
			// destroying. Without a subtype, any block that can contain a chip qualifies.
			case TargetPriorityTypes.BlockCanContainsChip:
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					List<Slot> blocks = slots.Where((Slot x) => x.block != null && x.block.ObjectName == item.TargetSubtype && !x.block.destroying && x.block.CanItContainChip).ToList();
					count = Mathf.Min(blocks.Count, targetCountMax - chosenSlots.Count);
					for (int k = 0; k < count; k++)
					{
						Slot slot = blocks[Random.Range(0, blocks.Count)];
						blocks.Remove(slot);
						chosenSlots.Add(slot);
						slots.Remove(slot);
					}
				}
				else
				{
					List<Slot> blocks = slots.Where((Slot x) => x.block != null && x.block.CanItContainChip).ToList();
					count = Mathf.Min(blocks.Count, targetCountMax - chosenSlots.Count);
					for (int i = 0; i < count; i++)
					{
						Slot slot = blocks[Random.Range(0, blocks.Count)];
						blocks.Remove(slot);
						chosenSlots.Add(slot);
						slots.Remove(slot);
					}
				}
				break;
			case TargetPriorityTypes.Block:
				if (!string.IsNullOrEmpty(item.TargetSubtype))
				{
					List<Slot> blocks = slots.Where((Slot x) => x.block != null && x.block.ObjectName == item.TargetSubtype && !x.block.destroying).ToList();
					count = Mathf.Min(blocks.Count, targetCountMax - chosenSlots.Count);
					for (int l = 0; l < count; l++)
					{
						Slot slot = blocks[Random.Range(0, blocks.Count)];
						blocks.Remove(slot);
						chosenSlots.Add(slot);
						slots.Remove(slot);
					}
					break;
				}
				else
				{
					List<Slot> blocks = slots.Where((Slot x) => x.block != null && !x.block.destroying).ToList();
					count = Mathf.Min(blocks.Count, targetCountMax - chosenSlots.Count);
					for (int m = 0; m < count; m++)
					{
						Slot slot = blocks[Random.Range(0, blocks.Count)];
						blocks.Remove(slot);
						chosenSlots.Add(slot);
						slots.Remove(slot);
					}
					break;
				}
			// Targets free plain SimpleChips.
			case TargetPriorityTypes.Scores:
			{
				List<Slot> simpleChipSlots = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.chip.chipType == "SimpleChip").ToList();
				count = Mathf.Min(simpleChipSlots.Count, targetCountMax - chosenSlots.Count);
				for (int n = 0; n < count; n++)
				{
					Slot slot = simpleChipSlots[Random.Range(0, simpleChipSlots.Count)];
					simpleChipSlots.Remove(slot);
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.Jelly:
			{
				// Targets free chips that sit on a slot with jelly.
				List<Slot> jellySlots = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.jelly != null).ToList();
				count = Mathf.Min(jellySlots.Count, targetCountMax - chosenSlots.Count);
				for (int i = 0; i < count; i++)
				{
					Slot slot = jellySlots[Random.Range(0, jellySlots.Count)];
					jellySlots.Remove(slot);
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.TargetColor:
			{
				// Targets colored SimpleChips whose id still has a positive count in
				// countOfEachTargetCount.
				List<Slot> targetColorSlots = slots.Where((Slot x) => x.chip != null && x.chip.FreeForCatch && x.chip.chipType == "SimpleChip" && x.chip.IsColored() && SessionAssistant.main.countOfEachTargetCount[x.chip.id] > 0).ToList();
				count = Mathf.Min(targetColorSlots.Count, targetCountMax - chosenSlots.Count);
				for (int i = 0; i < count; i++)
				{
					Slot slot = targetColorSlots[Random.Range(0, targetColorSlots.Count)];
					targetColorSlots.Remove(slot);
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			case TargetPriorityTypes.Trailer:
			{
				List<Slot> trailerSlots = slots.Where(delegate(Slot x)
				{
					FieldObject topFieldObject = x.GetTopFieldObject();
					// Requires an unfrozen top object whose TrailerAnchor has a child. With a
					// subtype, the ItemID of the first child's TrailerGenerator must equal it.
					return !(!topFieldObject || topFieldObject.Freezed || !topFieldObject.TrailerAnchor || topFieldObject.TrailerAnchor.childCount == 0) && (string.IsNullOrEmpty(item.TargetSubtype) || topFieldObject.TrailerAnchor.GetChild(0).GetComponent<TrailerGenerator>().ItemID == item.TargetSubtype);
				}).ToList();
				count = Mathf.Min(trailerSlots.Count, targetCountMax - chosenSlots.Count);
				for (int i = 0; i < count; i++)
				{
					Slot slot = trailerSlots[Random.Range(0, trailerSlots.Count)];
					trailerSlots.Remove(slot);
					chosenSlots.Add(slot);
					slots.Remove(slot);
				}
				break;
			}
			}
		}
		return chosenSlots;
	}

	private List<string> GetIgnoreList()
	{
		return mTargetSettings.IgnoreList;
	}

	/// <summary>
	/// Destroying objects are rejected first. An ignore type of None rejects the object, Some
	/// rejects it unless sourceObjectName is in ByWhomList, and objects without an entry are
	/// allowed.
	/// </summary>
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

	/// <summary>
	/// Uses Key as the source name, whereas FindSlots uses MyObjName. It adds the local IgnoreList
	/// check on ObjectName.
	/// </summary>
	public bool CanSelectObject(FieldObject targetObject, bool needCheckDestroying = true)
	{
		if (!CanSelectObject(Key, targetObject, needCheckDestroying))
		{
			return false;
		}
		return !mTargetSettings.IgnoreList.Contains(targetObject.ObjectName);
	}
}
