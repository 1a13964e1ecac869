/*
 * Creates UIPrefab under this object on Awake. The copy sits at the parent's origin with no local
 * rotation and keeps the prefab's own scale.
 */
using UnityEngine;

public class UIPrefabReference : MonoBehaviour
{
    public GameObject UIPrefab;
    void Awake()
    {
        var newObj = Instantiate(UIPrefab, Vector3.zero, Quaternion.identity, transform);
        // The scale is saved before the position and rotation resets and restored after them.
        var localScale = newObj.transform.localScale;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localPosition = new Vector3(0,0,0);
        newObj.transform.localScale = localScale;
    }

    void Update()
    {

    }
}
