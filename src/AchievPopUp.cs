/*
 * A popup listing local achievements. On enable it builds one AchieveCommonTypeCell for each
 * achievement with global type Local, and marks the jumping cup as shown and saved. On disable it
 * destroys those cells. The mask helper stays off while cells are built and is enabled after they
 * are bound. CallMapAchievsWin points AchievAssistant at the current map and opens the world
 * primary achievements page.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievPopUp : MonoBehaviour
{
    public Transform ScrollArea;
    public GameObject AchivCellPrefab;
    
    public GameObject maskHelper;

    void OnEnable()
    {
        maskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = false;
        CreateItems();
        
        AchievAssistant.main.jumpingCupShowed = true;
        AchievAssistant.main.jumpingCupNeedToShow = false;
        AchievAssistant.main.SaveToDevice();
    }

    void OnDisable() {
        foreach (Transform child in ScrollArea)
        {
            if (child.GetComponent<AchieveCommonTypeCell>() != null)
                Destroy(child.gameObject);
        }

        maskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = false;
    }

    private void CreateItems() {
        Dictionary<AchieveCommonTypeCell, AchievBase> cellAchiev = new Dictionary<AchieveCommonTypeCell, AchievBase>();
        var achievFilteredList = AchievAssistant.main
            .achievementDict
            .Where(x => x.Value.requirement.globalType == achievGlobalTypes.Local);
        foreach (var item in achievFilteredList)
        {
            GameObject obj = Instantiate(AchivCellPrefab, Vector3.zero, Quaternion.identity, ScrollArea);
            RectTransform objRect = obj.GetComponent<RectTransform>();
            obj.transform.localRotation = Quaternion.identity;
            objRect.localScale = Vector3.one;
            AchieveCommonTypeCell achievCell = obj.GetComponent<AchieveCommonTypeCell>();
            cellAchiev.Add(achievCell, item.Value);
            // Cells are kept inactive until every one exists, then activated and bound one by one.
            obj.SetActive(false);
        }

        foreach (KeyValuePair<AchieveCommonTypeCell, AchievBase> kpv in cellAchiev)
        {
            // Activation comes before SetAchievItem, whose refresh may also move a claimable cell
            // to the top.
            kpv.Key.gameObject.SetActive(true);
            kpv.Key.SetAchievItem(kpv.Value);
        }
        maskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = true;
    }

    public void CallMapAchievsWin() {
        AchievAssistant.main.worldToShow = ProfileAssistant.main.local_profile.CurrentMap;
        UIAssistant.main.ShowPage("WorldPrimaryAchievements");
    }
    
}
