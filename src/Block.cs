/*
 * Block registers with the object buffer on wake, and on destroy unregisters and hands gravity
 * back to its slot.
 */
using UnityEngine;
using Berry.Utils;
using MEC;

public class Block : BlockBase
{
	void Awake()
	{
		ObjectBuffer.main.AddObject(this);
	}
	
	void OnDestroy()
	{
		ObjectBuffer.main.RemoveObject(this);
		DestroySelf();
	}
}
