/*
 * An effect on a chip that a mix of two chips launches by its key: it shows its object for the
 * effect's time.
 */
using System.Collections.Generic;
using UnityEngine;

public class MixEffect : MonoBehaviour
{
    public string key;
    public GameObject effect;
    public float time = 1f;

    public void Launch()
    {
        if (!effect)
            return;
        effect.SetActive(true);
        Invoke("Hide", time);
    }

    void Hide()
    {
        effect.SetActive(false);
    }

    /// <summary>
    /// Carries the swapped chip to the place of the chip it mixes with, at speed units a second.
    /// </summary>
    public static IEnumerator<float> MoveToSwapTargetPositionRoutine(Transform swaped, Transform target, float speed)
    {
        while (swaped.position != target.position)
        {
            swaped.position = Vector3.MoveTowards(swaped.position, target.position, speed * Time.deltaTime);
            yield return 0f;
        }
    }
}
