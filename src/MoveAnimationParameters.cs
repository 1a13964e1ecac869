/*
 * Inspector ranges for one start phase of a flight. Init rolls a random duration and distance from
 * them, and Clone makes a shallow copy so each flight can roll its own values.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class MoveAnimationParameters
{
	public Vector2 AnimTimeRange;
	public Vector2 MoveLengthRange;
	public float StartScale;
	public float FinishScale;
	[Tooltip("Начальный угол - центр конуса")]
	public float StartAngle;
	[Tooltip("Угол конуса, в котором будут распределяться направления")]
	public float AngleRange;
	
	[HideInInspector]
	public float Angle;
	
	[HideInInspector]
	public float AnimTime;
	
	[HideInInspector]
	public float MoveLength;
	
	public void Init()
	{
		AnimTime = Random.Range(AnimTimeRange.x, AnimTimeRange.y);
		MoveLength = Random.Range(MoveLengthRange.x, MoveLengthRange.y);
	}

	public MoveAnimationParameters Clone()
	{
		return (MoveAnimationParameters) MemberwiseClone();
	}
}
