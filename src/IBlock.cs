/*
 * Abstract slot-bound block. Assigning a slot switches that slot's gravity off while the block
 * sits there and back on when it leaves, and reshades gravity visuals except during field
 * creation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;

public abstract class IBlock : FieldObject
{
	public bool CanItContainChip;

	public int GetLevels()
	{
		return Levels;
	}

	protected Slot mSlot;

	public Slot slot {
		get { return mSlot; }
		set {
			// Assigning the same slot again does nothing; otherwise the old slot's gravity is
			// restored before the new slot's gravity is disabled.
			if (mSlot != value)
			{
				RestoreSlotGravity();
				mSlot = value;
				if (mSlot)
				{
					DisableSlotGravity();
				}
			}
		}
	}
	
	public override Slot GetSlot() { return slot; }
	
	public override void SetSlot(Slot s) {
		slot = s;
	}
	
	public override bool Freezed
	{
		get { return destroying; }
		set { destroying = value; }
	}

	protected SlotGravity mSlotGravity;

	public void RestoreSlotGravity()
	{
		if (mSlotGravity)
		{
			// Gravity comes back only if there is no slot, the slot is empty, or its chip uses
			// gravity; the stored reference is dropped in every case.
			if (!mSlot || !mSlot.chip || mSlot.chip.logic.Gravity)
			{
				mSlotGravity.enabled = true;
			}
			mSlotGravity = null;
			if (!FieldAssistant.main.FieldCreation)
			{
				SlotGravity.Reshading();
			}
		}
	}

	public void DisableSlotGravity()
	{
		// Only blocks that can contain a chip suppress gravity; other blocks leave the slot's
		// gravity component untouched.
		if (CanItContainChip)
		{
			mSlotGravity = slot.slotGravity;
			if (mSlotGravity)
			{
				mSlotGravity.enabled = false;
				if (!FieldAssistant.main.FieldCreation)
				{
					SlotGravity.Reshading();
				}
			}
		}
	}

	private string mObjectName;
	public override string ObjectName
	{
		get
		{
			if (mObjectName == null)
			{
				mObjectName = gameObject.name;
			}
			return mObjectName;
		}
	}
	public override List<Slot> GetDangeredSlots(List<Slot> stack, Slot targetSlot)
	{
		if (targetSlot == null) targetSlot = slot;
		// A null target falls back to the block's own slot, which is added at most once, so
		// repeated passes over one stack never duplicate it.
		if (targetSlot == null || stack.Contains(targetSlot))	return stack;
		
		stack.Add(targetSlot);
		return stack;
	}
}
