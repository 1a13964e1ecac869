/*
 * Holds the award-popup bottles; index i stands for stage level i + 1.
 */
using UnityEngine;

public class BottleContainer : MonoBehaviour
{
	public GameObject[] Bottles;

	[System.Serializable]
	public class BottleData
	{
		public GameObject BottleObject;
		public float Multiplier;
	}
}
