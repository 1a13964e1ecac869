/*
 * Implements a paint chip that, when it goes off, recolours chips across the board to its own
 * colour or turns them into powerups, and then crushes them. Self-activation through Destroying
 * and a swap through PaintMix both run PaintMixRoutine, which plays the eat animations and picks
 * one scenario coroutine from the partner's chipType. Each scenario first marks targets with
 * TryFreezeTarget in the shared mTargets list. It then reports the target count to PlayEatDestroy,
 * which sets the pace of the eat animation. Next it hands the list to TransformationTarget, which
 * throws a drop at each target through LaunchDrop and replaces the target, and to a destroy
 * routine that crushes objects through Crush. Freezing reuses the destroying flag, so a marked
 * object is refused by later scans.
 */
using System.Collections.Generic;
using Berry.Utils;
using System.Linq;
using UnityEngine;
using MEC;
using System;

/// <summary>
/// Component that sits beside a Chip; the inherited chip reference is taken in Awake, and every
/// routine below reads and writes its flags.
/// </summary>
public class PaintChip : IBomb, IAnimateChip
{
    /// <summary>
    /// Pooled drop prefab: LaunchDrop fetches an instance from PoolManager by this prefab's name
    /// and colours its first two SpriteRenderers.
    /// </summary>
    public GameObject DropPrefab;
    /// <summary>
    /// Seconds between successive drop launches and between crushes in DestroyTarget;
    /// PlayEatDestroy also derives the eat animation speed from it.
    /// </summary>
    private static float LaunchDropInterval = 0.02f;
    private enum paintScenario
    {
        paint_simplechip,
        paint_paint
    }
    /// <summary>
    /// Event count at creation; Destroying compares it with the current count, so a paint chip made
    /// during the same event does not go off at once.
    /// </summary>
    private int birth;
    private int scenario;
    /// <summary>
    /// Objects frozen for the running scenario: filled by TryFreezeTarget and by LaunchDrop when
    /// refreezing, read by TransformationTarget and the destroy routines, and cleared before and
    /// after each scenario.
    /// </summary>
    private List<FieldObject> mTargets = new List<FieldObject>();

    private void Awake()
    {
        // Registered here and removed in OnDestroy, so this object stays in the buffer for exactly
        // its lifetime.
        ObjectBuffer.main.AddObject(this);
        _chip = GetComponent<Chip>();
        birth = SessionAssistant.main.eventCount;//это нужно чтобы понять в том же мувменте был создан фишком или нет
        InitSounds();
        InitTargetSelector();
    }
    private void OnDestroy()
    {
        ObjectBuffer.main.RemoveObject(this);
    }

    private void InitSounds()
    {
        chip.AddSounds(new Dictionary<string, string> { { "Show", "PaintCreate" } });
    }

    /// <summary>
    /// When the current event count still equals birth, only the destroying flag is cleared and the
    /// chip survives. Otherwise it activates with itself as the partner, which sends
    /// PaintMixRoutine to the same-colour branch.
    /// </summary>
    public override IEnumerator<float> Destroying()
    {
        if (birth == SessionAssistant.main.eventCount)
        {
            chip.destroying = false;
            yield break;
        }
        yield return Timing.WaitUntilDone(PaintMixRoutine(chip, string.Empty).CancelWith(gameObject));//this.gameObject хэлпер завершит корутину если уничтожится фишка
    }

    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        // Adds this chip to the danger stack at most once, so repeated scans over the same stack
        // do not duplicate it.
        if (stack.Contains(chip))
        {
            return stack;
        }
        stack.Add(chip);
        return stack;
    }

    private void PaintMix(MixMessage message)
    {
        // Started as its own coroutine, so the sender of the mix message does not wait for the mix
        // to finish.
        Timing.RunCoroutine(PaintMixRoutine(message.Secondary, message.EffectKey));
    }

    private IEnumerator<float> PaintMixRoutine(Chip secondary, string effectKey)
    {

        // Kept busy and non-destroyable for the whole routine; the cleanup at the end restores
        // both flags, before the object is destroyed.
        chip.busy = true;
        chip.destroyable = false;
        AudioAssistant.Shot("PaintCrush");
        if (chip == secondary)
        {
            ShowScore(); //Вторая сработка метода на один и тот же мувмент не происходит!
        }

        // These renderers are raised by 10 sorting orders during the animation and lowered by 10
        // at the end, so the same array must be used for both steps.
        SpriteRenderer[] renderers = this.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sr in renderers)
        {
            sr.sortingOrder += 10;
        }
        chip.StopFlashing();
        secondary.StopFlashing();
        chip.activePhysics = false;
        secondary.activePhysics = false;
        // Offset from the partner to the paint chip picks the eat direction. In the self case both
        // offsets are zero, and the Eat clip is only played when GetAnimDirectionName gives a
        // non-empty name.
        int diffX = chip.slot.coord.x - secondary.slot.coord.x;
        int diffY = chip.slot.coord.y - secondary.slot.coord.y;

        string dirName = Utils.GetAnimDirectionName(diffX, diffY);
        string paintAnimName = "Eat_" + dirName;
        if (!string.IsNullOrEmpty(dirName))
        {
            chip.Play(paintAnimName);
        }
        // Starts from an empty target list; without this, objects left from an earlier run would
        // be crushed again.
        mTargets.Clear();

        if (chip != secondary)
        {
            // The mix score is shown halfway between the two chips.
            ScoreAssistant.main.SetScoreForMix(chip, secondary, Vector3.Lerp(chip.transform.position, secondary.transform.position, 0.5f));

            // The partner faces the other way, so its direction uses the negated offsets.
            string dirNameSecondary = Utils.GetAnimDirectionName(-diffX, -diffY);
            string secondaryAnimName = "Chip2Eat_" + dirNameSecondary;
            switch (secondary.chipType)
            {
                case "Paint":
                    // Flagging the partner as destroying keeps TryFreezeTarget from choosing it.
                    // Paint with Paint repaints every eligible coloured chip in this chip's
                    // colour, keeping its type, and then crushes the new chips.
                    secondary.destroying = true;
                    secondary.Play(secondaryAnimName);

                    // Waits only for this chip's eat clip; the partner's clip may still be running
                    // when the effect starts.
                    while (chip.IsPlaying(paintAnimName))
                    {
                        yield return 0;
                    }
                    PlayMixEffect(effectKey);

                    //замораживает все(за исключением секонды) и уничтожает(если нет бомбы на перекраске)
                    yield return Timing.WaitUntilDone(ScenarioPaintPaint(secondary, true, PlayEatDestroy).CancelWith(gameObject));
                    break;

                case "UltraColorBomb":
                    // With needPaint false, every selectable top object on the board except this
                    // chip is frozen as it is and crushed without repainting, after this chip's
                    // Destroying clip starts.
                    secondary.destroying = true;
                    secondary.Play(secondaryAnimName);

                    while (chip.IsPlaying(paintAnimName))
                    {
                        yield return 0;
                    }
                    PlayMixEffect(effectKey);
                    chip.Play("Destroying");

                    yield return Timing.WaitUntilDone(ScenarioPaintPaint(secondary, false, null).CancelWith(gameObject));
                    break;

                case "SimpleChip":
                case "TimeBomb":
                    // Which scenario runs depends on the partner's colour. The same colour targets
                    // the most common other colour, and a different colour targets the partner's
                    // colour. This wait also covers the partner's clip.
                    secondary.destroying = true;
                    secondary.Play(secondaryAnimName);

                    while (chip.IsPlaying(paintAnimName) || secondary.IsPlaying(secondaryAnimName))
                    {
                        yield return 0;
                    }
                    PlayMixEffect(effectKey);

                    yield return Timing.WaitUntilDone(ScenarioPaintSimpleChip(secondary, PlayEatDestroy).CancelWith(gameObject));

                    // The partner's flag only had to keep it out of the target scan; it is then
                    // cleared and the partner is hidden rather than crushed.
                    secondary.destroying = false;
                    secondary.HideChip();
                    break;

                case "Ladybird":
                case "SimpleBomb":
                case "VLineBomb":
                case "HLineBomb":
                    // Chips of this chip's colour, and of the partner's colour when it differs,
                    // become powerups of the partner's type and are then crushed.
                    secondary.destroying = true;
                    secondary.Play(secondaryAnimName);

                    while (chip.IsPlaying(paintAnimName))
                    {
                        yield return 0;
                    }
                    PlayMixEffect(effectKey);

                    yield return Timing.WaitUntilDone(ScenarioPaintWithSpecialChip(secondary, secondary.chipType, PlayEatDestroy).CancelWith(gameObject));

                    secondary.destroying = false;
                    secondary.HideChip();
                    break;
            }
        }
        else
        {
            // Self-activation: the partner is this chip, so the ids match and
            // InteractWithSameColor runs.
            yield return Timing.WaitUntilDone(ScenarioPaintSimpleChip(secondary, PlayEatDestroy).CancelWith(gameObject));
        }

        foreach (SpriteRenderer sr in renderers)
        {
            sr.sortingOrder -= 10;
        }
        // This is a Unity null check, because the chip may already be gone. Destroy(gameObject)
        // then also ends every routine bound with CancelWith to this object.
        if (chip)
        {
            chip.busy = false;
            chip.destroying = false;
            chip.destroyable = true;
            chip.RemoveFromSlot();
        }
        Destroy(gameObject);
        mTargets.Clear();
    }
    private void PlayEatDestroy(int targetCount)
    {
        // Clamped to 1 so an empty target set cannot divide by zero. Ten targets give a speed of 1
        // / (0.02 * 2 * 10) = 2.5, and one target gives 25.
        targetCount = Mathf.Max(1,targetCount);
        float speedKoef = 1 / (LaunchDropInterval * 2 * targetCount);
        chip.Play("PaintEatDestroy");
        chip.ChangeAnimationSpeed("PaintEatDestroy", speedKoef);
    }
    public string[] GetClipNames()
    {
        return new string[] { "Destroying", "PaintWithUltraColorBomb","Eat_Right",
                             "Eat_Left","Eat_Up","Eat_Down",
                             "Chip2Eat_Right","Chip2Eat_Left","Chip2Eat_Up","Chip2Eat_Down", "PaintEatDestroy"
        };
    }

    public override int GetPotencial()
    {
        // Estimated as slots per colour, rounded: 80 slots and 6 colours give 13.33, returned as
        // 13.
        return Mathf.RoundToInt(1f * Slot.all.Count / LevelProfile.main.colorItems.Count);
    }

    public bool Crush(FieldObject fieldObject, string jamType = "")
    {
        // Clears busy on the target's chip so it is not left busy by the freeze before being
        // crushed.
        AChipBase chipLogic = fieldObject as AChipBase;
        if (chipLogic)
        {
            chipLogic.chip.busy = false;
        }
        // Jelly and jam are applied to the slot first. A block is crushed in place of the chip;
        // otherwise the chip is destroyed with bomb-explosion scoring and the jam type is passed
        // on. The method returns true only when a block or a chip was crushed.
        Slot slot = fieldObject.GetSlot();
        if (slot)
        {
            FieldAssistant.main.JellyCrush(slot.coord);
            Jam.JamIt(slot, jamType);
            fieldObject.destroying = false;
            if (slot.block)
            {
                FieldAssistant.main.BlockCrush(slot.coord, false, DestroyByWho.BombExplotion, false);
                return true;
            }
            if (slot.chip)
            {
                FieldAssistant.main.CrushBlockAndJelly(slot.coord, true, DestroyByWho.BombExplotion, false);
                Chip chip = slot.chip;
                chip.jamType = jamType;
                chip.logic.SetScoreForShow(DestroyByWho.BombExplotion);
                chip.DestroyChip();//Замечен один раз null exception в Chip.cs:284 при рандомном кейсе
                return true;
            }
            // Reached only when the slot has neither a block nor a chip, and it returns false.
            DebugHelper.LogErrorFormat(DebugName.ChipDestroying, "У слота нет ни блока ни чипа. FieldObject {0}, slot {1}", fieldObject.gameObject.name, slot.coord.ToString());
        }
        else if (fieldObject is AChipBase)
        {
            AChipBase chip = fieldObject as AChipBase;
            DebugHelper.LogErrorFormat(DebugName.ChipDestroying, "Нет слота у объекта {0}, ID {1}", fieldObject.gameObject.name, chip.chip.mObjectCounter);
        }
        return false;
    }

    /// <summary>
    /// Crushes the targets in list order, one per LaunchDropInterval, and defaults to mTargets.
    /// Each object is unfrozen first because Freez had set its destroying flag.
    /// </summary>
    private IEnumerator<float> DestroyTarget(List<FieldObject> targetPaint = null)
    {
        if (targetPaint == null)
        {
            targetPaint = mTargets;
        }
        foreach (FieldObject fieldObj in targetPaint)
        {
            UnFreez(fieldObj);
            Crush(fieldObj, chip.jamType);
            yield return Timing.WaitForSeconds(LaunchDropInterval);
        }
    }

    private IEnumerator<float> DestroyTargetWithArmageddon(List<FieldObject> targetPaint = null)
    {
        if (targetPaint == null)
        {
            targetPaint = mTargets;
        }
        // Every ladybird on the board flies out, and targets named Ladybird are skipped; the rest
        // are crushed every 0.02 s, by default from mTargets.
        foreach (Ladybird ladybird in SessionAssistant.main.FindBirdsOnDesk())
        {
            ladybird.FlyOut();
        }
        foreach (FieldObject fieldObj in targetPaint)
        {
            if (fieldObj.ObjectName == "Ladybird")
            {
                continue;
            }
            Crush(fieldObj, chip.jamType);
            yield return Timing.WaitForSeconds(0.02f);
        }
    }

    private IEnumerator<float> DestroyTargetWithCircleArmageddon()
    {
        // Works on a copy so that removing sorted targets leaves mTargets unchanged; ladybirds fly
        // out and are dropped from the copy.
        List<FieldObject> targets = new List<FieldObject>(mTargets);
        List<Ladybird> ladybirds = SessionAssistant.main.FindBirdsOnDesk();
        foreach (Ladybird ladybird in ladybirds)
        {
            ladybird.FlyOut();
        }
        targets = targets.Except(ladybirds.Select(x => (FieldObject)x)).ToList();

        List<List<FieldObject>> sortedList = new List<List<FieldObject>>();
        // Caps the passes at 1000; a target that no ring can reach, such as one that is not its
        // slot's top object, would otherwise keep the loop running.
        int exitCount = 1000;
        int path = 1;
        while (targets.Count > 0)
        {
            List<FieldObject> ringList = new List<FieldObject>();
            // Pass number path scans the (2*path+1)-wide square whose corner lies path steps Left
            // and Top of this chip, moving Right by column and Bottom by row. Inner cells repeat,
            // but targets taken earlier were removed. For example, path 2 scans 5x5 and takes a
            // target two columns and one row away.
            int2 initCoord = chip.slot.coord + Utils.SideOffset(Side.Left) * path;
            int2 topLeftCoord = initCoord + Utils.SideOffset(Side.Top) * path;
            for (int j = 0; j < (path * 2 + 1); j++)
            {
                int2 columnCoord = topLeftCoord + Utils.SideOffset(Side.Right) * j;
                for (int i = 0; i < (path * 2 + 1); i++)
                {
                    Slot columnSlot = Slot.GetSlot(columnCoord + Utils.SideOffset(Side.Bottom) * i);
                    if (columnSlot)
                    {
                        FieldObject targetObj = columnSlot.GetTopFieldObject();
                        if (targetObj && targets.Contains(targetObj))
                        {
                            ringList.Add(targetObj);
                            targets.Remove(targetObj);
                        }
                    }
                }
            }
            path++;
            sortedList.Add(ringList);
            if (--exitCount <= 0)
            {
                DebugHelper.LogError(DebugName.ChipDestroying, "Отсортированы не все таргеты");
                break;
            }
        }
        // Every object in a ring is crushed in the same frame, with 0.02 s between rings, so the
        // crush spreads outward from the chip.
        foreach (List<FieldObject> ringList in sortedList)
        {
            foreach (FieldObject fieldObject in ringList)
            {
                Crush(fieldObject, chip.jamType);
            }
            yield return Timing.WaitForSeconds(0.02f);
        }
    }

    private IEnumerator<float> TransformationTarget(List<FieldObject> targetPaint, int color, bool needRefreezing = false,
                                                    string needType = "", Action onFinish = null)
    {
        // targetCount falls by one when a drop finishes and at once for non-chip targets; the
        // routine waits for it to reach zero before it calls onFinish.
        int targetCount = targetPaint.Count;
        int i = 1;
        foreach (FieldObject fieldObj in targetPaint)
        {
            AChipBase chipLogic = fieldObj as AChipBase;
            if (chipLogic)
            {
                string chipType = chipLogic.chip.chipType;
                //смотрим мужно ли примениить перекраску бомбы
                if (needType != string.Empty)
                {
                    chipType = needType;
                    if (needType == "VLineBomb" || needType == "HLineBomb")
                    {
                        int rndType = UnityEngine.Random.Range(0, 2);
                        chipType = rndType == 0 ? "VLineBomb" : "HLineBomb";
                    }
                }
                // The i-th chip's drop starts after i * LaunchDropInterval, so three chips launch
                // at 0.02, 0.04 and 0.06 s.
                Timing.RunCoroutine(LaunchDrop(fieldObj, chipType, color, needRefreezing, () => { targetCount -= 1; }).
                                    Delay(LaunchDropInterval * i++));
            }
            else
            {
                //на случай если в таргетах будет цепь или шоколадка
                targetCount -= 1;
            }
        }
        // Cleared before the drops land. When needRefreezing is set, LaunchDrop appends the new
        // chips to mTargets, so a call given mTargets ends up holding the replacements rather than
        // the originals.
        targetPaint.Clear();
        while (targetCount > 0)
        {
            yield return 0f;
        }
        if (onFinish != null)
        {
            onFinish();
        }
    }

    private IEnumerator<float> LaunchDrop(FieldObject fieldObj, string needType, int color, bool needRefreezing, Action onFinish)
    {
        Vector3 pos = fieldObj.transform.position;
        // The drop starts at the paint chip and is thrown to the target's transform.
        Transform dropObject = PoolManager.main.GetObject(DropPrefab.name).transform;
        dropObject.transform.position = transform.position;
        ThrowSimulation throwScript = dropObject.GetComponent<ThrowSimulation>();
        SpriteRenderer[] arrspr = dropObject.GetComponentsInChildren<SpriteRenderer>();
        Color chipColor = ColorGroupAssistant.main.GetColorItemById(color + 1).color;   // id ColorItem -> (idChip + 1)
        // The first renderer gets the colour fully transparent and the second gets it opaque.
        arrspr[0].color = new Color(chipColor.r, chipColor.g, chipColor.b, 0f);
        arrspr[1].color = chipColor;
        throwScript.Target = fieldObj.transform;
        yield return Timing.WaitUntilDone(throwScript.Launch().CancelWith(gameObject));
        // The slot is read after the flight and the replacement powerup is created there, in
        // needType and the given colour.
        int2 coord = fieldObj.GetSlot().coord;
        UnFreez(fieldObj);
        AChipBase chipLogic = fieldObj as AChipBase;
        if (chipLogic)
        {
            chipLogic.LaunchTrailer();
            chipLogic.chip.HideChip();
        }
        Chip newChip = FieldAssistant.main.AddColorPowerup(coord, needType, color);
        // With needRefreezing, the new chip is frozen again and queued in mTargets for the destroy
        // phase.
        if (needRefreezing)
        {
            Freez(newChip.logic);
            mTargets.Add(newChip.logic);
        }
        if (onFinish != null)
        {
            onFinish();
        }
        SessionAssistant.main.GetMovementID();
    }

    /// <summary>
    /// Freezes one slot's object and adds it to targetPaint, or to mTargets by default. Objects
    /// already flagged destroying, which includes frozen ones, are refused, so nothing is added
    /// twice.
    /// </summary>
    private bool TryFreezeTarget(Slot slot, bool onlyColoredChips = true, List<FieldObject> targetPaint = null)
    {
        FieldObject fieldObj = slot.GetTopFieldObject();
        // In coloured mode the slot's chip is used instead of its top object. It must be an
        // AChipBase, coloured, and not in the ignore list, and it must not share a non-zero
        // uniqueSolutionId with this chip.
        if (onlyColoredChips && slot.chip)
        {
            fieldObj = slot.chip.logic;
        }
        if (!fieldObj || fieldObj.destroying)
        {
            return false;
        }
        if (!TargetSelectorBase.CanSelectObject(this.chip.chipType, fieldObj, true))
        {
            return false;
        }
        if (onlyColoredChips)
        {
            if (fieldObj is AChipBase)
            {
                List<string> ignore = this.mTargetSelector.SearchSettings.IgnoreList;
                AChipBase chip = fieldObj as AChipBase;
                if (ignore.Contains(chip.ChipType) || !chip.chip.IsColored())
                {
                    return false;
                }
                if (chip.chip.uniqueSolutionId != 0 && this.chip.uniqueSolutionId == chip.chip.uniqueSolutionId)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        if (targetPaint == null)
        {
            targetPaint = mTargets;
        }
        Freez(fieldObj);
        targetPaint.Add(fieldObj);
        return true;
    }

    /// <summary>
    /// Freezing is only the destroying flag, which the target scan reads as taken; UnFreez clears
    /// it before a crush or a replacement.
    /// </summary>
    public void Freez(FieldObject fieldObj)
    {
        fieldObj.destroying = true;
    }

    public void UnFreez(FieldObject fieldObj)
    {
        fieldObj.destroying = false;
    }

    private IEnumerator<float> ScenarioPaintPaint(Chip secondary, bool needPaint, Action<int> targetsFrosen)
    {
        // Scans every slot except this chip's own. Coloured chips are taken only when needPaint is
        // set; otherwise any object the selector accepts is taken.
        foreach (Slot slot in Slot.all.Values)
        {
            if (slot != chip.slot)
                TryFreezeTarget(slot, needPaint);
        }
        if (targetsFrosen != null)
        {
            targetsFrosen(mTargets.Count);
        }
        if (needPaint)
        {
            // Repaints in this chip's colour and keeps each target's type; the refreeze refills
            // mTargets with the replacements for the crush below.
            yield return Timing.WaitUntilDone(TransformationTarget(mTargets, chip.id, true).CancelWith(gameObject));
        }

        SessionAssistant.main.EventCounter();//чтобы уничтожасями фишки не удаляли корутину 
        // The partner stays flagged until the repaint is done, so it cannot become a target; after
        // that it is hidden, not crushed.
        secondary.destroying = false;
        secondary.HideChip();
        if (needPaint)
        {
            yield return Timing.WaitUntilDone(DestroyTargetWithArmageddon().CancelWith(gameObject));
        }
        else
        {
            // Objects frozen without a repaint are crushed through MixEffectArmageddon around this
            // chip's coordinate, with 0.02 s steps.
            yield return Timing.WaitUntilDone(MixEffectArmageddon.CrushFreezedObjectsRoutine(mTargets, chip.slot.coord, chip.jamType, 0.02f).CancelWith(gameObject));
        }
        mTargets.Clear();
        // One second passes before PaintMixRoutine resumes its cleanup.
        yield return Timing.WaitForSeconds(1);
    }

    private IEnumerator<float> ScenarioPaintSimpleChip(Chip secondary, Action<int> targetsFrosen)
    {
        // Equal ids mean the same colour; the self case always takes this branch.
        if (chip.id == secondary.id)
        {
            yield return Timing.WaitUntilDone(InteractWithSameColor(secondary, targetsFrosen).CancelWith(gameObject));
        }
        else
        {
            yield return Timing.WaitUntilDone(InteractWithDiffColor(secondary, targetsFrosen).CancelWith(gameObject));
        }
    }

    private IEnumerator<float> ScenarioPaintWithSpecialChip(Chip secondary, string specialChip, Action<int> targetsFrosen)
    {
        // Chips of the partner's colour go into their own list, so each group can be repainted in
        // its own colour.
        List<FieldObject> targetAdditional = new List<FieldObject>();
        bool sameColor = chip.id == secondary.id;
        foreach (Slot slot in Slot.all.Values)
        {
            if (slot == chip.slot)
            {
                continue;
            }
            if (slot.chip == null)
            {
                continue;
            }
            if (slot.chip.id == chip.id)
            {
                TryFreezeTarget(slot);
            }
            if (slot.chip.id == secondary.id && !sameColor)
            {
                TryFreezeTarget(slot, true, targetAdditional);
            }
        }
        // Only this chip's own colour group is counted for the eat animation speed.
        targetsFrosen(mTargets.Count);

        // Counts running transformations, 1 or 2 when the colours differ; each onFinish lowers it,
        // and the loop waits for zero.
        int targetsReached = 1;
        Timing.RunCoroutine(TransformationTarget(mTargets, chip.id, true, specialChip,
                                                () => { targetsReached -= 1; }).CancelWith(gameObject));
        if (!sameColor)
        {
            targetsReached++;
            Timing.RunCoroutine(TransformationTarget(targetAdditional, secondary.id, true, specialChip,
                                                    () => { targetsReached -= 1; }).CancelWith(gameObject));
        }

        while (targetsReached > 0)
        {
            yield return 0f;
        }
        yield return Timing.WaitForSeconds(0.2f);
        // Advancing the event count means the powerups created so far no longer match it; the
        // birth check in Destroying compares against this count.
        SessionAssistant.main.eventCount += 1;
        yield return Timing.WaitUntilDone(DestroyTarget().CancelWith(gameObject));
        mTargets.Clear();
        if (!sameColor)
        {
            yield return Timing.WaitUntilDone(DestroyTarget(targetAdditional).CancelWith(gameObject));
            targetAdditional.Clear();
        }
    }

    /// <summary>
    /// Repaints every chip of the partner's colour into this chip's colour and keeps its type.
    /// There is no refreeze and no crush here, so the chips stay on the board.
    /// </summary>
    private IEnumerator<float> InteractWithDiffColor(Chip secondary, Action<int> targetsFrosen)
    {
        foreach (Slot slot in Slot.all.Values)
        {
            if (slot == chip.slot)
            {
                continue;
            }
            if (slot.chip == null)
            {
                continue;
            }
            if (slot.chip.id == secondary.id)
            {
                TryFreezeTarget(slot);
            }
        }
        targetsFrosen(mTargets.Count);
        yield return Timing.WaitUntilDone(TransformationTarget(mTargets, chip.id).CancelWith(gameObject));
        mTargets.Clear();
    }

    private IEnumerator<float> InteractWithSameColor(Chip secondary, Action<int> targetsFrosen)
    {
        // Keys are chip ids. The first key is taken as the biggest colour, and when that is this
        // chip's own colour the second key is used. With no entries, or only this colour, nothing
        // is repainted and targetsFrosen is not called.
        Dictionary<int, int> colors = SessionAssistant.main.FindMaxColors();
        if (colors.Count == 0) yield break;
        int biggestColor = colors.Keys.ToList()[0];
        if (chip.id == biggestColor)
        {
            if (colors.Count < 2) yield break;
            biggestColor = colors.Keys.ToList()[1];
        }
        foreach (Slot slot in Slot.all.Values)
        {
            if (slot == chip.slot)
            {
                continue;
            }
            if (slot.chip == null)
            {
                continue;
            }
            if (slot.chip.id == biggestColor)
            {
                TryFreezeTarget(slot);
            }
        }
        targetsFrosen(mTargets.Count);
        yield return Timing.WaitUntilDone(TransformationTarget(mTargets, chip.id).CancelWith(gameObject));
        mTargets.Clear();
    }
}
