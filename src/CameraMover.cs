/*
 * The map camera's tour of a location on the first visit: it pans to each child point in turn,
 * then calls back.
 */
using System;
using UnityEngine;

public class CameraMover : MonoBehaviour
{
    public float timePerPoint = 1f;

    public void Launch(Action onFinish)
    {
        MoveTo(0, onFinish);
    }

    void MoveTo(int index, Action onFinish)
    {
        if (index >= transform.childCount)
        {
            onFinish();
            return;
        }
        LevelMap.main.GoToTarget(transform.GetChild(index), timePerPoint, point => MoveTo(index + 1, onFinish), true);
    }
}
