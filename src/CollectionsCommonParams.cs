/*
 * Holds the current collection page index as a plain settable property.
 */
using UnityEngine;

public class CollectionsCommonParams : MonoBehaviour {

	public int currentPage
    {
        get;
        set;
    }
}
