/*
 * On enable, refreshes every resource mask under it, inactive ones included. If none is visible,
 * all direct children are hidden. Otherwise all of them are shown, so a mask that is itself a
 * direct child follows this shared state.
 */
using UnityEngine;

public class TrailerResourcesLayout : MonoBehaviour
{
    void OnEnable()
    {
        var maskers = transform.GetComponentsInChildren<ResourceMaskBase>(true);
        bool isAnyVisible = false;
        foreach (ResourceMaskBase resourceMaskBase in maskers)
        {
            if (resourceMaskBase.Refresh())
                isAnyVisible = true;
        }

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(isAnyVisible);
        }
    }
   
}
