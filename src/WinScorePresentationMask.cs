/*
 * Shows its children only when the session score compares as mustBe says against the top
 * leaderboard row, whose score it also copies into BestScoreLabel. Start subscribes to
 * ItemCounter.refresh and registers with the leaderboard, and OnDestroy undoes both. Each enable
 * hides the children until the next Refresh.
 */
using TMPro;
using UnityEngine;

public class WinScorePresentationMask : MonoBehaviour
{
    int score;
    public enum ComparisonOperator { Less, Greater, Equal, EqualLess, EqualGreater };

    int bestScore = 1;

    public ComparisonOperator mustBe;
    public LeaderBoard leaderBoard;
    public TextMeshProUGUI BestScoreLabel;

    public string FirstParamReadOnly = "Score";
    public string SecondParamReadOnly = "BestScoreLeaderboard";

    void Start()
    {
        ItemCounter.refresh += Refresh;
        leaderBoard.objectsToRefresh.Add(this);
    }

    void OnEnable()
    {
        foreach (Transform a in transform)
        {
            a.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        ItemCounter.refresh -= Refresh;
        leaderBoard.objectsToRefresh.Remove(this);
    }

    public void Refresh()
    {
        bool v = false;
        score = SessionAssistant.main.score;
        // With no leaderboard rows nothing changes, so the children keep their current visibility.
        if (leaderBoard != null && leaderBoard.realLeaderObjItems.Count > 0)
        {
            // The best score is read back from the row's label text, so that text must parse as an
            // integer.
            string val = leaderBoard.realLeaderObjItems[0].scoreLabel.text;
            BestScoreLabel.text = val;
            this.bestScore = int.Parse(val);

            // E.g. EqualGreater with a score of 1200 and a best of 1000 shows the children.
            switch (mustBe)
            {
                case ComparisonOperator.Less:
                    v = score < this.bestScore;
                    break;
                case ComparisonOperator.Greater:
                    v = score > this.bestScore;
                    break;
                case ComparisonOperator.EqualLess:
                    v = score <= this.bestScore;
                    break;
                case ComparisonOperator.EqualGreater:
                    v = score >= this.bestScore;
                    break;
                case ComparisonOperator.Equal:
                    v = score == this.bestScore;
                    break;
            }

            SetVisible(v);
        }
    }

    void SetVisible(bool v)
    {
        foreach (Transform a in transform)
        {
            a.gameObject.SetActive(v);
        }
    }
}
