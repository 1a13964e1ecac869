using UnityEngine;

public class LevelListUI : MonoBehaviour
{
        void Start()
        {
            MapEventAssistant.main.AddEvent(MapEventNames.DailyBonusWindow, GiftAssistant.TryShowDailyRewardPopup, 0, true);
        }

        void OnEnable()
        {
            MailController.main.GetAllRequests();
        }
}
