/*
 * Throws its object in an arc onto the target in flightTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowSimulation : MonoBehaviour
{
    public Transform Target;
    public float flightTime = 0.3f;
    public float height = 1f;

    public IEnumerator<float> Launch()
    {
        Vector3 start = transform.position;
        // time is the fraction of the flight done, stepped by deltaTime/flightTime each frame; the
        // flight stops early if Target is destroyed.
        for (float time = 0f; time < 1f && Target; time += Time.deltaTime / flightTime)
        {
            // Sin adds the arc: zero at both ends, full height at time 0.5.
            transform.position = Vector3.Lerp(start, Target.position, time) + Vector3.up * height * Mathf.Sin(Mathf.PI * time);
            yield return 0f;
        }
        // The last frame stops short of time 1, so the object snaps onto the target.
        if (Target)
            transform.position = Target.position;
    }
}
