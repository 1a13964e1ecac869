using UnityEngine;

public class LevelListUI : MonoBehaviour
{
        void Start()
        {
        }

        void OnEnable()
        {
            MailController.main.GetAllRequests();
        }
}
