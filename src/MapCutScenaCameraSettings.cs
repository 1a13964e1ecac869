/*
 * Holds a zoom value that the Inspector limits to 0 through 1.
 */
using UnityEngine;

public class MapCutScenaCameraSettings : MonoBehaviour
{
	[Range(0, 1)]
	public float Zoom;
}
