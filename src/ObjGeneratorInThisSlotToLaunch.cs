/*
 * Launches powerups from the generator's own position instead of placing objects into target
 * slots. GenerateAndLaunch can first wait for the session to become free. It then runs Generate,
 * re-initializes the chip's destroy state if there is one, and after one second hits its own field
 * object. Generate starts one LaunchCoroutine per GenQuantity. Each coroutine waits out UI
 * animations, spawns a powerup or free bird, swaps its entry animations and hands it to
 * SessionAssistant to collapse. Every public entry point returns without effect once either
 * session-over flag is set.
 */
using System;
using System.Collections.Generic;
using Berry.Utils;
using MEC;
using UnityEngine;

public class ObjGeneratorInThisSlotToLaunch : ObjectGenerator
{
    /// <summary>
    /// When set and the host has a Chip, generated powerups take that chip's id as their colour;
    /// otherwise -1 is passed.
    /// </summary>
    public bool GenerateSameColor;

    /// <summary>
    /// Number of Launch calls per Generate; 0 launches nothing but still invokes onFinish and
    /// FinishGenerationEvent.
    /// </summary>
    [Range(0, 10)]
    public int GenQuantity = 1;

    public void GenerateAndLaunch(bool waitBusyList)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        Timing.RunCoroutine(GenerateAndLaunchRoutine(waitBusyList).CancelWith(gameObject));
    }

    IEnumerator<float> GenerateAndLaunchRoutine(bool waitBusyList)
    {
        DebugHelper.Log(DebugName.ObjectGenerator,"--- BEGIN GenerateAndLaunchArcRoutine source slot" + mFieldObject.GetSlot().coord);
        if (waitBusyList)
        {
            mFieldObject.ObjectAnimation.Play(waitBusyListAnimation);
            // With waitBusyList the busy animation plays first, and generation waits until the
            // Utils.WaitForAction routine over CanIWait completes; CancelWith ties that wait to
            // this GameObject.
            yield return Timing.WaitUntilDone(Utils.WaitForAction(SessionAssistant.main.CanIWait, 0.1f).CancelWith(gameObject));
        }

        Slot sourceSlot = mFieldObject.GetSlot();
        Generate(sourceSlot, false);

        ChipStateController chipStateContr = mFieldObject.GetComponent<ChipStateController>();
        ChipStateBase DestroyState = chipStateContr.DestroyState;
        // If the chip has a destroy state, it is re-initialized and destroying is reset to false
        // before the one-second pause and the Hit on the host.
        if (DestroyState)
        {
            DestroyState.Initialize(chipStateContr);
            mFieldObject.destroying = false;
        }
        yield return Timing.WaitForSeconds(1.0f);

        DebugHelper.Log(DebugName.ObjectGenerator,"--- GenerateAndLaunchArcRoutine mFieldObject.Hit");
        mFieldObject.Hit(false);
    }

    public override void Generate(Slot sourceSlot, bool destroyTarget, Action<FieldObject, Slot> onFinish = null)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        if(!string.IsNullOrEmpty(StartAnimation))
        {
            mFieldObject.ObjectAnimation.Play(StartAnimation);
            if(!string.IsNullOrEmpty(IdleAnimation))
            {
                mFieldObject.ObjectAnimation.PlayQueued(IdleAnimation);
            }
        }

        DebugHelper.LogFormat(DebugName.ObjectGenerator,"Generate count {0}, Name {1}", GenQuantity, ContentForGeneration);
        
        for (int i = 0; i < GenQuantity; ++i)
        {
            Launch(ContentForGeneration);
        }

        if(onFinish != null)
        {
            // No single generated object exists on this path, so onFinish receives null together
            // with the source slot.
            onFinish(null, sourceSlot);
        }

        FinishGenerationEvent.Invoke();
    }

    public void Launch(string boosterPrefabName)
    {
        if (SessionAssistant.main.limitationRoutineIsOver || SessionAssistant.main.targetRoutineIsOver)
        {
            return;
        }

        Timing.RunCoroutine(LaunchCoroutine(boosterPrefabName).CancelWith(gameObject));
    }

    IEnumerator<float> LaunchCoroutine(string boosterPrefabName)
    {
        DebugHelper.LogFormat(DebugName.ObjectGenerator,"LaunchCoroutine1");
        // Yields one frame at a time while CPanel.uiAnimation is positive, so the powerup is
        // created only after UI animations have ended.
        while(CPanel.uiAnimation > 0 )
        {
            yield return 0.0f;
        }
        DebugHelper.LogFormat(DebugName.ObjectGenerator,"LaunchCoroutine after anim");
        Chip chip = mFieldObject.GetComponent<Chip>();
        int colorToCreate;
        if (chip != null && GenerateSameColor)
        {
            colorToCreate = chip.id;
        }
        else
        {
            colorToCreate = -1;
        }
        Chip powerup = null;
        Vector3 pos = transform.position;
        // The name "Ladybird" is routed to AddFreeBirdFromPosition; any other name is created as a
        // powerup prefab at the generator's position.
        if (boosterPrefabName == "Ladybird")
        {
            powerup = FieldAssistant.main.AddFreeBirdFromPosition(pos, colorToCreate);
        }
        else
        {
            powerup = FieldAssistant.main.AddPowerupFromPosition(boosterPrefabName, pos, null, colorToCreate);
        }
        DebugHelper.LogFormat(DebugName.ObjectGenerator, "LaunchCoroutine3 created");
        FieldObjectAnimation anim = powerup.GetComponent<FieldObjectAnimation>();
        // Entry animations keyed Awake, Show, Idle and Flying are removed so that GenerationStart
        // plays, followed by GenerationAfter.
        if (anim)
        {
            anim.DeleteAnimByKey("Awake");
            anim.DeleteAnimByKey("Show");
            anim.DeleteAnimByKey("Idle");
            anim.DeleteAnimByKey("Flying");
            anim.Play("GenerationStart");
            anim.PlayQueued("GenerationAfter");
        }

        var powerUps = new List<Chip>();
        powerUps.Add(powerup);
        DebugHelper.LogFormat(DebugName.ObjectGenerator,"LaunchCoroutine4 команда на CollapsePowerups");
        // Each launched powerup is collapsed on its own, in a one-element list.
        SessionAssistant.main.CollapsePowerupsAndContinue(powerUps, false);
        DebugHelper.LogFormat(DebugName.ObjectGenerator,"LaunchCoroutine5 CollapsePowerups пройдено");
    }
}
