/*
 * Moves a piece that has come to rest on this slot to one of its exit slots. It cycles through the
 * exits in order and skips any that hold a piece or a block. Initialize resolves targets_postions
 * to slots and marks them as teleport targets. It then builds the entry and exit sprites, or
 * removes the component when no position resolves. Update picks the next free exit, plays the
 * sprite animations and hands the move to AnimationAssistant with the animations' fade durations.
 */
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;

public class SlotTeleport : MonoBehaviour
{
    public Slot slot;
    public List<int2> targets_postions;
    public List<Slot> targets = new List<Slot>();
    /// <summary>
    /// Index into targets of the exit used last; the search for a free exit starts just after it.
    /// </summary>
    int lastActiveTarget;

    private float lastTime = -10f;
    private float delay = 0.15f;

    public GameObject teleportSpriteIn;
    public List<GameObject> teleportSpriteOutArr;

    private void Awake()
    {
        ObjectBuffer.main.AddObject(this);
    }

    private void OnDestroy()
    {
        ObjectBuffer.main.RemoveObject(this);
    }

    void Start()
    {
        // Initialize reads slot through CreateSubObjects, so it depends on this assignment having
        // run first.
        slot = GetComponent<Slot>();
        slot.slotTeleport = this;
        lastActiveTarget = 0;
    }

    public void Initialize()
    {
        // A disabled teleport keeps its previous targets and builds no sprites.
        if (!enabled)
            return;
        targets.Clear();
        foreach (var pos in targets_postions)
        {
            var target = Slot.GetSlot(pos);
            if (target)
            {
                target.teleportTarget = true;
                targets.Add(target);
            }
        }
        if (targets.Count == 0)
        { //trying to make teleport without targets - will be destroyed
          //for debug in editor mode I suggest make breakpoint in the next line, then move teleport somehow to have the error.
            Destroy(this);
            return;
        }
        //for debug in editor mode I suggest make here breakpoint
        CreateSubObjects();
    }

    public Slot GetLastActiveTarget()
    {
        // Indexing throws when targets is empty.
        return targets[lastActiveTarget];
    }

    private void CreateSubObjects()
    {
        Vector3 position_in = new Vector3(0f, 0f, 0f);
        Vector3 position_out = new Vector3(0f, 0f, 0f);

        var TeleportSpriteIn = ContentAssistant.main.GetItem("TeleportIn");
        TeleportSpriteIn.name = "TeleportIn";
        TeleportSpriteIn.transform.parent = transform;
        TeleportSpriteIn.transform.localPosition = position_in;
        // Each sprite is turned to its own slot's gravity angle plus 90 degrees, and exit sprites
        // are added in target order, so teleportSpriteOutArr matches targets index for index.
        TeleportSpriteIn.transform.Rotate(0f, 0f, Utils.SideToAngle(slot.slotGravity.gravityDirection) + 90f);
        slot.slotTeleport.teleportSpriteIn = TeleportSpriteIn;

        slot.slotTeleport.teleportSpriteOutArr = new List<GameObject>();

        for (int i = 0; i < targets.Count; i++)
        {
            var target = targets[i];
            var TeleportSpriteOut = ContentAssistant.main.GetItem("TeleportOut");
            TeleportSpriteOut.name = "TeleportOut";
            TeleportSpriteOut.transform.parent = target.transform;
            TeleportSpriteOut.transform.localPosition = position_out;
            TeleportSpriteOut.transform.Rotate(0f, 0f, Utils.SideToAngle(target.slotGravity.gravityDirection) + 90f);
            slot.slotTeleport.teleportSpriteOutArr.Add(TeleportSpriteOut);
        }
    }

    void Update()
    {
        if (targets.Count == 0)
            return;
        if (!slot.chip)
            return;
        if (slot.chip.busy)
            return;
//for now teleport should not work if the block on it
        if (slot.block)
            return;
        // Only a piece exactly at the slot's position counts as settled; a piece still sliding in
        // is left alone.
        if (slot.chip.transform.position != transform.position)
            return;
        lastTime = Time.time;
        bool noFreeTarget = true;
        int position = lastActiveTarget;

        // With 3 targets and lastActiveTarget 1, the search checks 2, then 0, then 1, and stops at
        // the first slot that has neither chip nor block. If none is free, noFreeTarget stays true,
        // lastActiveTarget is back at 1 and nothing moves this frame.
        for (int i = 0; i < targets.Count; i++)
        {
            lastActiveTarget++;
            if (lastActiveTarget >= targets.Count)
            {
                lastActiveTarget = 0;
            }
//generating chip even down will loss with teleport - target with chip or target with block!
            if (!targets[lastActiveTarget].chip && !targets[lastActiveTarget].block)
            {
                noFreeTarget = false;
                break;
            }
            if (lastActiveTarget == position)
            {
                break;
            }
        }
        if (noFreeTarget)
        {
            return;
        }

        // Fallback durations used when no entry or exit sprite is present.
        float teleportInTime = 0.05f;
        float teleportOutTime = 0.05f;

        if (teleportSpriteIn != null)
        {
            var anim = teleportSpriteIn.GetComponentInChildren<TeleportSubObject>();
            teleportInTime = anim.FadeDuration;
            anim.AnimateTeleport();
        }

        if (teleportSpriteOutArr[position] != null)
        {
            var anim = teleportSpriteOutArr[lastActiveTarget].GetComponentInChildren<TeleportSubObject>();
            teleportOutTime = anim.FadeDuration;
            anim.AnimateTeleport();
        }
        // The chosen exit stays in lastActiveTarget, so the next piece tries the following exit
        // first.
        AnimationAssistant.main.TeleportChip(slot.chip, targets[lastActiveTarget], teleportInTime, teleportOutTime);
    }
}
