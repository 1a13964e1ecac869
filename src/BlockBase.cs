/*
 * Base behaviour for field blocks. A sibling BlockStateController holds the destroying flag and
 * receives hits, while this class runs the hide-and-destroy sequence and a per-frame debug
 * overlay. Initialize must run before Hit or the destroying property is used, because it fetches
 * and initializes that controller. HideAndDestroy marks the block as destroying, may clear the
 * slot's block reference, shrinks the block to zero scale and then destroys the GameObject. The
 * GameObject's OnDestroy then unregisters the block and restores slot gravity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Berry.Utils;
using MEC;

[RequireComponent(typeof(BlockStateController))]
public class BlockBase : IBlock
{
	/// <summary>
	/// Set only in Initialize; the destroying property reads and writes through it, so Initialize
	/// has to come first.
	/// </summary>
	protected BlockStateController mBlockDestroyer;

//indicators for debug
	private GameObject destroingIndicator;
	/// <summary>
	/// Overlay objects are fetched lazily from ContentAssistant and parented to this block; they
	/// stay null until debug mode is on.
	/// </summary>
	private GameObject destroyableIndicator;
	
//properties
	public override bool destroying { get { return mBlockDestroyer.destroying; } set { mBlockDestroyer.destroying = value; } }	// рушится сейчас
	
//functions
	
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

	protected void DestroySelf()
	{
		// Gives the slot back the gravity this block suppressed, under the conditions in
		// IBlock.RestoreSlotGravity.
		RestoreSlotGravity();
	}

	public override void Initialize()
	{
		TrailerAnchor = transform.FindDeepChild("TrailerAnchor", false);
		mBlockDestroyer = GetComponent<BlockStateController>();
		mBlockDestroyer.Initialize(this);
	}

	public override void Hit(bool force)
	{
		if (mBlockDestroyer)
			mBlockDestroyer.HitBlock(force);
	}
	
	public override void HideAndDestroy(bool needRemoveFromSlot)
	{
		// Once the hide sequence has started, repeated calls return here and do nothing.
		if (destroying) return;
		Debug.LogFormat("Block Hide, slot {0}", slot != null ? slot.coord.ToString() : "null");

		destroying = true;
		AchievParamDestroySlotContent achievParam = GetComponent<AchievParamDestroySlotContent>();
		if (achievParam)
			AchievAssistant.main.ChangeAchievState(achievGlobalTypes.Local, achievTypes.DestroySlotContent, achievParam.TypeAddition, string.Empty, 1);

		// When false, slot.block keeps pointing at this block until the GameObject is destroyed.
		if (needRemoveFromSlot)
			slot.block = null;
		
		Timing.RunCoroutine(HidingRoutine().CancelWith(gameObject));
	}
	
	IEnumerator<float> HidingRoutine()
	{
		// The shrink must finish before Destroy; CancelWith ends it early if the GameObject goes
		// away first.
		yield return Timing.WaitUntilDone(MinimizingRoutine().CancelWith(gameObject));

		SessionAssistant.main.GetMovementID();
		Destroy(gameObject);
		Debug.LogFormat("Block Destroy, slot {0}", slot != null ? slot.coord.ToString() : "null");
	}
	
	public void Minimize() {
		Timing.RunCoroutine(MinimizingRoutine().CancelWith(gameObject));
	}
	
	IEnumerator<float> MinimizingRoutine() {
		Vector3 startScale = transform.localScale;
		
		float timer = 0;
		while (timer <= 1.0f)
		{
			// A speed of 6 empties the scale in about 1/6 second; Vector3.Lerp clamps the timer
			// past 1, so the last frame lands exactly on zero.
			timer += Time.deltaTime * 6;
			transform.localScale = Vector3.Lerp(startScale, Vector3.zero, timer);
			yield return 0;
		}
	}
	
	protected IEnumerator<float> CheckChipStates()
	{
		while (true)
		{
			// Yielding first makes the check run once per frame, starting with the frame after the
			// coroutine is started.
			yield return 0;
			if (ProfileAssistant.main.DebugMode)
			{
				if (destroingIndicator == null)
				{
					destroingIndicator = ContentAssistant.main.GetItem("DebugDestroying");
				}
				if (destroyableIndicator == null)
				{
					destroyableIndicator = ContentAssistant.main.GetItem("DebugDestroyable");
				}
				
				if (destroingIndicator != null)
				{
					destroingIndicator.transform.parent = transform;
					destroingIndicator.transform.localPosition = new Vector3(-0.03f, -0.25f, 0f);
					destroingIndicator.transform.localScale = new Vector3(0.4f, 0.4f, 1);
					destroingIndicator.SetActive(destroying);
				}

				if (destroyableIndicator != null)
				{
					destroyableIndicator.transform.parent = transform;
					destroyableIndicator.transform.localPosition = new Vector3(0.15f, -0.25f, 0f);
					destroyableIndicator.transform.localScale = new Vector3(0.4f, 0.4f, 1);
					// This indicator is shown when the block is not destroyable.
					destroyableIndicator.SetActive(!Destroyable);
				}
			}
		}
	}
}
