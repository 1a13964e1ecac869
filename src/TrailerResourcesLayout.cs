using UnityEngine;

public class TrailerResourcesLayout : MonoBehaviour
{
    void OnEnable()
    {
        var maskers = transform.GetComponentsInChildren<ResourceMaskBase>(true);
        bool isAlVisible = false;
        foreach (ResourceMaskBase resourceMaskBase in maskers)
        {
            if (resourceMaskBase.Refresh())
                isAlVisible = true;
        }

        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(isAlVisible);
        }
    }
   
}
