/*
 * On swap countdown end, hooks the destroy events, initializes DestroyState (if set) with the
 * chip's ChipStateController, then hits the owning field object unforced.
 */
using UnityEngine;


public class ChipSelfDestructor : SelfDestructor
{
    public ChipStateBase DestroyState;

    void Awake()
    {
        Initialize();
    }


    void Start()
    {

    }


    protected override void Destruction()
    {
        base.Destruction();

        if (DestroyState)
        {
            ChipStateController chipController = mObject.GetComponent<ChipStateController>();
            DestroyState.Initialize(chipController);
        }

        mObject.Hit(false);
    }
}
