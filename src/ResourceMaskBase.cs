/*
 * A part of a resources panel shown only for the resources this level uses: Refresh shows or hides
 * it and tells whether it is shown.
 */
using UnityEngine;

public abstract class ResourceMaskBase : MonoBehaviour
{
    public abstract bool Refresh();
}
