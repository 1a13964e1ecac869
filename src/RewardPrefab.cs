/*
 * Holds a reward's two visuals, a UI RectTransform and a map Transform.
 */
using UnityEngine;

public class RewardPrefab : MonoBehaviour
{
	public RectTransform UIPrefab;
	public Transform MapPrefab;
}
