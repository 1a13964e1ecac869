/*
 * Declares an inspector-set event whose argument is itself a bool event, plus an invert flag for
 * the mask.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CallbackMask : MonoBehaviour
{
    [Serializable]
    public class CallbackMaskUnityEvent : UnityEvent<UnityEvent<bool>> { }

    public CallbackMaskUnityEvent CallbackEvent;

    public bool MaskInvert;


    public void Callback(bool val)
    {

    }

    private void OnEnable()
    {
    }
}
