/*
 * Shows the booster won on a level. UpdateContent copies the session's collected booster reward
 * into the AwardItem icon, quantity and localized description, and reruns when an orientation
 * layout becomes visible. OK removes the booster reward map event unless a UI animation is
 * running.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WinAwardBoosterPopup : MonoBehaviour, IOrientationUpdateListener
{
    private RewardBoosterPrefabInfo mBoosterReward;

    public void UpdateContent()
    {
        Transform items = transform.FindDeepChild("AwardItem", false);
        if (!items) { return; }

        mBoosterReward = SessionAssistant.main.collectedBoosterReward;

        Transform panel = items.transform.FindDeepChild("BoosterObject", true);
        Transform icon = items.transform.FindDeepChild("Icon", true);

        icon.GetComponent<Image>().sprite = mBoosterReward.IconSprite;

        Transform text = items.transform.FindDeepChild("Text", true);
        text.GetComponent<TextMeshProUGUI>().text = mBoosterReward.Quantity.ToString();

        Transform textDescription = transform.FindDeepChild("DescriptionText", true);
        // The description key is built from the booster ID, so an ID of hammer gives
        // item_hammer_descriptionwindow.
        textDescription.GetComponent<TextMeshProUGUI>().text = LocalizationAssistant.main["item_" + mBoosterReward.BoosterID + "_descriptionwindow"];

    }

    public void OkButtonPressed()
    {
        DebugHelper.Log(DebugName.SessionAssistant, "CallCommonAwardWindow");
        // The log is written even when the press is then ignored during an animation.
        if (CPanel.uiAnimation > 0) return;

        // Убираем событие
        MapEventAssistant.main.RemoveEvent(MapEventNames.RewardLevelBoosterWindow, true);
    }

    public void OrientationChanged(bool visible)
    {
        if (visible)
        {
            UpdateContent();
        }
    }
}
