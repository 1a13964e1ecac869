/*
 * Fires EveryStepEvent once after each rise in SessionAssistant's swap counter, waiting first
 * until the session reports it can wait. PauseMoving kills this listening coroutine and later
 * starts a fresh one.
 */
using System.Collections.Generic;
using Berry.Utils;
using UnityEngine;
using UnityEngine.Events;
using MEC;

public class SwapListener : MonoBehaviour
{

	public UnityEvent EveryStepEvent;
	public UnityEvent PauseEndedEvent;
	public bool MoveAfterActions;

	bool mInPause;

	CoroutineHandle? mMovingHandle;

	void Start()
	{
		StartSwapListening();
	}

	void StartSwapListening()
	{
		mMovingHandle = Timing.RunCoroutine(MovingRoutine().CancelWith(gameObject));
	}

	IEnumerator<float> MovingRoutine()
	{
		// The baseline is read before the one-second delay, so a swap made during that delay still
		// triggers an event.
		int last_swapEvent = SessionAssistant.main.swapEvent;
		
		yield return Timing.WaitForSeconds(1);
		
		while (true)
		{
			yield return Timing.WaitUntilDone(Utils.WaitForAction(() => SessionAssistant.main.swapEvent > last_swapEvent, 0.1f).CancelWith(gameObject));
			// Several swaps in one wait cycle collapse into a single event, because the baseline
			// jumps to the current counter.
			last_swapEvent = SessionAssistant.main.swapEvent;
			
			yield return Timing.WaitUntilDone(Utils.WaitForAction(SessionAssistant.main.CanIWait, 0.1f).CancelWith(gameObject));
			EveryStepEvent.Invoke();
		}
	}

	public void PauseMoving(bool p)
	{
		// Repeating the current pause state does nothing.
		if (mInPause != p)
		{
			mInPause = p;
			if (mInPause)
				Timing.KillCoroutines(mMovingHandle.Value);
			else
			{
				// Resuming fires PauseEndedEvent and restarts listening with a fresh baseline, so
				// swaps made while paused trigger nothing.
				PauseEndedEvent.Invoke();
				StartSwapListening();
			}
		}
	}
}
