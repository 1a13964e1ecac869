/*
 * Plays the board's no-moves and shuffle notices on a legacy Animation, first moving the notice to
 * the screen point of the slot root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShuffleText : MonoBehaviour {
	private Animation mAnim;

	void Awake () {
		mAnim = GetComponent< Animation >();
	}

	public void ShowNoMovesAndShuffle() {
		transform.position = SessionAssistant.main.FieldCamera.WorldToScreenPoint(Slot.folder.position);
		mAnim.Play( "NoMoves" );
		// PlayQueued starts Shuffle only after NoMoves has finished.
		mAnim.PlayQueued("Shuffle");
	}

	/// <summary>
	/// Yields once per frame until the animation stops, so the caller can wait for the notice to
	/// end.
	/// </summary>
	public IEnumerator< float > ShowNoMovesCoroutine() {
		transform.position = SessionAssistant.main.FieldCamera.WorldToScreenPoint(Slot.folder.position);
		mAnim.Play( "NoMoves" );
		while( mAnim.isPlaying ) {
			yield return 0f;
		}
	}

	public void ShowShuffle() {
		transform.position = SessionAssistant.main.FieldCamera.WorldToScreenPoint(Slot.folder.position);
		mAnim.Play( "Shuffle" );
	}
}
