/*
 * Animates a TextMeshPro number toward a new total, taking longer for larger changes. Increment
 * and SetValue start or retarget the run, Update advances it each frame, and OnEnable jumps an
 * interrupted run to its end. Whenever no run is active, the label's text is read back as the
 * starting value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class CounterIncrementer : MonoBehaviour {

	public string SoundName;

	public TextMeshProUGUI Label = null;

	public float AnimTime = 1.0f;
	private int mCurrentValue;
	private int mStartValue;
	private int mTargetValue;
	private int mIncrementValue;
	private float mTimeLeft;
	private float mTimeElapsed;

	void Awake () {
		if( Label == null ) {
			Label = GetComponent<TextMeshProUGUI>();
		}
	}

	public void Increment(int val) {
		if( mTimeLeft <= 0 ) {
			int n;
			if ( Label && int.TryParse( Label.text, out n ) ) {
				mStartValue = n;
				mCurrentValue = mStartValue;
			}
			mIncrementValue = val;
			if ( val != 0 ) {
				string sname = !string.IsNullOrEmpty(SoundName) ? SoundName : "Counter";
				AudioAssistant.Shot(sname);
			}
		} else {
			// Mid-run, the part not yet shown is carried over: with start 100, increment 50, shown
			// value 120 and val 10, the new increment is 40 counted from 120, so the run still
			// ends at 160.
			mIncrementValue = mStartValue + mIncrementValue - mCurrentValue + val;
			mStartValue = mCurrentValue;
		}
		// Duration is AnimTime times |increment|/10, clamped to 0.1–1, so a change of 3 takes 0.3
		// AnimTime and a change of 25 takes the full AnimTime.
		mTimeLeft = AnimTime * Mathf.Clamp( Mathf.Abs(mIncrementValue) / 10f, 0.1f, 1.0f);
		mTimeElapsed = 0;
	}

	public void SetValue(int val) {
		if ( mIncrementValue != 0 ) { // in anim process
			int dval = val - mStartValue - mIncrementValue;
			if ( dval != 0) {
				Increment(dval);
			}
		} else {
			int curval;
			if ( Label && int.TryParse( Label.text, out curval ) ) {
				int dval = val - curval;
				if ( dval != 0) {
					Increment(dval);
				}
			}
		}
	}

	/// <summary>
	/// Update does not run while the object is disabled, so a pending run is finished instantly
	/// here.
	/// </summary>
	void OnEnable() {
		if ( mTimeLeft > 0 ) {
			mCurrentValue = mStartValue + mIncrementValue;
			mIncrementValue = 0;
			mTimeElapsed = 0;
			mTimeLeft = 0;
			if ( Label ) {
				Label.text = mCurrentValue.ToString();
			}
		}
	}

	void Update () {
		if( mTimeLeft > 0 ) {
			mTimeLeft = Mathf.Max( 0, mTimeLeft - Time.deltaTime );
			mTimeElapsed += Time.deltaTime;
			int add = Mathf.FloorToInt((AnimTime+mTimeElapsed-mTimeLeft)/(AnimTime+mTimeElapsed) * mIncrementValue);
			mCurrentValue = mStartValue + add;
			if ( mTimeLeft <= 0 ) {
				mCurrentValue = mStartValue + mIncrementValue;
				mIncrementValue = 0;
				mTimeElapsed = 0;
			}

			if ( Label ) {
				Label.text = mCurrentValue.ToString();
			}
		}
	}

	/// <summary>
	/// FindObjectsOfType finds only active FlyerTargets, and each one advances only the first
	/// counter beneath it.
	/// </summary>
	public static void FindAndIncrementCounters(IconFlyer.FlyerType flyerType, int value) {
		IEnumerable<FlyerTarget> flyerTargets = FindObjectsOfType<FlyerTarget>().Where(x => x.flyerType == flyerType);
		foreach (var flyerTarget in flyerTargets) {
			var counter = flyerTarget.GetComponentInChildren<CounterIncrementer>();
			if (counter) {
				counter.Increment(value);
			}
		}
	}
}
