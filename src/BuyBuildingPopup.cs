/*
 * On each enable, waits one frame and then opens the map tutorial through the CallMapTutorial on
 * the same object, passing null.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;

public class BuyBuildingPopup : MonoBehaviour
{
	private void OnEnable()
	{
		Timing.RunCoroutine(RunTutorialAfterDelayRoutine());
	}

	private IEnumerator<float> RunTutorialAfterDelayRoutine()
	{
		yield return Timing.WaitForOneFrame;

		CallMapTutorial cmt = this.GetComponent<CallMapTutorial>();
		cmt.OpenMapObjTutorial(null);
	}

}
