/*
 * Sizes the tutorial's UI fog hole to its source object.
 */
using UnityEngine;

public class ZXCutScMirrorScaleUI : MonoBehaviour
{
    public Transform SourceObj;

    public void UpdateScale()
    {
        if (SourceObj != null)
            transform.localScale = SourceObj.lossyScale;
    }
}
