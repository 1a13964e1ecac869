/*
 * Spawns pooled UI objects at the screen position of a field object and sends them to a named
 * destination. GenerateRoutine places ContentCount objects one after another. It waits for each
 * start animation to finish before handing the object to a callback or moving it straight to the
 * destination. SessionAssistant.main.CanStopGameCounter stays raised while the routine runs.
 * GenerateLaunchArcRandOffset uses the callback to launch each object as a FieldObjectUIFlyer, and
 * OneStepMoved triggers generation every StepsForGenerate moves.
 */
using System;
using MEC;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using UnityEngine;

public class UIObjGenerator : MonoBehaviour
{
    public GameObject ContentForGeneration;
    public string AnchoreSubObjName;
    public string DestinationObjName;
    public int ContentCount;
    public float GenerationDelay;
    public string StartAnimName;

    [Range(1, 10)]
    public int StepsForGenerate = 1;
    int mStepsForGenerateRemain;

    FieldObject mFieldObject;
    /// <summary>
    /// Animation of the most recently spawned object; PlayStartAnimation sets it and
    /// GenerateRoutine polls it.
    /// </summary>
    FieldObjectAnimation mMovingAnim;

    private void Awake()
    {
        mFieldObject = GetComponent<FieldObject>();
        if (!mFieldObject)
        {
            mFieldObject = GetComponentInParent<FieldObject>();
        }
    }

    void Start()
    {
        mStepsForGenerateRemain = StepsForGenerate;
    }

    public void Generate()
    {
        Slot sourceSlot = mFieldObject.GetSlot();
        Generate(sourceSlot);
    }

    public void Generate(Slot sourceSlot, Action<GameObject> onFinish = null)
    {
        Timing.RunCoroutine(GenerateRoutine(sourceSlot, onFinish));
    }

    IEnumerator<float> GenerateRoutine(Slot sourceSlot, Action<GameObject> onFinish = null)
    {
        // The counter stays raised for the whole routine, including the delay and animation waits,
        // and is lowered after the last object.
        SessionAssistant.main.CanStopGameCounter++;
        if (GenerationDelay > 0.0f)
        {
            yield return Timing.WaitForSeconds(GenerationDelay);
        }

        DebugHelper.LogFormat(DebugName.ObjectGenerator, "Generate count {0}, Name {1}", ContentCount, ContentForGeneration);

        // The destination is looked up by name once per run and is used only when no callback is
        // given.
        GameObject destinationObject = GameObject.Find(DestinationObjName);

        for (int i = 0; i < ContentCount; ++i)
        {
            GameObject newObj = PoolManager.main.GetObject(ContentForGeneration.name);
            newObj.transform.localScale = Vector3.one;

            Transform target = mFieldObject.transform;
            if (!string.IsNullOrEmpty(AnchoreSubObjName))
            {
                // A named anchor found deep in this object's hierarchy replaces the field object's
                // transform as the spawn point; when no such anchor is found, the field object's
                // transform is used.
                Transform anchore = transform.FindDeepChild(AnchoreSubObjName, true);
                if (anchore != null)
                {
                    target = anchore;
                }
            }
            // The world position is converted through the field camera into screen coordinates,
            // which become the UI object's position.
            newObj.transform.position = SessionAssistant.main.FieldCamera.WorldToScreenPoint(target.position);

            PlayStartAnimation(newObj);

            // Each object waits for its start animation to stop before the next one is spawned, so
            // objects leave in sequence; objects without a FieldObjectAnimation do not wait.
            if (mMovingAnim != null)
            {
                while (mMovingAnim.IsPlaying())
                {
                    yield return 0.0f;
                }
            }

            if (onFinish != null)
            {
                onFinish(newObj);
            }
            else
            {
                newObj.transform.position = destinationObject.transform.position;
            }
        }

        SessionAssistant.main.CanStopGameCounter--;
    }

    public void GenerateLaunchArcRandOffset()
    {
        // For destinations whose name contains Target, a pooled instance is inspected for its
        // flyer's TargetType, and nothing is generated when that type is not a current target.
        if (DestinationObjName.Contains("Target"))
        {
            GameObject tempObj = PoolManager.main.GetObjectToExplore(ContentForGeneration.name);
            if (tempObj != null)
            {
                FieldObjectUIFlyer flyer = tempObj.GetComponent<FieldObjectUIFlyer>();
                if (flyer != null)
                {
                    bool isItTarget = SessionAssistant.main.IsItTarget(flyer.TargetType);
                    if (!isItTarget)
                    {
                        return;
                    }
                }
            }
        }
        Slot sourceSlot = mFieldObject.GetSlot();
        GameObject fieldHolder = GameObject.FindWithTag("Field");
        // Flyers are launched with the Field-tagged object's transform as parent, or null when no
        // such object exists.
        Transform destParent = (fieldHolder != null) ? fieldHolder.transform : null;
        Generate(sourceSlot, (newObj) =>
        {
            FieldObjectUIFlyer f = newObj.GetComponent<FieldObjectUIFlyer>();
            f.Launch(DestinationObjName, destParent);
        });
    }

    void PlayStartAnimation(GameObject obj)
    {
        mMovingAnim = obj.GetComponent<FieldObjectAnimation>();
        if (mMovingAnim && mMovingAnim.ContainsClip(StartAnimName))
        {
            mMovingAnim.Play(StartAnimName);
        }
    }

    public void OneStepMoved()
    {
        // Clamped at zero. With StepsForGenerate 2, the first call leaves 1 and the second reaches
        // 0, which generates and resets the count to 2.
        mStepsForGenerateRemain = Mathf.Max(mStepsForGenerateRemain - 1, 0);
        if (mStepsForGenerateRemain == 0)
        {
            mStepsForGenerateRemain = StepsForGenerate;
            Timing.RunCoroutine(GenerateAfterSwapRoutine().CancelWith(gameObject));
        }
    }

    IEnumerator<float> GenerateAfterSwapRoutine()
    {
        yield return Timing.WaitUntilDone(Utils.WaitForAction(SessionAssistant.main.CanIWait, 0.1f).CancelWith(gameObject));
        DebugHelper.Log(DebugName.ObjectGenerator, "GO GENERATION !!!!!!!!!!!!!!!!!!!!!!!!!!");
        Generate();
    }
}
