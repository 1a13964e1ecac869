/*
 * Inspector data for an inner flying-icon target: its flyer type, label, icon and end scale.
 */
using UnityEngine;

public class FlyerTargetInside : MonoBehaviour {
	public IconFlyer.FlyerType flyerType;
	public GameObject Label;
	public GameObject Icon;

	public float ScaleOnEnd = 1.0f;
}
