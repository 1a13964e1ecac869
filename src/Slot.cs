/*
 * A cell of the field: it holds at most one chip, and a block over it or a jelly under it. The
 * field's slots are Slot.all by coordinate (x to the right, y up) under Slot.folder; a slot stands
 * at its coordinate in the field's space.
 */
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

public class Slot : MonoBehaviour
{
    public static Dictionary<int2, Slot> all = new Dictionary<int2, Slot>();
    /// <summary>
    /// The object that holds the slots of the field being played.
    /// </summary>
    public static Transform folder;

    public int2 coord;
    /// <summary>
    /// A generator on the slot makes new chips come in.
    /// </summary>
    public bool generator;
    public bool canSugarGenerate;
    public IBlock block;
    public IBlock jelly;
    public SlotGravity slotGravity;
    /// <summary>
    /// The straight sides that a wall closes.
    /// </summary>
    public Dictionary<Side, bool> wallMask = new Dictionary<Side, bool>();

    Chip mChip;

    public Chip chip
    {
        get
        {
            return mChip;
        }
        set
        {
            if (mChip == value)
                return;
            if (mChip && mChip.slot == this)
                mChip.slot = null;
            mChip = value;
            if (mChip)
            {
                if (mChip.slot && mChip.slot != this && mChip.slot.chip == mChip)
                    mChip.slot.mChip = null;
                mChip.slot = this;
                mChip.transform.SetParent(transform, true);
            }
        }
    }

    /// <summary>
    /// The neighbour on that side, or null.
    /// </summary>
    public Slot this[Side side]
    {
        get
        {
            return GetSlot(coord + Utils.SideOffset(side));
        }
    }

    /// <summary>
    /// The top object is held for a selector or a booster: nothing else touches it.
    /// </summary>
    public bool Freezed
    {
        get
        {
            FieldObject top = GetTopFieldObject();
            return top && top.Freezed;
        }
        set
        {
            FieldObject top = GetTopFieldObject();
            if (top)
                top.Freezed = value;
        }
    }

    void Awake()
    {
        foreach (Side side in Utils.straightSides)
            wallMask[side] = false;
    }

    void OnDestroy()
    {
        Slot registered;
        if (all.TryGetValue(coord, out registered) && registered == this)
            all.Remove(coord);
    }

    public static Slot GetSlot(int2 coord)
    {
        Slot slot;
        return all.TryGetValue(coord, out slot) ? slot : null;
    }

    /// <summary>
    /// What a hit on the slot reaches first: its block, else its chip.
    /// </summary>
    public FieldObject GetTopFieldObject()
    {
        if (block)
            return block;
        if (chip)
            return chip.logic;
        return null;
    }

    /// <summary>
    /// Puts the object in the slot as its chip or block; with destroyTarget the one it replaces is
    /// destroyed.
    /// </summary>
    public void OccupyByObject(FieldObject obj, bool destroyTarget)
    {
        FieldObject target = obj is IBlock ? block : (FieldObject)(chip ? chip.logic : null);
        if (target && target != obj && destroyTarget)
            target.HideAndDestroy(true);
        if (obj is IBlock)
            block = (IBlock)obj;
        else if (obj is AChipBase)
            chip = ((AChipBase)obj).chip;
        obj.SetSlot(this);
    }

    /// <summary>
    /// The teleport whose entry is this slot, and whether the slot is a teleport's exit.
    /// </summary>
    public SlotTeleport slotTeleport;
    public bool teleportTarget;

    /// <summary>
    /// The jam spread on the slot, or null; sugar drops that reach a sugarDropSlot leave the field.
    /// </summary>
    public Jam jam;
    public bool sugarDropSlot;
}
