/*
 * Pops up a random praise text, with colours, an animation and a sound, when one swap leads to
 * more than three matches. OnEnable records the session's swap and match counters and starts
 * PlayRoutine. PlayRoutine waits for each new swap, moves the match baseline there, lets the field
 * settle, then compares the matches made since. TextPlayRoutine places, styles and plays the text
 * and hides it again. CheckComboMultiplier reads and writes the same baselines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Berry.Utils;
using MEC;
using TMPro;
using System;

public class ComboFeedback : MonoBehaviour
{
	[Serializable]
	public class Feedback
	{
		public Color vertexColor;
		public Color gradientColor1;
		public Color gradientColor2;

		public string stringId = string.Empty;
		public string text = string.Empty;
		public string audioClipName = string.Empty;
	}

	private TextMeshProUGUI mText;
	private Animation mAnim;
	/// <summary>
	/// Swap count last recorded by CheckComboMultiplier.
	/// </summary>
	private int mLastSwap;
	/// <summary>
	/// Match count at the start of the current swap; PlayRoutine and CheckComboMultiplier both read
	/// and reset it.
	/// </summary>
	private int mLastMatchCount;
	private int mComboStep;

	private bool mListening;

	/// <summary>
	/// Values below three all count as 1, for example mComboStep 2 gives 1 and 5 gives 5.
	/// </summary>
	public int ComboStep
	{
		get 
		{ 
			if(mComboStep >= 3)
				return mComboStep;
			return 1;
		}
	}

	private void Awake()
	{
		mAnim = GetComponent<Animation>();
		mText = transform.GetComponentInChildren<TextMeshProUGUI>(true);
	}

	private void OnEnable()
	{
		// Baselines are taken before PlayRoutine starts, so matches made earlier don't count.
		mLastSwap = SessionAssistant.main.swapEvent;
		mLastMatchCount = SessionAssistant.main.matchCount;
		//hide combo
		mText.gameObject.SetActive(false);
		StartCoroutine(PlayRoutine());
	}

	public void HideComboFeedback()
	{
		if(mText)
        {
			mText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The first call after a new swap records that swap and returns 1. Later calls return the
	/// matches since the baseline minus one, at least 1; for example 5 matches give 4 and 1 match
	/// gives 1.
	/// </summary>
	public int CheckComboMultiplier()
	{
		if(mLastSwap < SessionAssistant.main.swapEvent)
		{
			mLastSwap = SessionAssistant.main.swapEvent;
			return 1;
		}
		mComboStep = SessionAssistant.main.matchCount - mLastMatchCount;
		return Mathf.Max(mComboStep - 1, 1);
	}

	IEnumerator PlayRoutine()
	{
		int last_swap = SessionAssistant.main.swapEvent;
		mLastMatchCount = SessionAssistant.main.matchCount;
		while (true)
		{
			// More than three matches since the baseline trigger praise; on the first pass the
			// baseline was just taken, so nothing fires.
			if (SessionAssistant.main.matchCount - mLastMatchCount > 3)
            {
				StartCoroutine(TextPlayRoutine());
			}
			while (SessionAssistant.main.swapEvent <= last_swap)
			{
				yield return 0;
			}
			// The baseline moves to the swap, then the loop waits one frame and on Utils.WaitFor
			// before it checks the matches that swap produced.
			mLastMatchCount = SessionAssistant.main.matchCount;
			last_swap = SessionAssistant.main.swapEvent;
			yield return 0;
			yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 0.5f));
		}
	}
	IEnumerator TextPlayRoutine()
    {
		// No praise once the level target is reached.
		if (SessionAssistant.main.reachedTheTarget) 
		{
			yield break;
		}
        // Converts the board's world position into a screen point so the text appears over the
        // field.
        transform.position =SessionAssistant.main.FieldCamera.WorldToScreenPoint(Slot.folder.position);
		ComboFeedback.Feedback feedback = Utils.GetRandom(ProjectParameters.main.feedbacks);
		mText.gameObject.SetActive(true);
		mText.text = LocalizationAssistant.main[feedback.text];
		mText.color = feedback.vertexColor;
		// The top corners take the first gradient colour and the bottom corners the second.
		mText.colorGradient = new VertexGradient(feedback.gradientColor1, feedback.gradientColor1, feedback.gradientColor2, feedback.gradientColor2);
		mAnim.Play();
		// The clip name is looked up in the localization table, so each language can map its own
		// sound.
		AudioAssistant.Shot(LocalizationAssistant.main[feedback.audioClipName]);

		// The text hides early if the target is reached mid-animation.
		while (mAnim.isPlaying && !SessionAssistant.main.reachedTheTarget)
		{
			yield return 0;
		}
		//hide combo
		mText.gameObject.SetActive(false);
	}
	IEnumerator PlayRoutineOld()
	{
		mListening = true;
		mText.gameObject.SetActive(false);
		while (true)
		{
			if (Chip.busyList.Count == 0 && SessionAssistant.main.swapEvent <= mLastSwap)
			{
				yield return StartCoroutine(Utils.WaitFor(SessionAssistant.main.CanIWait, 1.5f));
			}

			if (Chip.busyList.Count == 0 || SessionAssistant.main.swapEvent > mLastSwap)
			{
				if (mComboStep >= 4)
				{
					ComboFeedback.Feedback feedback = Utils.GetRandom(ProjectParameters.main.feedbacks);
					mText.gameObject.SetActive(true);
					mText.text = LocalizationAssistant.main[feedback.text];
					mAnim.Play();
					AudioAssistant.Shot(LocalizationAssistant.main[feedback.audioClipName]);

					while (mAnim.isPlaying)
					{
						yield return 0;
					}
					//hide combo
					mText.gameObject.SetActive(false);
				}

				break;
			}

			yield return 0;
		}

		mLastMatchCount = SessionAssistant.main.matchCount;
		mLastSwap = SessionAssistant.main.swapEvent;
		mListening = false;
	}
}
