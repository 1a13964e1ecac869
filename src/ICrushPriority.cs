/*
 * Stores a key and a target count, which defaults to one.
 */
using UnityEngine;

public class ICrushPriority : MonoBehaviour
{
    public string Key;
    public int TargetCount = 1;

    void Awake()
    {
    }
}
