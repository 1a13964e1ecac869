/*
 * Base for target items driven by TargetLayout.
 */
using UnityEngine;

public abstract class TargetMaskBase : MonoBehaviour
{
    protected bool mCompleted;
    public virtual bool Completed { get { return mCompleted; } }

    public virtual void Init()
    {

    }

    /// <summary>
    /// The default false makes TargetLayout hide a subclass that does not override it.
    /// </summary>
    public virtual bool RefreshTarget()
    {
        return false;
    }

    public abstract void ChangeOrUpdateCounter(int val);
}
