/*
 * The gravity of a slot: a chip falls into the empty slot from its neighbour on the side opposite
 * gravityDirection (its source). Disabled while a block that holds the slot's chip stands on it;
 * Reshading finds every slot's source again.
 */
using Berry.Utils;
using UnityEngine;

[RequireComponent(typeof(Slot))]
public class SlotGravity : MonoBehaviour
{
    public Side gravityDirection = Side.Bottom;

    Slot mSlot;
    Slot mSource;

    void Awake()
    {
        mSlot = GetComponent<Slot>();
        mSlot.slotGravity = this;
    }

    void Start()
    {
        FindSource();
    }

    /// <summary>
    /// Every slot finds its source again, after a slot's gravity was turned on or off.
    /// </summary>
    public static void Reshading()
    {
        foreach (Slot slot in Slot.all.Values)
            if (slot.slotGravity)
                slot.slotGravity.FindSource();
    }

    void FindSource()
    {
        mSource = mSlot[Utils.MirrorSide(gravityDirection)];
        if (mSource && (!mSource.slotGravity || !mSource.slotGravity.enabled))
            mSource = null;
    }

    void Update()
    {
        if (mSlot.chip || mSlot.block || !mSource || Chip.gravityBlockers.Count > 0)
            return;
        Chip chip = mSource.chip;
        if (chip && chip.logic.Gravity && chip.gravity && !chip.busy && !chip.destroying && !mSource.block)
            mSlot.chip = chip;
    }

    /// <summary>
    /// The side the slot's chips fall from.
    /// </summary>
    public Side fallingDirection
    {
        get { return Utils.MirrorSide(gravityDirection); }
    }
}
