/*
 * A start-level booster's icon in the level popup: a click picks the booster for the next level or
 * puts it back; bag holds the ids of the boosters chosen for the next level, which are taken from
 * the profile when it starts. A booster the profile holds none of can't be picked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SUBoosterButton : MonoBehaviour
{
    public static List<string> bag = new List<string>();

    public string boosterItemId;
    /// <summary>
    /// The booster's picture: the icon's, and the reward's that the booster tutorial's level gives.
    /// </summary>
    public Sprite visualPartIcon;
    [HideInInspector]
    public SUBoosterList boosterList;
    /// <summary>
    /// The booster tutorial gave this one: the icon is marked free.
    /// </summary>
    [HideInInspector]
    public bool FreeBooster;

    /// <summary>
    /// No booster is chosen any more.
    /// </summary>
    public static void Reset()
    {
        bag.Clear();
    }

    /// <summary>
    /// The list has made the icon and linked it: the icon joins the list's icons and shows its
    /// state.
    /// </summary>
    public void DefferedAwake()
    {
        boosterList.boosterRealObjList.Add(gameObject);
        SetActivity();
        ShowingLogic();
        RefreshFreeSUBooster();
    }

    /// <summary>
    /// The icon can be clicked while the profile holds one of the booster; one it holds none of
    /// leaves the bag.
    /// </summary>
    public void SetActivity()
    {
        bool active = ProfileAssistant.main.local_profile[boosterItemId] > 0;
        GetComponent<Button>().interactable = active;
        if (!active)
            bag.Remove(boosterItemId);
    }

    /// <summary>
    /// The icon shows the booster's count in the profile and whether it is picked.
    /// </summary>
    public void ShowingLogic()
    {
        transform.Find("Count").GetComponent<TextMeshProUGUI>().text = ProfileAssistant.main.local_profile[boosterItemId].ToString();
        transform.Find("Chosen").gameObject.SetActive(bag.Contains(boosterItemId));
    }

    public void RefreshFreeSUBooster()
    {
        transform.Find("Free").gameObject.SetActive(FreeBooster);
    }

    /// <summary>
    /// The icon's click: the booster is picked for the next level, or put back.
    /// </summary>
    public void OnClick()
    {
        if (!bag.Remove(boosterItemId))
            bag.Add(boosterItemId);
        ShowingLogic();
    }
}
