/*
 * Bridges the generic field-object interface to the Chip component on the same GameObject: slot,
 * destroying and freeze state, hit handling and colour queries are all forwarded to that Chip,
 * which the chip property finds lazily. Initialize must run before the object is used, since it
 * wires the optional ChipStateController and copies the chip's counter. A hit either goes through
 * the state controller or through HitRoutine, which waits for the overridable Destroying
 * coroutine, reports the end of destruction and then removes the GameObject if the chip is still
 * marked for destruction. Subclasses supply the dangered-chips search and may override
 * matchability, potential and type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Berry.SimpleRenderer;
using Berry.Utils;
using Berry.CustomSpriteAnimation;
using MEC;

public abstract class AChipBase : FieldObject
{
    // Используется только в конструкторах для билдера и в readonly инспекторе.
    public string ChipType;

    public Sprite TargetSprite;

    public bool ChipLogicDestroing;

    // Данный скрипт организует видимость/анимацию чипов на поле.
    [HideInInspector]
    public ChipStateController StateController;

    protected Chip _chip;

    public bool ParentRemoving;
    // 4 вида возможности действий с плиткой
    // Возможность матчить [была вынесена сюда из Chip)
    public bool Matchable = true;

    // Возможность быть свапнутым
    public bool Swapable = true;

    // Возможность учавствовать в шафле поля
    public bool CanShuffle = true;

    // Возможность падать в пустые ыячейки (под действием гравитации)
    public bool Gravity = true;

    public virtual IEnumerator<float> Destroying()
    {
        yield break;
    }

    private void OnEnable()
    {
      
    }

    public override void Initialize()
    {
        TrailerAnchor = transform.FindDeepChild("TrailerAnchor", false);
        // Reading chip here fetches and caches the Chip component, so Initialize expects a Chip on
        // the same GameObject.
        ChipObjectCounter = chip.mObjectCounter;
        StateController = this.GetComponent<ChipStateController>();
        // The state controller is optional; without one, the parameterless Hit falls back to
        // HitRoutine.
        if (StateController)
            StateController.Initialize(this);
    }

    public void Hit()
    {
        if (StateController)
            StateController.Hit(false);
        else
            Timing.RunCoroutine(HitRoutine().CancelWith(gameObject));
    }

    private IEnumerator<float> HitRoutine()
    {
        // Subclasses override Destroying to play their destruction; both this wait and HitRoutine
        // stop if this GameObject goes away.
        yield return Timing.WaitUntilDone(Destroying().CancelWith(gameObject));
        SendFinishDestructionEvent();
        // The GameObject is destroyed only when the chip is still flagged as destroying; otherwise
        // it stays on the field.
        if (!chip.destroying)
        {
            yield break;
        }

        Destroy(gameObject);
    }

    public override void HideAndDestroy(bool needRemoveFromSlot)
    {
        chip.HideChip(needRemoveFromSlot);
    }

    public virtual string GetChipType()
    {
        return ChipType;
    }

    /// <summary>
    /// Return slots dangered by one "hit"
    /// </summary>
    public override List<Slot> GetDangeredSlots(List<Slot> stack, Slot targetSlot)
    {
        // Adds at most one slot, the given target or else the chip's own slot, to the caller's
        // list and returns that same list; a missing slot or one already listed leaves the list
        // unchanged.
        if (targetSlot == null)
            targetSlot = chip.slot;

        if (!targetSlot || stack.Contains(targetSlot))
            return stack;

        stack.Add(targetSlot);
        return stack;
    }

    public abstract List<Chip> GetDangeredChips(List<Chip> stack);

    public virtual bool IsMatchable()
    {
        return Matchable;
    }

    public virtual int GetPotencial()
    {
        return 1;
    }

    public override int GetColorIdForScoreBubble()
    {
        // Uncolored chips report -1 instead of their id.
        return chip.IsColored() ? chip.id : -1;
    }

    public Chip chip
    {
        get
        {
            if (this == null)
                DebugHelper.LogError(DebugName.ChipStates, "AChipBase>> chip>> this == null");

            // Caches the Chip component on first access so later reads skip GetComponent.
            if (_chip == null)
                _chip = GetComponent<Chip>();

            return _chip;
        }
    }

    public override string ObjectName { get { return ChipType; } }

    public override Slot GetSlot()
    {
        return chip.slot;
    }

    public override void SetSlot(Slot s)
    {
        chip.slot = s;
    }

    /// <summary>
    /// Показывает, что чип должен быть уничтожен
    /// </summary>
    public override bool destroying { get { return chip.destroying; } set { chip.destroying = value; } }

    /// <summary>
    /// Показыает, что чип не должен быть ниочем затронут в данный момент
    /// </summary>
    public override bool Freezed
    {
        get
        {
            // Frozen means the chip is not free for catch.
            return !chip.FreeForCatch;
        }
        set
        {
            // Reading and writing touch different Chip fields: the getter uses FreeForCatch, while
            // the setter writes busy and, only for destroyable chips, destroying as well.
            chip.busy = value;
            if (chip.destroyable)
                chip.destroying = value;
        }
    }

    protected IEnumerator<float> ParentRemoveCoroutine()
    {
        // ParentRemoving stays true for the configured chip_destroy_delay, after which the chip
        // leaves its slot and is released from busy.
        ParentRemoving = true;
        DebugHelper.LogFormat(DebugName.ChipDestroying, "ParentRemoveCoroutine chipType = {0} ID = {1}", chip.chipType, chip.mObjectCounter);
        yield return Timing.WaitForSeconds(ProjectParameters.main.chip_destroy_delay);
        ParentRemoving = false;
        chip.RemoveFromSlot();
        chip.busy = false;
    }

    public override void Hit(bool force)
    {
        // Unlike the parameterless Hit, this override bypasses the state controller and the
        // Destroying coroutine and asks the Chip to destroy itself directly.
        chip.DestroyChip();
    }

    /// <summary>
    /// вызывает эффекты смешивания кондитерок
    /// </summary>
    public void PlayMixEffect(string effectKey)
    {
        MixEffect[] mixEffects = GetComponents<MixEffect>();
        foreach (var mixEffect in mixEffects)
        {
            // Every MixEffect component whose key equals effectKey is launched, so several can
            // fire for one key; a null or empty key launches none.
            if (mixEffect && !string.IsNullOrEmpty(effectKey) && mixEffect.key == effectKey)
                mixEffect.Launch();
        }
    }
}
