/*
 * Implements a plasma chip that places a new bomb in its own slot and then flies in a straight
 * line, planting line bombs, or copies of certain partner types, in the slots it passes.
 * Self-activation through Destroying and a swap through PlasmaMix both run PlasmaMixRoutine, which
 * moves the object slot by slot with MoveObject. Each slot where a bomb is planted first has its
 * chip marked busy through Freez.
 */
using Berry.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MEC;


public class PlasmaChip: AChipBase, IAnimateChip
{
    private int birth;
    /// <summary>
    /// Speed in world units per second; MoveObject divides the distance by it.
    /// </summary>
    public float MoveSpeed = 2;
    /// <summary>
    /// Partner types for which the plasma plants copies of that type instead of line bombs.
    /// </summary>
    public string[] swapAndBornSame;

    private void Awake()
    {
        _chip = GetComponent<Chip>();
        birth = SessionAssistant.main.eventCount;//это нужно чтобы понять в том же мувменте был создан фишком или нет
        InitSounds();
        InitTargetSelector();
    }

    private void InitSounds()
    {
        chip.AddSounds(new Dictionary<string, string> { { "Show", "PlasmaCreate" } });
    }

    public override IEnumerator<float> Destroying()
    {
        // Uses the same same-event guard as the paint chip; otherwise the chip is scored and
        // destroyed, then flies with itself as the partner.
        if (birth == SessionAssistant.main.eventCount)
        {
            chip.destroying = false;
            yield break;
        }
        ShowScore();
        chip.DestroyChip();
        yield return Timing.WaitUntilDone(PlasmaMixRoutine(chip, string.Empty).CancelWith(gameObject));
    }

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        stack.Add(chip);
        return stack;
    }

    private void PlasmaMix(MixMessage message)
    {
        Timing.RunCoroutine(PlasmaMixRoutine(message.Secondary, message.EffectKey));
    }
    
    private IEnumerator<float> PlasmaMixRoutine(Chip secondary, string effectKey)
    {
        {
            Slot plasmaSlot = chip.slot;
            // Leaves its slot at once so that a new bomb can be placed there while the plasma
            // object keeps flying.
            chip.RemoveFromSlot();
            chip.busy = true;
            chip.destroyable = false;

            chip.Play("Move");
            GetComponentInChildren<Animation>().Play();

            PlayMixEffect(effectKey);
            AudioAssistant.Shot("PlasmaCrush");
            //унаследую новой бомбе джем, если он есть
            if (plasmaSlot.jam)
            {
                chip.jamType = plasmaSlot.jam.type;
            }
            //Определяем направление полета
            Side side = Side.Null;
            // Destroyed on its own, the plasma goes up, as if its partner lay below.
            int2 partner = secondary == chip ? plasmaSlot.coord + Utils.SideOffset(Side.Bottom) : secondary.slot.coord;
            // The flight side comes from comparing coordinates with the partner's, x first and
            // then y.
            if (plasmaSlot.coord.x > partner.x)
            {
                side = Side.Right;
            }
            else if (plasmaSlot.coord.x < partner.x)
            {
                side = Side.Left;
            }
            else if (plasmaSlot.coord.y < partner.y)
            {
                side = Side.Bottom;
            }
            else if (plasmaSlot.coord.y > partner.y)
            {
                side = Side.Top;
            }
            int2 coord = plasmaSlot.coord;
            // A horizontal flight plants vertical line bombs, and a vertical flight plants
            // horizontal ones.
            string lineBombType = (side == Side.Left || side == Side.Right) ? "VLineBomb" : "HLineBomb";
            bool bornSameAsSecondary = swapAndBornSame.Contains(secondary.chipType);
            string newType = bornSameAsSecondary ? secondary.chipType : lineBombType;
            // The colour pool is a copy with the partner's colour removed (colour id is chip id +
            // 1), so the bomb placed in the plasma's slot gets a random colour other than the
            // partner's.
            List<ContentColorItem> localColorList = FieldAssistant.main.field.colorItems.Select(item => item.Clone()).ToList();
            foreach (ContentColorItem color in FieldAssistant.main.field.colorItems)
            {
                if (color.colorId == secondary.id + 1)
                {
                    localColorList.RemoveAll(x => x.colorId == color.colorId);
                }
            }
            int rnd = UnityEngine.Random.Range(0, localColorList.Count);
            int newColorId = localColorList[rnd].colorId - 1;
            FieldAssistant.main.GetNewBomb(plasmaSlot.coord, newType, plasmaSlot.transform.position, newColorId);
            Vector3 lastSlotPos = new Vector3(0, 0, 0);
            int2 coordNext = new int2(0, 0);
            int count = 1;
            SpriteSortOrderChanger orderChanger = this.gameObject.GetComponent<SpriteSortOrderChanger>();
            if (orderChanger)
            {
                orderChanger.IncreaseOrder();
            }
            bool stop = false;
            // count starts at 1 and only grows, so the loop ends only when the next coordinate has
            // no slot.
            for (int path = 1; count > 0; path++)
            {
                coordNext = coord + Utils.SideOffset(side) * path;
                Slot s = Slot.GetSlot(coordNext);
                if (!s)
                {
                    break;
                }
                FieldObject f = s != null ? s.GetTopFieldObject() : null;
                List<string> toIgnore = this.mTargetSelector.SearchSettings.IgnoreList;
                // A slot is passed over without a bomb when it has no object, holds a block, holds
                // an ignored object, or its object is refused by the target selector.
                bool slip = !f || s.block || (f && toIgnore.Contains(s.GetTopFieldObject().ObjectName) || !TargetSelectorBase.CanSelectObject(this.chip.chipType, f, true));
                yield return Timing.WaitUntilDone(MoveObject(s.transform.position, 0.005f).CancelWith(gameObject));
                if (coordNext != plasmaSlot.coord)
                {
                    if (bornSameAsSecondary && !slip)
                    {
                        Freez(coordNext);
                        if(FieldAssistant.main.AddPowerup(coordNext, secondary.chipType))
                        {
                            count++;
                        }
                    }
                    else if (!stop && !slip)
                    {
                        Freez(coordNext);
                        Chip bomb = FieldAssistant.main.AddPowerup(coordNext, lineBombType);
                        // stop is set once a line bomb is placed while count is already 2 or more.
                        // With a SimpleChip partner and no failed placements this happens on the
                        // second bomb, so the flight plants two.
                        if (bomb && count >= 2 && secondary.chipType == "SimpleChip")
                        {
                            stop = true;
                        }
                        count++;
                    }
                }
            }
            FieldAssistant.main.JellyCrush(plasmaSlot.coord);
            chip.Play("Hide");
            while (chip.IsPlaying("Hide"))
            {
                yield return 0;
            }
            chip.busy = false;
            Destroy(this.gameObject);
        }
    }
    public string[] GetClipNames()
    {
        return new string[] { "Destroying" };
    }

    public override int GetPotencial()
    {
        // Uses integer division: 80 slots and 6 colours give 13.
        return Slot.all.Count / LevelProfile.main.colorItems.Count;
    }

    /// <summary>
    /// Marks a slot's chip busy only when it is not already busy, is destroyable, and is not inside
    /// a block that can contain chips. The return value is the IsItHit test of coord against
    /// 0..width-1 by 0..height-1, whether or not anything was marked.
    /// </summary>
    public static bool Freez(int2 coord)
    {
        Slot o = Slot.GetSlot(coord);
        if (o && o.chip && !o.chip.busy && o.chip.destroyable)
        {
            if ((!o.block || !o.block.CanItContainChip))
            {
                o.chip.busy = true;
            }
        }
        return coord.IsItHit(0, 0, LevelProfile.main.width - 1, LevelProfile.main.height - 1);
    }

    private IEnumerator<float> MoveObject(Vector3 newPosition, float speedKoeff = 0.005f)
    {
        // The duration is distance divided by MoveSpeed, so 1 unit at speed 2 takes 0.5 s. Because
        // timer can pass 1 on the last frame and LerpUnclamped is used, the object may end
        // slightly past newPosition.
        float time = GetMovingTime(newPosition, transform.position) / MoveSpeed;
        float timer = 0.0f;
        Vector3 startPos = transform.position;
        while (timer <= 1)
        {
            timer += Time.deltaTime / time;
            Vector3 linePos = Vector3.LerpUnclamped(startPos, newPosition, timer);
            this.transform.position = linePos;
            yield return 0;
        }
    }
    float GetMovingTime(Vector3 dest, Vector3 source)
    {
        float dist = (dest - source).magnitude;
        return dist;
    }
}
