/*
 * Registers itself in ObjectBuffer from Awake until it is destroyed, and answers Hit by invoking
 * hitEvent, always returning true.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trailer : MonoBehaviour
{
    public UnityEvent hitEvent;

    protected FieldObjectAnimation mFieldObjAnimation;

    void Awake()
    {
        mFieldObjAnimation = this.GetComponent<FieldObjectAnimation>();

        ObjectBuffer.main.AddObject(this);
    }

    void OnDestroy()
    {
        ObjectBuffer.main.RemoveObject(this);
    }

    public bool Hit()
    {
        hitEvent.Invoke();
        return true;
    }
}
