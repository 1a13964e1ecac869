/*
 * Shows the popup that starts an altar level. When enabled on the level map, it passes the first
 * stage's loading tutorial name to the loading screen. SetBuilding fills the popup from the
 * building: image, title, description, a red-chest or quest award, and the reward and price slots.
 * The slots are existing ItemInfoSetter children that are switched on by item ID rather than
 * created. StartLevel tags the level profile as an altar level for this building before starting
 * it. ClosePage returns to the previous page and has the building reappear once the UI animation
 * ends.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class AltarPlayLevelPopup : MonoBehaviour, IOrientationUpdateListener
{
    private AltarBuilding mBuilding;

    private int mLevelToPlay;

    private void OnEnable()
    {
        if(LevelMap.main != null)
        {
            // The level entry is looked up by LevelProfile.main.level. The tutorial name is
            // written only when non-empty, so otherwise the loading screen keeps its earlier name.
            LevelProfile firstLevelProfile = Level.all[LevelProfile.main.level].FirstStageProfile;
            LoadingScreen loadingScreen = SessionAssistant.main.BaseUI.GetComponentInChildren<LoadingScreen>(true);
            if (!string.IsNullOrEmpty(firstLevelProfile.loadingTutorialName))
                loadingScreen.TutorialName = firstLevelProfile.loadingTutorialName;
        }

    }

    public void SetBuilding(AltarBuilding building)
    {
        if (building == null)
        {
            return;
        }

        mBuilding = building;

        //fill image
        Transform imageParent = transform.FindDeepChild("ImageParent");
        if (imageParent)
        {
            // Old images are cleared first, so repeated calls from orientation changes don't stack
            // copies. Rotation and position are reset to the parent's, and the instantiated scale
            // is kept.
            foreach (Transform child in imageParent)
            {
                Destroy(child.gameObject);
            }
            if (mBuilding.PopupImage)
            {
                var instance = Instantiate(mBuilding.PopupImage, imageParent);
                var scale = instance.transform.localScale;
                instance.transform.localRotation = Quaternion.identity;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = scale;
            }
        }



        //fill text
        Transform description = transform.FindDeepChild("DescriptionText");
        if (description)
        {
            TextMeshProUGUI tmpText = description.GetComponent<TextMeshProUGUI>();
            if (tmpText)
            {
                tmpText.text = mBuilding.PopupDescription.GetText();
            }
        }

        //fill title
        description = transform.FindDeepChild("TitleText");
        if (description)
        {
            TextMeshProUGUI tmpText = description.GetComponent<TextMeshProUGUI>();
            if (tmpText)
            {
                tmpText.text = mBuilding.PopupTitle.GetText();
            }
        }

        Transform awardObj = transform.FindDeepChild("Award");
        // An "Award" child must exist, because awardObj is used without a check.
        Transform chest = awardObj.FindDeepChild("AwardRedChest", true);
        if (chest)
        {
            // The red chest shows only when there is no quest reward and the quest award only when
            // there is one, so exactly one of the two is active.
            chest.gameObject.SetActive(mBuilding.QuestRewardForPopup == null);
        }

        Transform quest = awardObj.FindDeepChild("AwardQuest", true);
        if (quest)
        {
            quest.gameObject.SetActive(mBuilding.QuestRewardForPopup != null);
            if (mBuilding.QuestRewardForPopup != null)
            {
                Transform imageParentForQuestItem = quest.Find("PrefabContainer");
                if (imageParentForQuestItem)
                {
                    foreach (Transform child in imageParentForQuestItem)
                    {
                        Destroy(child.gameObject);
                    }
                    GameObject item = Instantiate(mBuilding.QuestRewardForPopup, imageParentForQuestItem);
                    RectTransform itemRect = item.GetComponent<RectTransform>();
                    Vector3 scale = itemRect.localScale;
                    itemRect.localRotation = Quaternion.identity;
                    itemRect.localPosition = Vector3.zero;
                    itemRect.localScale = scale;
                    // A zero sizeDelta makes the rect exactly as large as the area between its
                    // anchors.
                    itemRect.sizeDelta = Vector2.zero;
                }
            }
        }

        Transform container = transform.FindDeepChild("AwardContainer");
        //if container exist, fill it
        if (container)
        {
            // A "Title" direct child is required. It is shown only when there are reward items.
            Transform title = container.Find("Title");
            title.gameObject.SetActive(mBuilding.RewardItems.Length>0);
            // Every slot is hidden first, then each reward turns on the first slot whose
            // ItemInfo.ItemID matches and writes its count there. Rewards with no matching slot
            // are not shown. If an ID appears twice, the same slot shows the later count.
            var items = container.GetComponentsInChildren<ItemInfoSetter>(true);
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
            foreach (var item in mBuilding.RewardItems)
            {
                var reward = System.Linq.Enumerable.FirstOrDefault(items, x=>x.ItemInfo.ItemID == item.ItemID);
                if (reward)
                {
                    reward.gameObject.SetActive(true);
                    TextMeshProUGUI label = reward.GetComponentInChildren<TextMeshProUGUI>();
                    if (label)
                    {
                        label.text = item.Count.ToString();
                    }
                }
            }
        }

        // Same slot scheme as the award container, applied to the price items.
        Transform priceContainer = transform.FindDeepChild("PriceContainer");
        if (priceContainer)
        {
            Transform title = priceContainer.Find("Title");
            title.gameObject.SetActive(mBuilding.PriceItems.Length > 0);
            var items = priceContainer.GetComponentsInChildren<ItemInfoSetter>(true);
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }

            foreach (var item in mBuilding.PriceItems)
            {
                var reward = System.Linq.Enumerable.FirstOrDefault(items, x => x.ItemInfo.ItemID == item.ItemID);
                if (reward)
                {
                    reward.gameObject.SetActive(true);
                    TextMeshProUGUI label = reward.GetComponentInChildren<TextMeshProUGUI>();

                    if (label)
                    {
                        label.text = item.Count.ToString();
                    }
                }
            }
        }
    }


    /// <summary>
    /// Does nothing without a building. The level type and the building's GameObject name are
    /// stored before FieldAssistant starts the level, so the level knows it came from this altar.
    /// </summary>
    public void StartLevel()
    {
        if (!mBuilding)
        {
            return;
        }
        LevelProfile.main.LevelType = LevelMapType.Altar;
        LevelProfile.main.AltarBuildingName = mBuilding.name;

        FieldAssistant.main.StartLevel();
    }

    /// <summary>
    /// Ignored during UI animation. The building is passed in as an argument, so the coroutine
    /// keeps its own reference to it.
    /// </summary>
    public void ClosePage()
    {
        if (CPanel.uiAnimation == 0)
        {
            SUBoosterButton.Reset();
            UIAssistant.main.ShowPreviousPage();
            MEC.Timing.RunCoroutine(ClosePopupCoroutine(mBuilding));
        }
    }
    /// <summary>
    /// Waits until the page transition's animation count reaches zero before the building shows
    /// again.
    /// </summary>
    private IEnumerator<float> ClosePopupCoroutine(AltarBuilding building)
    {
        while (CPanel.uiAnimation > 0)
            yield return 0;
        building.ShowOnPopupClose();
    }

    /// <summary>
    /// Rebuilds the contents when the popup becomes visible after an orientation change.
    /// </summary>
    public void OrientationChanged(bool visible)
    {
        if (visible)
        {
            SetBuilding(mBuilding);
        }
    }
}
