/*
 * Variant of TargetIndicator that compares a target score from its label with the session score.
 * It polls every frame.
 */
using UnityEngine;

public class TargetScoreIndicator : TargetIndicator
{
   

    /// <summary>
    /// Unlike the base Init, it neither updates the label nor checks for completion at once.
    /// </summary>
    public override void Init()
    {
        mLastEventCounter = SessionAssistant.main.eventCount;
        _completed = false;
        ImageCompleted.SetActive(false);

        if (_targetLabel)
        {
            _targetLabel.gameObject.SetActive(true);
        }
        
    }

    void Update()
    {
        if (!_completed)
        {
            string txtLabelScore = DinaLabel.words[_targetLabel.masks[0].value]();
            int targetScore;

            if (int.TryParse(txtLabelScore, out targetScore))
            {
                // Example: target 5000 and score 5200 give -200, which completes the target.
                int scoreLeft = targetScore - SessionAssistant.main.score;
                if (scoreLeft <= 0)
                {
                    _completed = true;
                    ImageCompleted.SetActive(true);
                    _targetLabel.gameObject.SetActive(false);

                    // The same event count gate as the base: no sound unless the event count
                    // changed since Init.
                    if (mLastEventCounter != SessionAssistant.main.eventCount)
                    {
                        mLastEventCounter = SessionAssistant.main.eventCount;
                        DebugHelper.Log(DebugName.LevelTargets, "Target Score Complete Sound");
                        AudioAssistant.Shot("TargetComplete");
                    }
                }
            }
        }
    }
}
