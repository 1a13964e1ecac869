/*
 * Holds a location's set definitions, which the controller reads on enable.
 */
using Engine.UI;
using UnityEngine;

public class CollectionChestMap : MonoBehaviour
{
    public CollectionChestGroupInfo[] groups;
}
