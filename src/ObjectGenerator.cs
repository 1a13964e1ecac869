/*
 * Spawns field objects by name into slots chosen by a target selector, or into its own slot when
 * no selector component is on this GameObject. The entry points differ in how a new object reaches
 * its slot. Generate places the object and occupies the slot, while the arc variants pass a
 * callback that moves it with ObjectMoverArc. OneStepMoved counts moves in
 * mStepsForGenerateRemain. It triggers a deferred Generate when that count runs out or when no
 * matching objects remain on the field. Generation is skipped once either session-over flag on
 * SessionAssistant is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using MEC;
using UnityEngine;
using UnityEngine.Events;

public class ObjectGenerator : MonoBehaviour
{
    public string ContentForGeneration;
    public bool randomFromArray;
    /// <summary>
    /// Together with checkZeroNearOnly, this limits the "none left" check in OneStepMoved to the
    /// selector's radius around the source slot.
    /// </summary>
    public bool GenerateIfZeroChilds;
    public bool checkZeroNearOnly;
    public string waitBusyListAnimation;

    public string StartAnimation;
    public string IdleAnimation;

    public TargetSelectorBase TargetSelector;
    public UnityEvent FinishGenerationEvent;
    [Range(0, 10)] public int StepsForGenerate = 1;
    /// <summary>
    /// Moves left until the next step-triggered generation; it is reset to StepsForGenerate in
    /// Start and after each trigger.
    /// </summary>
    protected int mStepsForGenerateRemain;

    protected FieldObject mFieldObject;

    public string[] generationArray;

    private void Awake()
    {
        if (!TargetSelector)
        {
            TargetSelector = GetComponent<TargetSelectorBase>();
        }

        mFieldObject = GetComponent<FieldObject>();
        if (!mFieldObject)
        {
            mFieldObject = GetComponentInParent<FieldObject>();
        }
        // With randomFromArray, the content name becomes a random array entry followed by a chip
        // type. The field's colour id minus one indexes Chip.chipTypes, so id 1 selects
        // chipTypes[0].
        if(randomFromArray && generationArray.Count() > 0)
        {
            string newContetForGeneration = generationArray[UnityEngine.Random.Range(0, generationArray.Count())];
            int colorId = FieldAssistant.main.field.GetRandomSimpleChipColorId() - 1;
            ContentForGeneration = newContetForGeneration + Chip.chipTypes[colorId];
        }

    }

    void Start()
    {
        mStepsForGenerateRemain = StepsForGenerate;
    }

    public void Generate()
    {
        Slot sourceSlot = mFieldObject.GetSlot();
        Generate(sourceSlot, true);
    }
    public void GenerateWithoutTargetDestroying()
    {
        Slot sourceSlot = mFieldObject.GetSlot();
        Generate(sourceSlot, false);
    }

    public virtual void Generate(Slot sourceSlot, bool destroyTarget, Action<FieldObject, Slot> onFinish = null)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        List<Slot> targetSlots = GetTargetSlots();
        // The test looks for a TargetSelectorBase on this GameObject, not at the TargetSelector
        // field. A selector assigned from another object therefore yields its own slots plus the
        // source slot.
        if (GetComponent<TargetSelectorBase>() == null)
        {
            targetSlots.Add(sourceSlot);
        }

        if (targetSlots.Count > 0 && !string.IsNullOrEmpty(StartAnimation))
        {
            mFieldObject.ObjectAnimation.Play(StartAnimation);
            if (!string.IsNullOrEmpty(IdleAnimation))
            {
                mFieldObject.ObjectAnimation.PlayQueued(IdleAnimation);
            }
        }
        
        DebugHelper.LogFormat(DebugName.ObjectGenerator, "Generate count {0}, Name {1}", targetSlots.Count, ContentForGeneration);

        for (int i = 0; i < targetSlots.Count; ++i)
        {
            Slot slot = targetSlots[i];

            FieldObject newObj = ContentAssistant.main.GetItem<FieldObject>(ContentForGeneration);
            // A name that ContentAssistant cannot supply is logged and skipped, so the remaining
            // target slots still get objects.
            if (newObj == null)
            {
                Debug.LogErrorFormat("ObjectGenerator script.Content for generation  = {0} is unappropriate.", ContentForGeneration);
                continue;
            }
            newObj.CreationType = FieldObject.CreationTypes.Generation;
            
            newObj.Initialize();
            newObj.name = ContentForGeneration;

            // The object is parented to its target slot but positioned at the source slot, so a
            // callback can animate it from the source. Without a callback it snaps to the slot and
            // occupies it, passing destroyTarget on.
            newObj.transform.parent = slot.transform;
            newObj.transform.position = sourceSlot.transform.position;

            FieldObjectAnimation objAnimation = newObj.GetComponent<FieldObjectAnimation>();
            if (objAnimation)
            {
                objAnimation.Play("GenerationStart");
            }

            if (onFinish != null)
            {
                onFinish(newObj, slot);
            }
            else
            {
                newObj.transform.position = slot.transform.position;
                slot.OccupyByObject(newObj, destroyTarget);
            }
        }

        // Invoked after the loop even when no slot was found.
        FinishGenerationEvent.Invoke();
    }

    /// <summary>
    /// Returns a fresh list when there is no selector, so that Generate can append the source slot
    /// to it.
    /// </summary>
    private List<Slot> GetTargetSlots()
    {
        if (TargetSelector)
        {
            List<Slot> targetSlots = TargetSelector.FindSlots(mFieldObject.GetSlot(), ContentForGeneration);
            return targetSlots;
        }
        return new List<Slot>();
    }

    public void GenerateAndLaunchArc(bool waitBusyList)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
         }
        Timing.RunCoroutine(GenerateAndLaunchArcRoutine(waitBusyList).CancelWith(gameObject));
    }

    IEnumerator<float> GenerateAndLaunchArcRoutine(bool waitBusyList)
    {
        if (waitBusyList)
        {
            mFieldObject.ObjectAnimation.Play(waitBusyListAnimation);
            yield return Timing.WaitUntilDone(Utils.WaitForAction(SessionAssistant.main.CanIWait, 0.1f).CancelWith(gameObject));
        }
        Slot sourceSlot = mFieldObject.GetSlot();
        DebugHelper.Log(DebugName.ObjectGenerator,"---2 GenerateAndLaunchArcRoutine source slot" + mFieldObject.GetSlot().coord );
        // The callback leaves positioning to ObjectMoverArc.MoveToSlot instead of occupying the
        // slot here, so destroyTarget is not used on this path.
        Generate(sourceSlot, true, (newObj, slot) =>
        {
            ObjectMoverArc.MoveToSlot(newObj, slot);
        });
    }

    /// <summary>
    /// Same arc movement as GenerateAndLaunchArc, but runs at once without waiting on CanIWait.
    /// </summary>
    public void GenerateAndMove()
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        Slot sourceSlot = mFieldObject.GetSlot();
        Generate(sourceSlot, true, (newObj, slot) =>
        {
            ObjectMoverArc.MoveToSlot(newObj, slot);
        });
    }

    public void OneStepMoved()
    {  
        bool zeroConditionGenerate = false;
        // The nearby check needs the selector's radius option. It counts slots whose block name or
        // chip type equals ContentForGeneration within Radius.x columns and Radius.y rows of the
        // source, excluding slots whose slotGravity is the source slot. With checkZeroNearOnly set
        // but no radius option, neither branch runs, and only the step count can trigger
        // generation.
        if(GenerateIfZeroChilds && checkZeroNearOnly && TargetSelector.RadiusOption)
        {
            Slot sourceSlot = mFieldObject.GetSlot();
            int count = (from x in Slot.all.Values
                where ((x.block && x.block.ObjectName == ContentForGeneration) ||
                       (x.chip && x.chip.chipType == ContentForGeneration)) &&
                      (Mathf.Abs(x.coord.x - sourceSlot.coord.x) <= TargetSelector.Radius.x &&
                       Mathf.Abs(x.coord.y - sourceSlot.coord.y) <= TargetSelector.Radius.y) && x.slotGravity != sourceSlot
                select x).Count();
            zeroConditionGenerate = count == 0;
        }
        else if(GenerateIfZeroChilds && !checkZeroNearOnly)
        {
            // Field-wide variant: any matching block or chip anywhere prevents the zero-condition
            // trigger.
            int count = (from x in Slot.all.Values
                where (x.block && x.block.ObjectName == ContentForGeneration) ||
                      (x.chip && x.chip.chipType == ContentForGeneration)
                select x).Count();
            zeroConditionGenerate = count == 0;
        }
        // Example with StepsForGenerate 3: successive calls leave 2, then 1, then 0, which
        // triggers generation and resets the count to 3. A zero-condition trigger also resets the
        // count early.
        mStepsForGenerateRemain--;
        DebugHelper.LogFormat(DebugName.ObjectGenerator, "mStepsForGenerateRemain = {0}", mStepsForGenerateRemain);
        DebugHelper.LogFormat(DebugName.ObjectGenerator, "zeroConditionGenerate = {0}", zeroConditionGenerate);
        if (mStepsForGenerateRemain == 0 || zeroConditionGenerate)
        {
            mStepsForGenerateRemain = StepsForGenerate;
            Timing.RunCoroutine(GenerateAfterSwapRoutine().CancelWith(gameObject));
        }
    }

    IEnumerator<float> GenerateAfterSwapRoutine()
    {
        // Waits for the Utils.WaitForAction routine over CanIWait, then runs the target-destroying
        // Generate.
        yield return Timing.WaitUntilDone(Utils.WaitForAction(SessionAssistant.main.CanIWait, 0.1f).CancelWith(gameObject));
        DebugHelper.Log(DebugName.ObjectGenerator, "GENERATION !!!!!!!!!!!!!!!!!!!!!!!!!!");
        Generate();
    }

    public void CallMatchSolutions(float delay)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        // A positive delay defers GetMovementID by that many seconds through a coroutine; zero or
        // a negative value calls it at once.
        if (delay > 0.0f)
        {
            Timing.RunCoroutine(CallMatchSolutionsRoutine(delay));
        }
        else
        {
            SessionAssistant.main.GetMovementID();
        }
    }

    IEnumerator<float> CallMatchSolutionsRoutine(float delay)
    {
        yield return Timing.WaitForSeconds(delay);
        SessionAssistant.main.GetMovementID();
    }
}
