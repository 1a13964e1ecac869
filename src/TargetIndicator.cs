/*
 * Polls a child label every tenth frame and treats a value of zero or less as a met target. When
 * that happens it swaps the label for a completed image. Init resets the state. Completion plays a
 * sound only if the session's event count has changed since Init or the last sound, so a target
 * already met at Init completes silently.
 */
using UnityEngine;

public class TargetIndicator : MonoBehaviour
{
    public GameObject ImageCompleted;

    public Animation IconFinalAnim;

    public bool Completed { get { return _completed; } }
    protected bool _completed;
    public bool NeedUpdate = true;

    protected DinaLabel _targetLabel;

    /// <summary>
    /// The session event count seen at Init or at the last sound; it gates the completion sound.
    /// </summary>
    protected int mLastEventCounter;

    void Start()
    {
        _targetLabel = gameObject.GetComponentInChildren<DinaLabel>();
    }

    public virtual void Init()
    {
        mLastEventCounter = SessionAssistant.main.eventCount;
        _completed = false;
        ImageCompleted.SetActive(false);

        if (_targetLabel)
        {
            _targetLabel.gameObject.SetActive(true);
            _targetLabel.UpdateLabel();
        }

        UpdateContent();
    }

    void Update()
    {
        // Checks only once every ten frames.
        if (NeedUpdate && Time.frameCount% 10 == 0)
            UpdateContent();
    }

    void UpdateContent()
    {

        if(_targetLabel == null)
            return;

        if(!_completed)
        {
            // Gets the label's current text by calling the word function chosen by the label's
            // first mask value.
            string txtLabelScore = DinaLabel.words[_targetLabel.masks[0].value]();
            int curScore;

            if (int.TryParse(txtLabelScore, out curScore) )
            {
                if(curScore <= 0)
                {
                    _completed = true;
                    ImageCompleted.SetActive(true);
                    _targetLabel.gameObject.SetActive(false);

                    if (mLastEventCounter != SessionAssistant.main.eventCount)
                    {
                        mLastEventCounter = SessionAssistant.main.eventCount;
                        DebugHelper.Log(DebugName.Sound,"TargetIndicator Complete Sound");
                        AudioAssistant.Shot("TargetComplete");
                        if (IconFinalAnim)
                            IconFinalAnim.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lets other code check at once instead of waiting for the next tenth frame.
    /// </summary>
    public void ForceUpdate()
    {
        UpdateContent();
    }
}
