/*
 * The player's pointer and keys as the game reads them: on the field, a drag from a chip toward a
 * neighbour swaps the two (through swap, which a tutorial may replace), and a tap on a slot is
 * slotClick's.
 */
using System;
using UnityEngine;

public class ControlAssistant : MonoBehaviour
{
    public static ControlAssistant main;

    /// <summary>
    /// What a drag does: the swap of the chip with its neighbour on that side.
    /// </summary>
    public static Action<Chip, Side> swap = Chip.Swap;
    /// <summary>
    /// What a tap on a slot does; nothing when null.
    /// </summary>
    public static Action<Slot> slotClick;

    /// <summary>
    /// How far the pointer goes, in slots, before a drag swaps.
    /// </summary>
    public float swapDistance = 0.5f;

    Slot mPressedSlot;
    Vector2 mPressedPoint;
    bool mDragged;

    void Awake()
    {
        main = this;
    }

    public bool ShiftPressed
    {
        get
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }
    }

    /// <summary>
    /// The pointer's position on the screen.
    /// </summary>
    public Vector2 GetVectorFromTouch()
    {
        return Input.mousePosition;
    }

    /// <summary>
    /// The slot under the pointer, or null.
    /// </summary>
    public Slot GetSlotFromTouch()
    {
        if (!Slot.folder || !SessionAssistant.main.FieldCamera)
            return null;
        Vector3 point = Slot.folder.InverseTransformPoint(SessionAssistant.main.FieldCamera.ScreenToWorldPoint(GetVectorFromTouch()));
        return Slot.GetSlot(new int2(Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y)));
    }

    void Update()
    {
        if (Slot.all.Count == 0)
            return;
        if (Input.GetMouseButtonDown(0))
        {
            mPressedSlot = GetSlotFromTouch();
            mPressedPoint = SessionAssistant.main.FieldCamera.ScreenToWorldPoint(GetVectorFromTouch());
            mDragged = false;
        }
        if (mPressedSlot && !mDragged && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
        {
            Vector2 shift = (Vector2)SessionAssistant.main.FieldCamera.ScreenToWorldPoint(GetVectorFromTouch()) - mPressedPoint;
            if (shift.magnitude >= swapDistance)
            {
                mDragged = true;
                Side side = Mathf.Abs(shift.x) > Mathf.Abs(shift.y) ? (shift.x > 0 ? Side.Right : Side.Left) : (shift.y > 0 ? Side.Top : Side.Bottom);
                if (mPressedSlot.chip && swap != null)
                    swap(mPressedSlot.chip, side);
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (mPressedSlot && !mDragged && slotClick != null)
                slotClick(mPressedSlot);
            mPressedSlot = null;
        }
    }
}
