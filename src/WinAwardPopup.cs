/*
 * Shows and closes the level win reward screen. UpdateContent reads the session's building
 * inventory and collected quest reward, shows only the panels and resource rows that have
 * something to show, places a copy of the reward's UI prefab and picks a coin sprite by level
 * stage; it reruns when an orientation layout becomes visible. On OK, the placed reward object
 * goes to a flyer aimed at its building on the map, the camera follows, and map events are swapped
 * so buildings are rechecked afterwards. With no reward object, buildings are rechecked at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WinAwardPopup : MonoBehaviour, IOrientationUpdateListener
{
    public virtual void UpdateContent()
    {
        Transform items = transform.FindDeepChild("Items", false);
        if (!items) { return; }

        Transform goldAndObject = items.FindDeepChild("GoldAndObject", true);
        Transform resources = items.FindDeepChild("Resources", true);

        InventoryContainer ic = SessionAssistant.main.buildingInventory;
        RewardPrefabInfo reward = SessionAssistant.main.collectedReward;

        goldAndObject.gameObject.SetActive(reward != null || ic["seed"] > 0);
        resources.gameObject.SetActive(ic["wood"] > 0 || ic["mana"] > 0 || ic["gem"] > 0);

        // Each child of Resources is named after its inventory key, so a row named Wood reads
        // ic["wood"]; rows with zero are hidden and the rest show the amount.
        foreach (Transform resItem in resources)
        {
            int val = ic[resItem.name.ToLower()];
            resItem.gameObject.SetActive(val > 0);
            if (val > 0)
            {
                TextMeshProUGUI txt = resItem.GetComponentInChildren<TextMeshProUGUI>();
                txt.text = val.ToString();
            }
        }

        Transform questObject = goldAndObject.FindDeepChild("QuestObject", true);
        if (questObject)
        {
            questObject.gameObject.SetActive(reward != null);
            Transform questContainer = questObject.Find("QuestContainer");
            //Создаю обьект награды на панеле и врубаю анимацию показа
            if (questContainer && reward != null)
            {
                // Old children are cleared first so reopening does not stack reward copies; the
                // clone then takes the prefab's scale and zero offsets so it fills QuestContainer.
                foreach (Transform child in questContainer) { GameObject.Destroy(child.gameObject); }
                RectTransform prefab = reward.Prefab.GetComponent<RewardPrefab>().UIPrefab;
                Vector3 defScale = prefab.localScale;
                RectTransform rt = Instantiate(prefab, questContainer);
                rt.localScale = defScale;
                rt.localRotation = Quaternion.identity;
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                RewardAnimator anim = rt.GetComponent<RewardAnimator>();
                if (anim && anim != null)
                {
                    anim.PlayIdleAnimation();
                }
            }
        }

        Transform coins = goldAndObject.FindDeepChild("Coins", true);
        int seedCount = ic["seed"];
        if (coins)
        {
            coins.gameObject.SetActive(seedCount > 0);
            if (seedCount > 0)
            {
                Image coinImage = coins.Find("Image").GetComponent<Image>();
                // The sprite index is the current level's stage capped at 3: stage 2 gives
                // goldStage2 and stage 5 gives goldStage3.
                int spriteId = Mathf.Min(3, ProfileAssistant.main.local_profile.levels[LevelProfile.main.level].Stage);
                Sprite coinSprite = ItemSprites.FindSprite("goldStage" + spriteId);
                if (coinImage && coinSprite) { coinImage.sprite = coinSprite; }

                TextMeshProUGUI txt = coins.GetComponentInChildren<TextMeshProUGUI>();
                if (txt) { txt.text = seedCount.ToString(); }
            }
        }
    }

    /// <summary>
    /// Ignored while a UI animation runs; otherwise the profile gets what the session collected,
    /// and the level list page shows (this popup hides) before the reward is launched.
    /// </summary>
    public void OkButtonPressed()
    {
        if (CPanel.uiAnimation > 0) return;

        SessionAssistant.main.GiveCollectedItems();
        LevelList.ShowPage(false);
        LaunchRewardObject();
    }

    void LaunchRewardObject()
    {
        Transform container = transform.FindDeepChild("QuestContainer", false);

        if (container && container.childCount > 0)
        {
            //Перемещаем обьект
            Transform rewardObj = container.GetChild(0);
            GameObject baseUi = GameObject.FindGameObjectWithTag("BaseUI");
            // Reparenting to the BaseUI object takes the reward out of this popup's hierarchy, so
            // hiding the popup does not hide the flying object.
            rewardObj.parent = baseUi.transform;

            //Обьект к которому будет лететь награда
            RewardPrefabInfo reward = SessionAssistant.main.collectedReward;
            // The target is the scene object whose name equals the reward's Name; the steps below
            // need it to exist and carry a Building component.
            Transform rewardTarget = GameObject.Find(reward.Name).transform;

            //Анимация полета обьекта
            UIToMapFlyer flyer = rewardObj.GetComponent<UIToMapFlyer>();
            flyer.target = rewardTarget;
            flyer.AddLaunchEvent();

            //Обьект на поле и его анимация
            Building building = rewardTarget.GetComponent<Building>();
            building.AddEvent_ShowRewardDialogCloud();
            //Если здание улучшилось и что-то активировало, то не закрывать проходящие события.
            MapEventAssistant.main.RemoveEvent(MapEventNames.PurchaseQuestBuilding, false);

            Transform target = building.transform.FindDeepChild("AnchorCamera", true);
            bool toCustomTarget = target != null;
            // The camera aims at the building's AnchorCamera child when there is one, otherwise at
            // the building itself; toCustomTarget tells GoToTarget which was chosen.
            if (!target)
            {
                target = rewardTarget;
            }
            LevelMap.main.GoToTarget(target, -1, null, toCustomTarget);

            //Убираем этот ивент и запускаем проверку состояния
            MapEventAssistant.main.RemoveEvent(MapEventNames.RewardLevelCommonWindow, true);
            MapEventAssistant.main.AddEvent(MapEventNames.CheckBuildingsState, CheckBuildingsState, 10);
        }
        else
        {
            foreach (Building building in LevelMap.main.mapBuildings)
                building.CheckState();
            MapEventAssistant.main.RemoveEvent(MapEventNames.RewardLevelCommonWindow, true);
        }
    }

    /// <summary>
    /// Rechecks every map building once, then removes its own event so it runs a single time.
    /// </summary>
    private void CheckBuildingsState()
    {
        foreach (Building building in LevelMap.main.mapBuildings)
            building.CheckState();
        MapEventAssistant.main.RemoveEvent(MapEventNames.CheckBuildingsState, true);
    }

    public void OrientationChanged(bool visible)
    {
        if (visible)
        {
            UpdateContent();
        }
    }

}
