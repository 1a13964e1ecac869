/*
 * Gives board objects a shared base: two destroy events that other components can subscribe to, a
 * level clamped to the configured range, score data stored for a later score popup, a cached
 * animation lookup and a hook to hit an attached trailer. Subclasses supply the slot, hit and
 * destroy behaviour. FieldObjectMouseOver drives hover animations on such objects, with one static
 * field making sure at most one object shows hover at a time.
 */
using System.Collections.Generic;
using UnityEngine;


public abstract class FieldObject : MonoBehaviour, IFieldObjectName
{
    public delegate void DestroyDelegate();


    public enum CreationTypes
    {
        Default,
        Generation
    }


    /// <summary>
    /// Raised only through SendStartDestructionEvent and SendFinishDestructionEvent; SelfDestructor
    /// subscribes one-shot handlers here.
    /// </summary>
    public event DestroyDelegate OnStartDestroy;
    public event DestroyDelegate OnEndDestroy;


    [HideInInspector]
    public Transform TrailerAnchor;

    [HideInInspector]
    public int ChipObjectCounter = -1;

    public bool Destroyable = true;

    public bool CanJellyBeCrushed = true;

    public bool CanBeCrushedByNearSlot;

    public int Levels = 1;

    protected int mLevel = 1;

    [HideInInspector]
    public FieldObject.CreationTypes CreationType;

    protected ScoreAssistant.DestroyByWhoData mScoreByWhoData;

    protected int mScoreComboLevel;

    private FieldObjectAnimation mObjectAnimation;

    protected TargetSelectorBase mTargetSelector;

    /// <summary>
    /// Clamped on both read and write to the range 1..Levels: with Levels = 3, setting 5 stores 3
    /// and setting 0 stores 1. If Levels is below 1, the outer Max still yields 1.
    /// </summary>
    public int Level
    {
        get { return Mathf.Max(1, Mathf.Min(mLevel, this.Levels)); }
        set { mLevel = Mathf.Max(1, Mathf.Min(value, this.Levels)); }
    }

    public bool destroyed { get; set; }

    /// <summary>
    /// The default adds nothing and hands back the same list it was given.
    /// </summary>
    public virtual List<Slot> GetDangeredSlots(List<Slot> stack, Slot targetSlot = null)
    {
        return stack;
    }

    /// <summary>
    /// Unity's overloaded bool check also treats a destroyed cached component as missing, so the
    /// lookup is repeated in that case.
    /// </summary>
    public FieldObjectAnimation ObjectAnimation
    {
        get
        {
            // Проверка не зря - объект може мнгновенно удаляться, а это будет успевать вызываться в некоторых случаях
            if (!mObjectAnimation)
            {
                mObjectAnimation = GetComponentInChildren<FieldObjectAnimation>();
            }

            return mObjectAnimation;
        }
    }

    public void SendStartDestructionEvent()
    {
        if (OnStartDestroy != null)
            OnStartDestroy();
    }


    public void SendFinishDestructionEvent()
    {
        if (OnEndDestroy != null)
            OnEndDestroy();
    }


    protected void InitTargetSelector()
    {
        mTargetSelector = GetComponent<TargetSelectorBase>();
    }


    /// <summary>
    /// Stores what ShowScore later passes to ScoreAssistant, so this must run before ShowScore;
    /// otherwise ShowScore sends the field's default value.
    /// </summary>
    public void SetScoreForShow(DestroyByWho byWho, int comboLevel = 1)
    {
        SetScoreForShow(new ScoreAssistant.DestroyByWhoData(byWho), comboLevel);
    }

    public void SetScoreForShow(ScoreAssistant.DestroyByWhoData byWho, int comboLevel = 1)
    {
        mScoreByWhoData = byWho;
        mScoreComboLevel = comboLevel;
    }


    public virtual int GetColorIdForScoreBubble()
    {
        return -1;
    }


    public void ShowScore()
    {
        ScoreAssistant.main.ShowScoreForFieldObject(this, mScoreByWhoData);
    }


    public abstract void Initialize();
    public abstract Slot GetSlot();
    public abstract void SetSlot(Slot s);
    public abstract void Hit(bool force = false);
    public abstract void HideAndDestroy(bool needRemoveFromSlot);

    public abstract bool destroying { get; set; }
    public abstract string ObjectName { get; }
    public abstract bool Freezed { get; set; }

    /// <summary>
    /// Returns a new empty list each call; TrailerAssistant drops these item ids when it picks a
    /// random trailer for this object.
    /// </summary>
    public virtual List<string> GetResourceIgnoreList()
    {
        return new List<string>();
    }

    /// <summary>
    /// Hits the first Trailer found on or under the anchor. It does nothing if there is no anchor
    /// or no trailer.
    /// </summary>
    public void LaunchTrailer()
    {
        if (TrailerAnchor)
        {
            Trailer tr = TrailerAnchor.GetComponentInChildren<Trailer>();

            if (tr)
            {
                tr.Hit();
            }
        }
    }
}

/// <summary>
/// Plays hover animations on a field object. The static activeItem holds the single hovered object,
/// and switching to another object first plays the exit animation on the previous one.
/// </summary>
public class FieldObjectMouseOver : MonoBehaviour
{
    private static FieldObjectMouseOver activeItem;

    private FieldObjectAnimation mFObjAnim;

    private Chip mChip;

    private BlockBase mBlock;

    /// <summary>
    /// Set once the MouseOver2 coroutine has started, so repeated OnMouseOver calls during one
    /// hover don't start it again. MouseExit clears it.
    /// </summary>
    private bool alreadyRunState2;

    private FieldObject mFieldObject;

    public static FieldObjectMouseOver ActiveItem()
    {
        return activeItem;
    }

    /// <summary>
    /// The chip is taken from the AChipBase's chip field, not from the component itself; a block is
    /// used directly.
    /// </summary>
    void OnEnable()
    {
        mFObjAnim = GetComponentInChildren<FieldObjectAnimation>();

        mFieldObject = GetComponentInChildren<FieldObject>();
        bool isChip = this.GetComponentInChildren<FieldObject>() is AChipBase;
        bool isBlock = this.GetComponentInChildren<FieldObject>() is BlockBase;

        if (isChip) mChip = ((AChipBase)mFieldObject).chip;
        if (isBlock) mBlock = (BlockBase)mFieldObject;
    }

    /// <summary>
    /// Hover is suppressed while the chip or block is being destroyed.
    /// </summary>
    bool IsLocked()
    {
        if ((mChip != null && mChip.destroying) || (mBlock != null && mBlock.destroying))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unity calls this every frame while the cursor stays over the collider, so each step has to
    /// be safe to repeat.
    /// </summary>
    public void OnMouseOver()
    {
        if (IsLocked())
        {
            if (activeItem) activeItem.MouseExit();
            return;
        }

        // Input counts only when the session allows interaction, no critical operation is running,
        // and either relax mode is on or the move limit is not reached.
        bool interaction = SessionAssistant.main.interaction
                        && !SessionAssistant.main.CriticalOperation
                        && (ProfileAssistant.main.local_profile.RelaxMode || !SessionAssistant.main.IsLimitReached());

        // A new hover starts only when the object is idle or not animating, so other animations
        // are not cut off.
        bool canTestMouseOver = !mFObjAnim.IsPlaying() || mFObjAnim.IsPlaying("Idle");
        if (interaction && canTestMouseOver && activeItem != this)
        {
            if (activeItem)
            {
                activeItem.MouseExit();
            }

            activeItem = this;
            mFObjAnim.PlayCrossFade("MouseOver1", 0.15f);
        }

        if (interaction && activeItem == this && !alreadyRunState2)
        {
            alreadyRunState2 = true;
            MEC.Timing.RunCoroutine(PlayMO2(), "MouseExit");
        }
    }


    /// <summary>
    /// Waits each frame while MouseOver1 or Idle is still playing, then plays MouseOver2. If the
    /// object becomes locked, it stops without playing anything.
    /// </summary>
    IEnumerator<float> PlayMO2()
    {
        while (mFObjAnim.IsPlaying("MouseOver1") || mFObjAnim.IsPlaying("Idle"))
        {
            if (IsLocked())
            {
                yield break;
            }
            yield return 0;
        }

        if (!IsLocked())
        {
            mFObjAnim.Play("MouseOver2");
        }
    }


    /// <summary>
    /// The coroutine tag is shared, so this kills the pending MouseOver2 for every item. The exit
    /// animation plays only from a hover state or from rest, and Idle is queued after it.
    /// </summary>
    void MouseExit()
    {
        MEC.Timing.KillCoroutines("MouseExit");

        alreadyRunState2 = false;
        if (mFObjAnim.IsPlaying("MouseOver1") || mFObjAnim.IsPlaying("MouseOver2") || !mFObjAnim.IsPlaying())
        {
            mFObjAnim.Play("MouseOver3");
            mFObjAnim.PlayQueued("Idle");
        }

        if (activeItem == this) { activeItem = null; }
    }

    /// <summary>
    /// Ends the current hover, if there is one.
    /// </summary>
    public static void ExitAll()
    {
        if (FieldObjectMouseOver.activeItem) FieldObjectMouseOver.activeItem.MouseExit();
    }

}
