/*
 * A map object (a level's reward) that can fly off to where it is collected.
 */
using UnityEngine;

public class ObjectFlyer : MonoBehaviour
{
}
