/*
 * Shows its children only when the current level's targets include one of the listed FieldTargets,
 * checked on enable. Completed defers to a child TargetIndicator when there is one. Counter
 * updates refresh that indicator and a child DinaLabel directly.
 */
using System.Linq;
using UnityEngine;

public class ModeMask : TargetMaskBase
{
    public FieldTarget[] visibleMask;

    private TargetIndicator mTargetIndicator;
    /// <summary>
    /// Looks up the child indicator once and caches it; the lookup repeats for as long as none is
    /// found.
    /// </summary>
    private TargetIndicator Indicator
    {
        get
        {
            if (!mTargetIndicator)
            {
                mTargetIndicator = GetComponentInChildren<TargetIndicator>();
            }

            return mTargetIndicator;
        }
    }

    public override bool Completed
    {
        get
        {
            if (Indicator)
            {
                return Indicator.Completed;
            }
            return base.Completed;
        }
    }

    void OnEnable()
    {
        RefreshTarget();
    }

    public override bool RefreshTarget()
    {
        // Returns whether the mask is shown, and false when no level profile is loaded.
        var v = false;

        if (LevelProfile.main == null)
        {
            SetVisible(false);
            return v;
        }


        foreach (var val in visibleMask)
        {
            if (LevelProfile.main.targets.Contains(val))
            {
                v = true;
                break;
            }
        }

        SetVisible(v);

        return v;
    }

    public void SetVisible(bool v)
    {
        foreach (Transform a in transform)
        {
            a.gameObject.SetActive(v);
        }
    }

    /// <summary>
    /// Makes the same check as RefreshTarget without changing visibility, but expects
    /// LevelProfile.main to be set.
    /// </summary>
    public bool IsEnabled()
    {
        foreach (var val in visibleMask)
        {
            if (LevelProfile.main.targets.Contains(val))
            {
                return true;
            }
        }

        return false;
    }

    public void UpdateTargetManually()
    {
        TargetIndicator lb = GetComponentInChildren<TargetIndicator>();
        if (lb) lb.ForceUpdate();

        DinaLabel lbv = GetComponentInChildren<DinaLabel>();
        if (lbv) lbv.UpdateLabel();
    }

    public override void ChangeOrUpdateCounter(int val)
    {
        UpdateTargetManually();
    }
}
