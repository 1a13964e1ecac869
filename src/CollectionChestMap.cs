/*
 * Holds a location's set definitions, which the controller reads on enable.
 */
using UnityEngine;

public class CollectionChestMap : MonoBehaviour
{
    public CollectionChestGroupInfo[] groups;
}
