/*
 * Straight-line variant of the flyer. It waits for destFunc to return an active target, launches a
 * fly particle for the flight time, and then lerps position toward the target's current position
 * each frame. It also lerps UI size when both objects have a RectTransform, and calls
 * onFinishMoving at the end. The target is re-acquired whenever it goes missing or inactive, and
 * progress pauses meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;
using UnityEngine.Events;
using Debug = Berry.Utils.LogUtil;
using System;
using MEC;
using Random = UnityEngine.Random;

public class ObjectMoverStraight : ObjectMoverArc
{
	
	public static void MoveToGameObj(GameObject flyObj, Func<Transform> destFunc, Action<GameObject> onFinishMoving,
		bool lookAtTarget = false, float movingTime = -1f)
	{
		Timing.RunCoroutine(MoveToGORoutine(flyObj, destFunc, onFinishMoving, lookAtTarget, movingTime)
			.CancelWith(() => flyObj != null));
	}

	public static IEnumerator<float> MoveToGORoutine(GameObject obj, Func<Transform> destFunc, Action<GameObject> onFinishMoving,
		bool lookAtTarget = false, float movingTime = -1f)
	{
		Transform destinationObj = destFunc();

		while (destinationObj == null || !destinationObj.gameObject.activeInHierarchy)
		{
			destinationObj = destFunc();
			yield return 0;
		}
		
		// -1 means the time comes from distance through GetMovingTime.
		if (movingTime == -1f)
		{
			movingTime = GetMovingTime(destinationObj, obj.transform);
		}
		
		FlyParticleBase.CreateAndLaunch(obj, movingTime);
		
		bool needUIScale = false;
		Vector2 finishSize = Vector2.one;
		Vector2 startSize = Vector2.one;
		var flyRectTransform = obj.GetComponent<RectTransform>();
		var destRectTransform = destinationObj.GetComponent<RectTransform>();
		// The size tween is decided once here; a replacement target later changes finishSize but
		// never turns the tween on.
		if (flyRectTransform != null && destRectTransform != null)
		{
			needUIScale = true;
			startSize = flyRectTransform.sizeDelta;
			finishSize = destRectTransform.sizeDelta;
		}

		float timer = 0f;
		Vector3 startPos = obj.transform.position;
		while (timer <= 1.0f)
		{
			//проблемы с динамическим полем если куда летим
			while (destinationObj == null || !destinationObj.gameObject.activeInHierarchy)
			{
				// The timer is frozen while this loop re-acquires the target.
				destinationObj = destFunc();
				
				if (destinationObj && destinationObj.gameObject.activeInHierarchy)
				{
					destRectTransform = destinationObj.GetComponent<RectTransform>();
					finishSize = destRectTransform != null ? destRectTransform.sizeDelta : Vector2.one;
				}
				yield return 0;
			}
			Vector3 dest = destinationObj.position;
			
			timer += Time.deltaTime / movingTime;

			// The start point is fixed and t is clamped, so the final frame lands exactly on the
			// target's current position.
			Vector3 newV = Vector3.Lerp(startPos, dest, timer);
			
			if (lookAtTarget)
			{
				Vector3 dif = dest - newV;
				// Adding 270 turns the local up axis toward the target.
				float angle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg + 270f;
				obj.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
				UnityEngine.Debug.Log("--------- Look at target");
			}
			else
			{
				// Without lookAtTarget the rotation is reset to identity every frame.
				obj.transform.rotation = Quaternion.Euler(Vector3.zero);
			}
			
			if (needUIScale)
			{
				flyRectTransform.sizeDelta = Vector2.Lerp(startSize, finishSize, timer);
			}

			obj.transform.position = newV;
			
			
			yield return 0;
		}
		
		if (onFinishMoving != null) onFinishMoving(obj);
	}
}
