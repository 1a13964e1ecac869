/*
 * Carries one inspector-set bool, ActiveValue, which defaults to true.
 */
using UnityEngine;

public class ObjectActiveValue : MonoBehaviour
{
    public bool ActiveValue = true;
}
