/*
 * Flies a UI object from here to its target (a field object or a UI target) and then calls back.
 */
using System;
using UnityEngine;

public class Launcher : MonoBehaviour
{
    public void MoveUIToFieldObject(string objectName, Component target, Action onFinish)
    {
        GameObject obj = PoolManager.main.GetObject(objectName);
        obj.transform.position = transform.position;
        ObjectMoverArc.MoveObjToObj(obj.transform, target.transform, 1f, () =>
        {
            obj.GetComponent<PoolObject>().ReturnToPool();
            onFinish();
        });
    }

    public void MoveToTargetUI(GameObject target, GameObject obj, Action onFinish)
    {
        obj.transform.position = transform.position;
        ObjectMoverArc.MoveObjToObj(obj.transform, target.transform, 1f, onFinish);
    }
}
