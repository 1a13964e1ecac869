/*
 * Spawns a piece into its empty slot at most once every 0.15 seconds, and only while the session
 * is enabled, the slot has no piece or block, and no gravity blocker is active. Each spawn takes
 * the first option that applies. The first is the next scripted entry in startChips, which is then
 * removed. Next comes a sugar drop, while the level still owes some and the field and resource
 * limits allow it. Otherwise the spawn is a weighted random draw between the level's special
 * pieces and simple pieces. The sum of object portions is cached once in Awake, so later portion
 * changes do not reach the draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using UnityEngine;

[RequireComponent(typeof(Slot))]
public class SlotGenerator : MonoBehaviour
{
    public Slot slot;
    public Chip chip;
    public List<SlotGeneratorChipSettings> startChips = new List<SlotGeneratorChipSettings>();
    public bool canSugarGenerate = false;

    /// <summary>
    /// Starts far in the past so the very first spawn is not held back by the delay.
    /// </summary>
    private float mLastTime = -10f;
    private float mDelay = 0.15f;

    /// <summary>
    /// Total of all LevelProfile object portions, used as the upper bound of the special-piece
    /// share in the weighted draw.
    /// </summary>
    private int mSumPortions;

    void InitPortions()
    {
        mSumPortions = LevelProfile.main.objectsPortions.Sum(x => x.Portion);
    }

    // Use this for initialization
    void Awake()
    {
        InitPortions();
        slot = GetComponent<Slot>();
        // Marks the slot as a generator and allows sugar generation on it, whatever this
        // component's own canSugarGenerate value is.
        slot.generator = true;
        slot.canSugarGenerate = true;
        ObjectBuffer.main.AddObject(this);
    }

    private void OnDestroy()
    {
        ObjectBuffer.main.RemoveObject(this);
    }

    void Update()
    {
        if (!SessionAssistant.main.enabled)
            return;
        if (slot.chip)
            return;
       
        //for now generator should not work if the block on it
        if (slot.block)
            return;
        if (Chip.gravityBlockers.Count > 0)
            return;
        if (mLastTime + mDelay > Time.time)
            return;
        mLastTime = Time.time;
        // The spawn point lies 0.4 units from the slot centre, toward the mirrored side of the
        // slot's gravity direction.
        var pos = (new Vector3(Utils.SideOffsetX(Utils.MirrorSide(slot.slotGravity.gravityDirection)), Utils.SideOffsetY(Utils.MirrorSide(slot.slotGravity.gravityDirection)), 0F)) * 0.4f;
        if (startChips.Count > 0)
        {
            var settings = startChips[0];
            // color_id is a 1-based index into colorItems, and 0 or less means any colour; the
            // chosen colorId is shifted to 0-based, so color_id 2 reads colorItems[1] and yields
            // its colorId minus 1, while -1 falls through to a random simple colour.
            int color_idx = settings.color_id > 0
                ? LevelProfile.main.colorItems[settings.color_id - 1].colorId - 1
                : -1;
            if (color_idx == -1)
            {
                color_idx = FieldAssistant.main.field.GetRandomSimpleChipColorId() - 1;
            }
            if (settings.chip != "SimpleChip")
            {
                string secondName = null;
                // A special piece takes its secondName from the level portion whose Type matches
                // the prefab's key; with no prefab or no matching portion, secondName stays null.
                var generationParameters = ContentAssistant.main.GetPrefab<GenerationParameters>(settings.chip);
                if (generationParameters)
                {
                    var key = generationParameters.Key;
                    var objectsPortion = LevelProfile.main.objectsPortions.Find(x => x.Type == key);
                    if (objectsPortion != null)
                    {
                        secondName = objectsPortion.SecondName;
                    }
                }
                FieldAssistant.main.GetNOTSimpleChip(settings.chip, secondName, settings.chip_level, slot.coord, transform.position + pos, color_idx);
            } else
            {
                FieldAssistant.main.GetNewSimpleChip(slot.coord, transform.position + pos, color_idx);
            }
            startChips.RemoveAt(0);
        }
        else
        if (
               slot.canSugarGenerate 
               && LevelProfile.main.targets.Contains(FieldTarget.SugarDrop)
               && SessionAssistant.main.creatingSugarDropsCount > 0
               && (
                     SugarChip.live_count == 0 
                     || (
                           SugarChip.live_count < LevelProfile.main.targetSugarMaxOnField
                           && SessionAssistant.main.GetResource() <= 0.4f + 0.6f * ((float)SessionAssistant.main.creatingSugarDropsCount / LevelProfile.main.targetSugarDropsCount))
                     )
               )
        {
            // Reached when sugar drops are still owed and either none is live, or fewer than
            // targetSugarMaxOnField are live and GetResource() is low enough; for example with 10
            // drops in the level and 5 still to create, the limit is 0.4 + 0.6 × 5 / 10 = 0.7.
            SessionAssistant.main.creatingSugarDropsCount--;
            FieldAssistant.main.GetSugarChip(slot.coord, transform.position + pos);
        }
        else
        {
            if (SessionAssistant.main.CanGenerateNewChips)
            {
                // Weighted draw: with special portions 3 and 2 (mSumPortions 5) and simple sum 10,
                // number is in [0, 15); 4 passes the running sums 3 then 5 and picks the second
                // special type, and 5 to 14 give a simple piece.
                var number = UnityEngine.Random.Range(0, mSumPortions + FieldAssistant.main.field.simpleChipSumPortions);
                if (number < mSumPortions)
                {
                    int sumPortion = 0;
                    FieldObjectPortionInfo objectsPortion = null;
                    foreach (var objPortion in LevelProfile.main.objectsPortions)
                    {
                        sumPortion += objPortion.Portion;
                        if (number < sumPortion)
                        {
                            objectsPortion = objPortion;
                            break;
                        }
                    }
                    if (objectsPortion != null)
                    {
                        // Special pieces from the random draw always get colour index 0.
                        FieldAssistant.main.GetNOTSimpleChip(objectsPortion.Type, objectsPortion.SecondName, objectsPortion.Level, slot.coord, transform.position + pos, 0);
                    }
                }
                else
                {
                    FieldAssistant.main.GetNewSimpleChip(slot.coord, transform.position + pos);
                }
            }
        }
    }
}
