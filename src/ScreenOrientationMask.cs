/*
 * The mask over a part of the UI that is laid out per screen orientation (the collections' card
 * grid); the collection card names it in its log when a card has no lock.
 */
using UnityEngine;

public class ScreenOrientationMask : MonoBehaviour
{
}
