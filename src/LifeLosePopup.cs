/*
 * Declares an empty popup component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LifeLosePopup : MonoBehaviour
{
}
