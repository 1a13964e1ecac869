/*
 * Inspector data for a flying-icon destination: its flyer type, label, icon and scale factors.
 */
using UnityEngine;

public class FlyerTarget : MonoBehaviour {
	public IconFlyer.FlyerType flyerType;
	public GameObject Label;
	public GameObject Icon;

	public float IconScaleFactor = 1.3f;
	public float LabelScaleFactor = 1.3f;
	public float ScaleOnFinish = 1f;
}
