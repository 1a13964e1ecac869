/*
 * Branch block that registers with the object buffer, runs the debug-state coroutine and restores
 * slot gravity when destroyed.
 */
using UnityEngine;
using Berry.Utils;
using MEC;

public class Branch : BlockBase
{
	void Awake()
	{
		ObjectBuffer.main.AddObject(this);
		
		Timing.RunCoroutine(CheckChipStates().CancelWith(gameObject));
	}

	void OnDestroy()
	{
		ObjectBuffer.main.RemoveObject(this);
		DestroySelf();
	}
}
