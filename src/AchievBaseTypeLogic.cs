/*
 * Toggles the SpriteAlphaMaskHelper component on the assigned MaskHelper object.
 */
using System;
using TMPro;
using UnityEngine;

public class AchievBaseTypeLogic : MonoBehaviour
{
	public GameObject MaskHelper;

	public void HandleMask( Boolean active )
	{
		MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = active;
	}
}
