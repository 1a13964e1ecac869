/*
 * Static helpers that fly objects along arcs: to field slots, to other transforms, or to a
 * GameObject found through a callback that may appear late. Each public entry starts a MEC
 * coroutine. The slot path suspends chip physics and gravity, reuses the object-to-object arc, and
 * then lets the slot take the object. ArcDirection chooses which side the arc bulges toward, and
 * each flight launches a fly particle for its duration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Berry.Utils;
using UnityEngine.Events;
using Debug = Berry.Utils.LogUtil;
using System;
using MEC;
using Random = UnityEngine.Random;

public partial class ObjectMoverArc : MonoBehaviour
{
#region Slot movement
	/// <summary>
	/// Gravity on the target slot's chip is turned off here and turned back on in MoveToSlotRoutine
	/// after landing, if that chip still uses gravity.
	/// </summary>
	public static void MoveToSlot(FieldObject obj, Slot targetSlot, float timeScale = 1.0f, Action<FieldObject, Slot> onFinish = null)
	{
		//гравитация
		if (targetSlot.chip != null && targetSlot.chip.logic.Gravity)
		{
			targetSlot.chip.gravity = false;
		}
		Timing.RunCoroutine(MoveToSlotRoutine(obj, targetSlot, timeScale, onFinish));
	}
	
#endregion
	
#region Object To Object without scale
	public static void MoveObjToObj(Transform sourceTransform, Transform desTransform, float timeScale = 1.0f, Action onFinish = null)
	{
		Timing.RunCoroutine(MoveObjToObjRoutine(sourceTransform, desTransform, timeScale, onFinish));
	}
	
	/// <summary>
	/// Raises sprite sort order and disables chip physics for the flight, waits for the arc, then
	/// restores physics and gravity, plays the landing animation and hands the object to the slot.
	/// </summary>
	static IEnumerator<float> MoveToSlotRoutine(FieldObject obj, Slot targetSlot, float timeScale, Action<FieldObject, Slot> onFinish)
	{
		//увеличиваем сортировочные слои
		SpriteSortOrderChanger orderChanger = obj.GetComponent<SpriteSortOrderChanger>();
		if (orderChanger != null)
		{
			orderChanger.IncreaseOrder();
		}
		
		AChipBase chip = obj as AChipBase;
		if (chip != null)
		{
			chip.chip.activePhysics = false;
		}

		yield return Timing.WaitUntilDone(MoveObjToObjRoutine(obj.transform, targetSlot.transform, timeScale, null));
		
		if (orderChanger != null)
		{
			// The sort order drops back two seconds after landing; this is cancelled if the object
			// is destroyed first.
			Timing.RunCoroutine(RestoreSpriteOrder(orderChanger).CancelWith(obj.gameObject));
		}

		FieldObjectAnimation anim = obj.GetComponent<FieldObjectAnimation>();
		if (anim)
		{
			anim.Play("MovingEnd");
		}

		if (obj is AChipBase)
		{
			AChipBase chipStatement = obj as AChipBase;
			chipStatement.chip.activePhysics = true;
		}
		if (targetSlot.chip != null && targetSlot.chip.logic.Gravity)
		{
			targetSlot.chip.gravity = true;
		}
		// onFinish runs last, after the slot has taken the object.
		targetSlot.OccupyByObject(obj, true);
		if (onFinish != null) onFinish(obj, targetSlot);
	}

	private static IEnumerator<float> RestoreSpriteOrder(SpriteSortOrderChanger orderChanger)
	{
		yield return Timing.WaitForSeconds(2f);
			
		orderChanger.DecreaseOrder();
	}

	/// <summary>
	/// Moves the source along an arc toward the destination's current position each frame, then
	/// snaps it onto the destination and calls onFinish.
	/// </summary>
	static IEnumerator<float> MoveObjToObjRoutine(Transform sourceTransform, Transform desTransform, float timeScale, Action onFinish)
	{
		
		float dist = (desTransform.position - sourceTransform.position).magnitude;
		// Duration grows with distance: 2 units at timeScale 1 gives 0.6 s. A zero distance gives
		// time 0, so the loop runs one frame before the snap.
		float time = dist * 0.3f * timeScale;
		
		
		FlyParticleBase.CreateAndLaunch<FlyToChipParticle>(sourceTransform.gameObject, time);
		
		float timer = 0f;
		Vector3 startPos = sourceTransform.position;
		Vector3 dest = desTransform.position;
		// The arc's peak sideways offset is a quarter of the initial distance; it and the side are
		// fixed at the start even though dest moves.
		float height = ((dest - startPos).magnitude) * 0.25f;
		int dir = ArcDirectionField(startPos, dest);
		while (timer <= 1.0f)
		{
			timer += Time.deltaTime / time;
			dest = desTransform.position;					// в каждом кадре считаем до самой верхней точки
			Vector3 linePos = Vector3.LerpUnclamped(startPos, dest, timer);
			
			//перпендикуляр к вектору движения
			var v = dir > 0 ? startPos - dest : dest - startPos;
			// v turned a quarter-turn counter-clockwise in XY; flipping v by dir puts the bulge on
			// the side ArcDirection picked.
			Vector3 PlusVert = new Vector3(-v.y, v.x, v.z).normalized;

			//fixed 0,6 const
			float htimer = timer < 0.6f ? EasingFunctions.easeOutCubic(timer / 0.6f) : EasingFunctions.easeOutCubic((1f - timer) / (1f - 0.6f));
			Vector3 newV = linePos + PlusVert * Mathf.Lerp(0f, height, htimer);
			
			sourceTransform.position = newV;
			yield return 0;
		}
		// LerpUnclamped can carry the last frame slightly past the end, so the position is snapped
		// to the latest destination.
		sourceTransform.position = dest;
		if (onFinish != null)
		{
			onFinish();
		}
	}
	#endregion
	


	/// <summary>
	/// Uses the bounding rectangle of all slots' local positions; with no slots the rectangle stays
	/// at the float extremes.
	/// </summary>
	static int ArcDirectionField(Vector3 startPos, Vector3 endPos)
	{
		Vector2 leftBottom = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 rightTop = new Vector2(float.MinValue, float.MinValue);
		foreach (var item in Slot.all.Values)
		{
			leftBottom = Vector2.Min(item.transform.localPosition, leftBottom);
			rightTop = Vector2.Max(item.transform.localPosition, rightTop);
		}
		return ArcDirection(startPos, endPos, leftBottom, rightTop);
	}
	/// <summary>
	/// Uses the full screen rectangle in pixels as the bounds.
	/// </summary>
	static int ArcDirectionScreen(Vector3 startPos, Vector3 endPos)
	{
		Vector2 leftBottom = new Vector2(0f, 0f);
		Vector2 rightTop = new Vector2(Screen.width, Screen.height);
		return ArcDirection(startPos, endPos, leftBottom, rightTop);
	}
	/// <summary>
	/// Measures how far the midpoint of start and end lies from each edge, as a fraction of the sum
	/// of the absolute edge coordinates. It picks the farthest edge, so the arc bends toward the
	/// most open space. Example: screen 1000x500, start (100,100), end (300,300). The midpoint is
	/// (200,200), giving left 0.2, right 0.8, bottom 0.4 and top 0.6. The right edge point
	/// (1000,200) wins, VectorWhere returns 1, and the arc bulges down-right.
	/// </summary>
	static int ArcDirection(Vector3 startPos, Vector3 endPos, Vector2 leftBottom, Vector2 rightTop)
	{
		//координаты левой нижней точки, правой верхней
		//лежат на прямоугольнике, вытянуты границы
		float horRange = Mathf.Abs(leftBottom.x) + Mathf.Abs(rightTop.x);
		float verRange = Mathf.Abs(leftBottom.y) + Mathf.Abs(rightTop.y);
		
		var centerPoint = Vector2.Lerp(startPos, endPos, 0.5f);
		SortedDictionary<float, Vector2> points = new SortedDictionary<float, Vector2>();
		float value = (centerPoint.x - leftBottom.x) / horRange;
		// SortedDictionary rejects duplicate keys, so on equal distances the edge added earlier is
		// kept.
		points.Add( value , new Vector2(leftBottom.x, centerPoint.y));
		value = (rightTop.x - centerPoint.x) / horRange;
		if (!points.ContainsKey(value)) points.Add(value, new Vector2(rightTop.x, centerPoint.y));
		value = (centerPoint.y - leftBottom.y) / verRange;
		if (!points.ContainsKey(value)) points.Add(value, new Vector2(centerPoint.x, leftBottom.y));
		value = (rightTop.y - centerPoint.y) / verRange;
		if (!points.ContainsKey(value)) points.Add(value, new Vector2(centerPoint.x, rightTop.y));

		// Last is the largest key, which is the edge farthest from the midpoint.
		Vector2 point = points.Last().Value;
		return VectorWhere(startPos, endPos, point);
	}

	static int VectorWhere(Vector2 startPoint, Vector2 endPoint, Vector2 point)
	{
		float d = (endPoint.x - startPoint.x) * (point.y - startPoint.y) - (endPoint.y - startPoint.y) * (point.x - startPoint.x);
		if (d > 0f)
		{
			return -1;
		}
		else if (d < 0f)
		{
			return 1;
		}
		return 0;
	}
	
#region Object To GameObject
	/// <summary>
	/// With the default scalePart of -1 the localScale tween is off and the UI size tween toward
	/// the target's sizeDelta is used instead.
	/// </summary>
	public static void MoveToGameObj(GameObject flyObj, Func<Transform> destFunc, Action<GameObject> onFinishMoving,
	                                 bool lookAtTarget = false,
	                                 Vector3 scale = new Vector3(),
	                                 float scalePart = -1.0f,
	                                 float movingTime = -1f,
	                                 MoveAnimationParameters[] startAnimationParameters = null) // scalePart 0-1
	{
		Timing.RunCoroutine(MoveToGORoutine(flyObj, destFunc, onFinishMoving, lookAtTarget, scale, scalePart, movingTime, startAnimationParameters)
			                  .CancelWith(flyObj));
	}
	
	/// <summary>
	/// Same flight as MoveToGameObj, without start phases.
	/// </summary>
	public static void MoveToGameObjWithHanging(GameObject flyObj, Func<Transform> destFunc, Action<GameObject> onFinishMoving,
	                                 bool lookAtTarget = false,
	                                 Vector3 scale = new Vector3(),
	                                 float scalePart = -1.0f,
	                                 float movingTime = -1f) // scalePart 0-1
	{
		Timing.RunCoroutine(MoveToGORoutine(flyObj, destFunc, onFinishMoving, lookAtTarget, scale, scalePart, movingTime)
			                  .CancelWith(flyObj));
	}
	
	/// <summary>
	/// Waits until destFunc returns an active target, then runs the optional start hops and finally
	/// an arc to the target. The arc is in screen space: a RectTransform target's position is used
	/// directly, otherwise its world position goes through the field camera. The callback fires
	/// only if the flight completes; cancellation via flyObj skips it.
	/// </summary>
	public static IEnumerator<float> MoveToGORoutine(GameObject obj, Func<Transform> destFunc, Action<GameObject> onFinishMoving,
	                                          bool lookAtTarget = false,
	                                          Vector3 scaleTo = new Vector3(),
	                                          float scalePart = -1.0f,
	                                          float movingTime = -1f,
											  MoveAnimationParameters[] startAnimationParameters = null) // scalePart 0-1
	{
		RectTransform rectTransf = obj.GetComponent<RectTransform>();
		Transform destinationObj = destFunc();

		while (destinationObj == null || !destinationObj.gameObject.activeInHierarchy)
		{
			destinationObj = destFunc();
			yield return 0;
		}
		
		var destRectTransform = destinationObj.GetComponent<RectTransform>();
		
		// -1 is the sentinel for a distance-based time from GetMovingTime.
		if (movingTime == -1f)
		{
			movingTime = GetMovingTime(destinationObj, obj.transform);
		}
		
		float allMovingTime = 0f;
		
		if (startAnimationParameters != null)
		{
			foreach (var item in startAnimationParameters)
			{
				item.Init();
			}
			// The randomly rolled hop durations are added so the fly particle lasts for the whole
			// flight.
			allMovingTime += startAnimationParameters.Sum(x => x.AnimTime);
		}

		allMovingTime += movingTime;
		FlyParticleBase.CreateAndLaunch(obj, allMovingTime);

		if (startAnimationParameters != null)
		{
			foreach (var animParams in startAnimationParameters)
			{
				// For UI targets the hop length scales with the larger screen side over 600; on a
				// 1200 px screen it doubles.
				var screenFactor = (destRectTransform != null) ? Mathf.Max(Screen.width, Screen.height) / 600f : 1f;
				Vector3 dest = FlyerHelper.PointOnCircle(obj.transform.position, animParams.MoveLength * screenFactor, animParams.Angle);
				dest = (destRectTransform != null) ? dest : SessionAssistant.main.FieldCamera.WorldToScreenPoint(dest);
				
				Vector3 startScale = new Vector3(animParams.StartScale, animParams.StartScale, animParams.StartScale);
				// Each hop tweens the scale from StartScale to the scale the object had when the
				// hop began.
				Vector3 endScale = obj.transform.localScale;
				
				float animTimer = 0f;
				Vector3 startPos = obj.transform.position;
				
				while (animTimer <= 1f)
				{
					// A hop with AnimTime 0 finishes in a single frame.
					animTimer += Time.deltaTime / animParams.AnimTime;
					obj.transform.position = Vector3.LerpUnclamped(startPos, dest, animTimer);
					
					if (startScale != endScale)
					{
						obj.transform.localScale = Vector3.LerpUnclamped(startScale, endScale, EasingFunctions.easeOutCubic(animTimer));
					}
					
					yield return 0;
				}
			}
		}
		
		float timer = 0f;
		Vector3 startPos2 = obj.transform.position;
		Vector3 dest2 = destRectTransform != null ? destinationObj.position : SessionAssistant.main.FieldCamera.WorldToScreenPoint(destinationObj.position);
		// The arc's peak offset is 15% of the screen distance; it and dir are fixed when the arc
		// starts.
		float height = ((dest2 - startPos2).magnitude) * 0.15f;
		int dir = ArcDirectionScreen(startPos2, dest2);
		
		Vector3 startScale2 = obj.transform.localScale;
		Vector2 startUIScale = rectTransf != null ? rectTransf.sizeDelta : Vector2.one;
		Vector2 destUIScale = destRectTransform != null ? destRectTransform.sizeDelta : Vector2.one;
		while (timer <= 1.0f)
		{
			//проблемы с динамическим полем если куда летим
			while (destinationObj == null || !destinationObj.gameObject.activeInHierarchy)
			{
				// While the target is missing or inactive, the timer is frozen and the object
				// holds its place. A replacement target also refreshes the UI size goal.
				destinationObj = destFunc();
				
				if (destinationObj && destinationObj.gameObject.activeInHierarchy)
				{
					destRectTransform = destinationObj.GetComponent<RectTransform>();
					destUIScale = destRectTransform != null ? destRectTransform.sizeDelta : Vector2.one;
				}
				yield return 0;
			}
			dest2 = destRectTransform != null ? destinationObj.position : SessionAssistant.main.FieldCamera.WorldToScreenPoint(destinationObj.position);
			
			timer += Time.deltaTime / movingTime;
			// With scalePart 0.5 the localScale tween completes at half of the flight.
			float timerScale = timer / scalePart;

			Vector3 linePos = Vector3.Lerp(startPos2, dest2, timer);
			
			//UI SIZE CHANGE
			if (scalePart < 0 && destRectTransform != null && rectTransf)
			{
				// The UI size tween runs only in the default negative scalePart mode, and only
				// when both sides have a RectTransform.
				rectTransf.sizeDelta = Vector2.Lerp(startUIScale, destUIScale, timer);
			}
			
			if (timerScale <= 1.0f && scalePart > 0.0f)
			{
				obj.transform.localScale = Vector3.Lerp(startScale2, scaleTo, timerScale);
			}

			var v = dir > 0 ? startPos2 - dest2 : dest2 - startPos2;
			Vector3 PlusVert = new Vector3(-v.y, v.x, v.z).normalized;
			float htimer = timer < 0.6f ? EasingFunctions.easeOutCubic(timer / 0.6f) : EasingFunctions.easeOutCubic((1f - timer) / (1f - 0.6f));
			Vector3 newV = linePos + PlusVert * Mathf.Lerp(0f, height, htimer);

			obj.transform.position = newV;
			
			
			if (lookAtTarget)
			{
				Vector3 dif = dest2 - obj.transform.position;
				// The angle is updated only while both axis offsets exceed 10 units, so it freezes
				// as the object closes in. Adding 270 turns the local up axis toward the target.
				if (Mathf.Abs(dif.x) > 10f && Mathf.Abs(dif.y) > 10f)
				{
					float angle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg + 270f;
					obj.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
				}
			}

			yield return 0;
		}
		
		if (onFinishMoving != null) onFinishMoving(obj);
	}
	
#endregion
	
	/// <summary>
	/// Returns a time proportional to distance: 1 per world unit for non-UI sources. For a
	/// RectTransform source it is 600 / (larger screen side) * 0.002 per unit, so on a 1200 px
	/// screen 800 px takes 0.8 s.
	/// </summary>
	public static float GetMovingTime(Transform destTransform, Transform sourceTransform)
	{
		float distance = (destTransform.position - sourceTransform.position).magnitude;
		
		float factor = 1f;
		if (sourceTransform.GetComponent<RectTransform>())
		{
			const float minScreenSize = 600f;
			float actualSize = Mathf.Max(Screen.width, Screen.height);
			factor = (minScreenSize / actualSize) * 0.002f;
		}
		
		// лерп в зависимости от дистанции, чтобы скорости соответствовали
		return distance * factor;
	}
}
