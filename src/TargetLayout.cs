/*
 * Builds and refreshes the level's target panel each time it is enabled. Target prefabs whose
 * first listed target is among the level's targets are created as children. The targets placed in
 * targetsOnScena are then initialised, and colour targets are shown or hidden by session counts.
 * On disable, every child not in targetsOnScena is destroyed, so created items do not pile up
 * across enables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public class TargetLayout : MonoBehaviour
{
    public GameObject[] targetPrefabs;
    public Transform[] targetsOnScena;
    void Awake()
    {
        
    }

    void GenerateObjects()
    {
        List<FieldTarget> targets = LevelProfile.main.targets;

        foreach (GameObject targetPrefab in targetPrefabs)
        {
            // Only the first entry of the prefab's visible mask decides whether it is created.
            FieldTarget fieldTarget = targetPrefab.GetComponent<ModeMask>().visibleMask[0];
            if (targets.Contains(fieldTarget))
            {
                GameObject targetItem = Instantiate(targetPrefab, Vector3.zero, Quaternion.identity, this.transform) as GameObject;
                RectTransform targetRect = targetItem.GetComponent<RectTransform>();
                // Resets local rotation and scale under this layout after the world-space
                // instantiate.
                targetItem.transform.localRotation = Quaternion.identity;
                targetRect.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    void OnEnable()
    {
        GenerateObjects();
        Refresh();
    }

    void OnDisable()
    {
        foreach (Transform child in transform)
        {
            if (!targetsOnScena.Contains(child))
                Destroy(child.gameObject);
        }
    }

    void Refresh()
    {
        // OfType drops scene targets that have no TargetMaskBase.
        var TagetMaskList = targetsOnScena.Select(x => x.GetComponentInChildren<TargetMaskBase>()).OfType<TargetMaskBase>().ToList();

        foreach (var targetMaskBase in TagetMaskList)
        {
            targetMaskBase.Init();
            bool complete = targetMaskBase.RefreshTarget();
            // RefreshTarget's result becomes the active state, so a mask returning false is
            // hidden.
            targetMaskBase.gameObject.SetActive(complete);
        }

        var targetIndicatorList = targetsOnScena.Select(x => x.GetComponentInChildren<TargetIndicator>()).Where(y => y != null).ToList();

        foreach (TargetIndicator targetIndicator in targetIndicatorList)
            targetIndicator.Init();


        // GetComponentInChildren(true) also finds colour masks left inactive by an earlier
        // refresh.
        var TargetColorMaskList = targetsOnScena.Select(x => x.GetComponentInChildren<TargetColorMask>(true)).Where(y => y != null && SessionAssistant.main.countOfEachTargetCount[y.ColorItem.colorId - 1] > -1000000).ToList();
        // The colours that are no goal of the level (-1000000, which would read as done) stay hidden, uncounted.
        foreach (TargetColorMask notGoal in targetsOnScena.Select(x => x.GetComponentInChildren<TargetColorMask>(true)).Where(y => y != null).Except(TargetColorMaskList))
            notGoal.gameObject.SetActive(false);

        // Goal colours are shown only when the level has a colour target at all.
        var isTargers = LevelProfile.main.targets.Contains(FieldTarget.Color);

        foreach (TargetColorMask targetColorMask in TargetColorMaskList)
        {
            targetColorMask.UpdateCounter(true);
            targetColorMask.gameObject.SetActive(isTargers);
        }

    }



}
