/*
 * Spawns a pooled UI flyer at the screen position of a field point and sends it to a named element
 * under the field UI root, or defers the flight until that element exists.
 */
using UnityEngine;
using Berry.Utils;
using UnityEngine.Events;
using Debug = Berry.Utils.LogUtil;
using System;
using MEC;
using Random = UnityEngine.Random;

public partial class ObjectMoverArc : MonoBehaviour
{
	public static bool LaunchToTaskPanel(string objectName, string targetName, Vector2 startObjectPosition, 
	                                  ImageToSpriteSizeFitter sizeFitter, MoveAnimationParameters[] startAnimationParameters)
	{
		var fieldUI = FieldUISingleton.main;
		Transform uiRoot = fieldUI != null ? fieldUI.transform : null;
		// The target is found by a deep search by name; a missing UI root counts as a missing
		// target.
		bool targetExists = uiRoot != null && uiRoot.FindDeepChild(targetName, false) != null;
		
		var objToMove = PoolManager.main.GetObject(objectName).transform;
		
		Vector3 pos = SessionAssistant.main.FieldCamera.WorldToScreenPoint(startObjectPosition);
		
		if (sizeFitter)
		{
			sizeFitter.FitSize(objToMove.GetComponent<RectTransform>());
		}
		
		// The flyer is placed at the screen coordinates that the field camera produced.
		objToMove.position = pos;

		var mover = objToMove.GetComponent<FieldObjectUIFlyer>();
		mover.StartMoveAnimations = startAnimationParameters;
		if (targetExists)
		{
			mover.Launch(targetName, uiRoot);
		}
		else
		{
			mover.ChangeValueWhenTargetAppears(targetName, uiRoot);
		}

		// Every path reports success.
		return true;
	}
}
