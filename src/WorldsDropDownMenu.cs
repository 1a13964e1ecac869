/*
 * Dropdown that lists worlds and shows the localized name of the chosen one. Options are built
 * once in Awake, one for each world key, in container order. OnEnable selects the current map.
 * Selection changes, app focus and app pause refresh item counters and the caption. Each frame, a
 * press outside the control closes the list.
 */
using System.Linq;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Dropdown))]
public class WorldsDropDownMenu : MonoBehaviour
{
    private TMP_Dropdown menu;

    private void Awake()
    {
        menu = GetComponent<TMP_Dropdown>();
        GlobalItemContainer<int, MapCardData> worlds = ProfileAssistant.main.local_profile.worlds;
        menu.options = worlds.container.Select(
            x =>
                new TMP_Dropdown.OptionData(x.Key.ToString())).ToList();
    }

    private void OnEnable()
    {
        // Option index is map number minus one, so map 1 is option 0.
        menu.value = ProfileAssistant.main.local_profile.CurrentMap - 1;
        menu.onValueChanged.AddListener(OnValueChanged);
        menu.captionText.text = LocalizationAssistant.main["Map" + (menu.value + 1).ToString() + "_MapName"];
    }

    void OnValueChanged(int value)
    {
        ItemCounter.RefreshAll();
        menu.captionText.text = LocalizationAssistant.main["Map" + (menu.value + 1).ToString() + "_MapName"];
    }

    void Refresh()
    {
        ItemCounter.RefreshAll();
        menu.captionText.text = LocalizationAssistant.main["Map" + (menu.value + 1).ToString() + "_MapName"];
    }

    void OnApplicationFocus(bool hasFocus)
    {
        Refresh();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Refresh();
    }

    void Update()
    {

        // On frames without a press this is false, but the inner check needs a press, so nothing
        // closes.
        if (!IsMouseContainedWithinBoxArea())
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                menu.Hide();
            }
        }
    }

    bool IsMouseContainedWithinBoxArea()
    {
        // && binds tighter than ||, so a touch counts only when touch 0 has ended. Other frames
        // return false.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            Vector2 mousePos = ControlAssistant.main.GetVectorFromTouch();
            Rect boxArea = GetComponent<RectTransform>().rect;
            // Flips y to a top-left origin. Example: on a 1920 high screen, y 100 becomes 1820.
            Vector2 convertedPos = GUIUtility.ScreenToGUIPoint(new Vector2(mousePos.x, Screen.height - mousePos.y));


            bool isInX = convertedPos.x > boxArea.x && convertedPos.x < (boxArea.x + boxArea.width);
            bool isInY = convertedPos.y > boxArea.y && convertedPos.y < (boxArea.y + boxArea.height);
            return isInX && isInY;


        }

        return false;
    }




}
