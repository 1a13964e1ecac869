/*
 * Adds two popup callbacks for the daily bonus window event when started, and requests all mail
 * each time it is enabled.
 */
using UnityEngine;

public class LevelListUI : MonoBehaviour
{
        void Start()
        {
            MapEventAssistant.main.AddEvent(MapEventNames.DailyBonusWindow, GiftAssistant.TryShowDailyRewardPopup, 0, true);
            MapEventAssistant.main.AddEvent(MapEventNames.DailyBonusWindow, GiftAssistant.TryOpenExtraMovesPopup);
        }

        void OnEnable()
        {
            MailController.main.GetAllRequests();
        }
}
