/*
 * Builds the map achievement page. CreateItems spawns one cell for each world-secondary
 * achievement whose map matches AchievAssistant.main.worldToShow, and OnDisable destroys those
 * cells. The mask helper is switched off while cells are created and on again before each cell
 * gets its achievement. It is switched off again on disable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievMapTypeLogic : AchievBaseTypeLogic
{
    public GameObject SubAchivCellPrefab;
    public Transform cellParent;

    private void Awake()
    {
    }
    
    void OnEnable() {
    }

    void OnDisable() {
        // Only children carrying an AchievMapTypeCell are destroyed, so other content under
        // cellParent stays.
        foreach (Transform child in cellParent)
        {
            if (child.GetComponent<AchievMapTypeCell>() != null)
                Destroy(child.gameObject);
        }

        MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = false;
        
    }
    
    public void CreateItems() {
        
        MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = false;
        
        Dictionary<AchievMapTypeCell, AchievBase> cellAchiev = new Dictionary<AchievMapTypeCell, AchievBase>();
        string mapId = AchievAssistant.main.worldToShow.ToString();
        var achievFilteredList = AchievAssistant.main
            .achievementDict
            .Where(x => x.Value.requirement.globalType == achievGlobalTypes.WorldSecondary &&
                        x.Value.requirement.map == mapId);
        
        foreach (var item in achievFilteredList)
        {
            GameObject obj = Instantiate(SubAchivCellPrefab, Vector3.zero, Quaternion.identity, cellParent);
            RectTransform objRect = obj.GetComponent<RectTransform>();
            obj.transform.localRotation = Quaternion.identity;
            objRect.localScale = Vector3.one;
            AchievMapTypeCell achievCell = obj.GetComponent<AchievMapTypeCell>();
            // Cells are collected first and bound only after all are created and the mask helper
            // is enabled again.
            cellAchiev.Add(achievCell, item.Value);
        }

        MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = true;
        foreach (KeyValuePair<AchievMapTypeCell, AchievBase> kpv in cellAchiev)
        {
            kpv.Key.SetAchievItem(kpv.Value);
        }
    }
}
