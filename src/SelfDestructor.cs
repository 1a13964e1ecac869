/*
 * Counts swaps down and, when the count reaches zero, calls Destruction and resets the counter.
 * Initialize must run first: it finds the parent FieldObject and copies StepsToDestruction into
 * the working counter. Destruction subscribes relays to that object's start and end destroy
 * events; each relay invokes its UnityEvent and then unsubscribes itself.
 */
using UnityEngine;
using UnityEngine.Events;


public class SelfDestructor : MonoBehaviour
{
    public int StepsToDestruction;

    public UnityEvent StartDestructionEvent;

    public UnityEvent FinishDestructionEvent;

    public UnityEvent FailDestructionEvent;

    public string DestructAnimation; // не используется

    protected int mStepsToDestruction;

    protected FieldObject mObject;

    public void Initialize()
    {
        mObject = GetComponentInParent<FieldObject>();
        mStepsToDestruction = this.StepsToDestruction;
    }


    void OnEnable()
    {

    }

    void OnDisable()
    {

    }


    void SendStartDestructionEvent()
    {
        StartDestructionEvent.Invoke();
        mObject.OnStartDestroy -= SendStartDestructionEvent;
    }

    void SendFinishDestructionEvent()
    {
        FinishDestructionEvent.Invoke();
        mObject.OnEndDestroy -= SendFinishDestructionEvent;
    }

    protected virtual void Destruction()
    {
        mObject.OnStartDestroy += SendStartDestructionEvent;
        mObject.OnEndDestroy += SendFinishDestructionEvent;
    }


    public void HandleSwap()
    {
        mStepsToDestruction--;

        // With StepsToDestruction = 2, the second swap destructs. A value of 0 or less destructs
        // on every swap.
        if (mStepsToDestruction <= 0)
        {
            Destruction();
            mStepsToDestruction = StepsToDestruction;
        }
    }

}
