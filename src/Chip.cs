/*
 * A piece on the field: its colour (id, -1 for none), its kind (chipType) and its slot. Its logic
 * (an AChipBase on the same object) says what it can do. A chip moves toward its slot's place
 * each frame; it is busy while a swap or a booster holds it and destroying once it is hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chip : MonoBehaviour
{
    /// <summary>
    /// The colour names by chip id; prefabs of coloured pieces are named by them.
    /// </summary>
    public static readonly string[] chipTypes = { "Red", "Green", "Blue", "Yellow", "Purple", "Orange" };
    /// <summary>
    /// The chips that are busy now.
    /// </summary>
    public static List<Chip> busyList = new List<Chip>();
    /// <summary>
    /// While any is here, chips neither fall nor come in.
    /// </summary>
    public static List<MonoBehaviour> gravityBlockers = new List<MonoBehaviour>();
    static int objectCounter;

    public int id = -1;
    public string chipType = "SimpleChip";
    public Slot slot;
    public bool destroyable = true;
    public bool destroying;
    /// <summary>
    /// False while something else carries the chip: it does not move to its slot by itself.
    /// </summary>
    public bool activePhysics = true;
    /// <summary>
    /// False while the chip may not fall.
    /// </summary>
    public bool gravity = true;
    /// <summary>
    /// The speed at which a chip goes to its slot, in slots a second.
    /// </summary>
    public float speed = 8f;
    [HideInInspector]
    public int mObjectCounter;

    AChipBase mLogic;
    bool mBusy;

    public AChipBase logic
    {
        get
        {
            if (!mLogic)
                mLogic = GetComponent<AChipBase>();
            return mLogic;
        }
    }

    public bool busy
    {
        get
        {
            return mBusy;
        }
        set
        {
            mBusy = value;
            if (value && !busyList.Contains(this))
                busyList.Add(this);
            else if (!value)
                busyList.Remove(this);
        }
    }

    /// <summary>
    /// Free to be taken by a selector or a booster.
    /// </summary>
    public bool FreeForCatch
    {
        get
        {
            return !busy && !destroying && slot;
        }
    }

    /// <summary>
    /// Away from its slot's place and going there.
    /// </summary>
    public bool IsMoving
    {
        get
        {
            return slot && activePhysics && transform.position != slot.transform.position;
        }
    }

    void Awake()
    {
        mObjectCounter = ++objectCounter;
    }

    void Update()
    {
        if (!slot || !activePhysics)
            return;
        transform.position = Vector3.MoveTowards(transform.position, slot.transform.position, speed * Time.deltaTime);
    }

    void OnDestroy()
    {
        busyList.Remove(this);
        RemoveFromSlot();
    }

    public bool IsColored()
    {
        return id >= 0;
    }

    /// <summary>
    /// The player's swap of the chip with its neighbour on that side (ControlAssistant.swap).
    /// </summary>
    public static void Swap(Chip chip, Side side)
    {
        if (!chip || !chip.slot || !chip.slot[side] || !chip.slot[side].chip)
            return;
        SessionAssistant.main.SwapByPlayer(chip, chip.slot[side].chip, false);
    }

    /// <summary>
    /// The chip is hit: it counts for the level's goals, plays its destroying and goes.
    /// </summary>
    public void DestroyChip()
    {
        if (!destroyable || destroying)
            return;
        destroying = true;
        SessionAssistant.main.EventCounter();
        SessionAssistant.main.OnChipDestroyed(this);
        logic.SendStartDestructionEvent();
        logic.LaunchTrailer();
        Jam.JamIt(slot, jamType);
        logic.Hit();
    }

    /// <summary>
    /// The chip goes without being counted; with needRemoveFromSlot its slot is free at once.
    /// </summary>
    public void HideChip(bool needRemoveFromSlot = true)
    {
        destroying = true;
        if (needRemoveFromSlot)
            RemoveFromSlot();
        Destroy(gameObject);
    }

    public void RemoveFromSlot()
    {
        if (slot && slot.chip == this)
            slot.chip = null;
        slot = null;
    }

    /// <summary>
    /// The jam the chip spreads where it is destroyed ("" for none).
    /// </summary>
    public string jamType = "";
    /// <summary>
    /// The match that made the chip (0 for none): what that match makes leaves it alone.
    /// </summary>
    public int uniqueSolutionId;
    /// <summary>
    /// The sounds of the chip's events ("Show" ...), by event.
    /// </summary>
    public Dictionary<string, string> sounds = new Dictionary<string, string>();

    public void AddSounds(Dictionary<string, string> eventSounds)
    {
        foreach (KeyValuePair<string, string> sound in eventSounds)
            sounds[sound.Key] = sound.Value;
    }

    public void Play(string clipName)
    {
        if (logic.ObjectAnimation)
            logic.ObjectAnimation.Play(clipName);
    }

    public bool IsPlaying(string clipName)
    {
        return logic.ObjectAnimation && logic.ObjectAnimation.IsPlaying(clipName);
    }

    public void ChangeAnimationSpeed(string clipName, float speed)
    {
        if (logic.ObjectAnimation)
            logic.ObjectAnimation.ChangeAnimationSpeed(clipName, speed);
    }

    /// <summary>
    /// The chip stops showing itself as the hint; no hint flashes here.
    /// </summary>
    public void StopFlashing()
    {
    }

    /// <summary>
    /// The chip flashes as a hint (the tutorial's), its flash started at the session's event.
    /// </summary>
    public void Flashing(int eventCount)
    {
        Play("Flashing");
    }

    /// <summary>
    /// The movement that last put the chip in its slot (SessionAssistant.GetMovementID).
    /// </summary>
    public int movementID;

    /// <summary>
    /// The chip is drawn above the field while it is carried over other chips.
    /// </summary>
    public void ChipUp()
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            renderer.sortingOrder += 10;
    }

    /// <summary>
    /// The chip is drawn among the field's chips again.
    /// </summary>
    public void ChipDown()
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
            renderer.sortingOrder -= 10;
    }
}
