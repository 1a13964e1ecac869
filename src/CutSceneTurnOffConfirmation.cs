/*
 * Asks before skipping a cutscene: OnEnable saves the cutscene's clickable state and forces it on
 * so the dialog works; Cancel restores it, while OK leaves it on.
 */
using UnityEngine;

public class CutSceneTurnOffConfirmation : MonoBehaviour {
    bool mUIStatusBeforeQuestion;

    private void OnEnable()
    {
        mUIStatusBeforeQuestion = CutScene.main.GetUIClickable();
        CutScene.main.UIClickable(true);
    }

    public void OkButtonClicked()
    {
        UIAssistant.main.RealSwitchLevelTutorialShowing(false);
        UIAssistant.main.ShowPreviousPage();
    }

    public void CancelButtonClicked()
    {
        UIAssistant.main.ShowPreviousPage();
        CutScene.main.UIClickable(mUIStatusBeforeQuestion);
    }
}
