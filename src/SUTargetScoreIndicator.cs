/*
 * Hides the child text label once its text reads as a whole number of zero or less.
 */
using UnityEngine;
using TMPro;

public class SUTargetScoreIndicator : MonoBehaviour
{
    private TextMeshProUGUI _targetLabel;

    void Start()
    {
        _targetLabel = gameObject.GetComponentInChildren<TextMeshProUGUI>();
    }

    void Update()
    {
        var txtLabelScore = _targetLabel.text;
        int curScore;

        // Text that is not an integer leaves the label as it is.
        if (int.TryParse(txtLabelScore, out curScore))
        {
            if (curScore <= 0)
                _targetLabel.gameObject.SetActive(false);
        }
    }
}
