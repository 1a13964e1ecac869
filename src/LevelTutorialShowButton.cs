/*
 * Wires a button that asks UIAssistant to turn level tutorials off when clicked; the listener is
 * added on enable and removed on disable, so clicks reach it only while the object is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTutorialShowButton : MonoBehaviour
{
    public Button LevTutorButton;

    private void OnEnable()
    {
        UpdateUIElements();
    }

    private void OnDisable()
    {
  
        if (LevTutorButton)
        {
            LevTutorButton.onClick.RemoveListener(this.TurnOffLevelTutor);
        }
    }

    private void UpdateUIElements()
    {
     
        if (LevTutorButton)
        {
            LevTutorButton.onClick.AddListener(this.TurnOffLevelTutor);
        }
    }

    public void TurnOffLevelTutor()
    {
        UIAssistant.main.SwitchLevelTutorialShowingWithQuestion(false);
    }
}
