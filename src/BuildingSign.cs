/*
 * Shows a red or green sign over a building, loading the sign animator lazily and placing it at
 * this object's origin. Show triggers the Show animation and sets the sprite, while Hide triggers
 * the Hide animation only from Idle. ChangeSign hides the sign, waits one second and then shows
 * the new type. CurrentType tracks what is displayed, with None meaning no sign.
 */
using UnityEngine;
using System.Collections;

public class BuildingSign : MonoBehaviour {
    //*** Field ***////
    private Animator mAnimator;
    private SignSprite mSignSprite;
	
    //*** Properties ***//
    public enum SignType {
        None,
        Red,
        Green
    }

    public SignType CurrentType { get; set; }

    /// <summary>
    /// Loaded from ContentAssistant on first access; if nothing comes back, the load is tried again
    /// on the next access.
    /// </summary>
    Animator animator {
        get {
            if (!mAnimator) {
                mAnimator = ContentAssistant.main.GetItem<Animator>("Sign");
                if (mAnimator) {
                    mAnimator.transform.parent = transform;
                    mAnimator.transform.localPosition = Vector3.zero;
                }
            }
            return mAnimator;
        }
    }

    SignSprite signSprite {
        get {
            // SignSprite is searched for among the children only once the loaded sign exists as
            // one of them.
            if (animator && mSignSprite == null) {
                mSignSprite = GetComponentInChildren<SignSprite>();
            }
            return mSignSprite;
        }
    }
	
    //*** Methods ***//
    public void Show(SignType type) {
        // An unchanged type does nothing. The Show trigger is skipped while the sign is already in
        // Show or Idle, but the sprite is still updated.
        if (CurrentType != type) {
            CurrentType = type;
            var currentState = animator.GetCurrentAnimatorStateInfo(0);
            if (!currentState.IsName("Show") && !currentState.IsName("Idle"))
                animator.SetTrigger("Show");
            SetImage(type);
        }
    }

    public void Hide(SignType type) {
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        // Outside Idle the call has no effect, and CurrentType keeps its old value.
        if (currentState.IsName("Idle")) {
            CurrentType = type;
            animator.SetTrigger("Hide");
        }
    }

    public void ChangeSign(SignType type) {
        if (CurrentType == SignType.None)
            Show(type);
        else if (CurrentType != type) {
            StartCoroutine(ChangeSignCoroutine(type));
        }
    }

    IEnumerator ChangeSignCoroutine(SignType type) {
        Hide(type);

        // The one-second wait gives the Hide animation time to play.
        yield return new WaitForSeconds(1f);
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        Debug.Log("Current Animator State Show? " + currentState.IsName("Show"));
        Debug.Log("Current Animator State Idle? " + currentState.IsName("Idle"));
        Debug.Log("Current Animator State Hide? " + currentState.IsName("Hide"));

        // Hide may already have stored the new type, which would make Show skip, so clearing to
        // None makes Show always apply it.
        CurrentType = SignType.None;
        Show(type);
    }

    void SetImage(SignType type) {
        if (signSprite) {
            signSprite.SetImage(type);
        }
    }

}
