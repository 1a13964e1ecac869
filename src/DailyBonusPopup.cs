/*
 * Shows the daily streak chest. When enabled, it rebuilds a row of small chests in each
 * orientation layout, finds the chest whose day range holds the current streak day, rolls that
 * chest's rewards and fills the award slots. The first OK press plays the open animation, adds the
 * awards to the profile, advances the streak and saves; a later press closes the popup. The awards
 * array and the mOpened flag carry state between these steps, and orientation changes replay the
 * open animation once the chest is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DailyBonusPopup : MonoBehaviour, IOrientationUpdateListener
{
    /// <summary>
    /// Parallel arrays indexed by layout: BigChestContainers and calendarLabels are indexed with
    /// the same i as SmallChestsContainers, so each must be at least as long.
    /// </summary>
    public Transform[] SmallChestsContainers;
    public Transform[] BigChestContainers;
    public GameObject ChestPlacePrefab;
    public TextMeshProUGUI[] calendarLabels;
    private bool mOpened = false;
    protected InventoryPrefabItemInfo[] awards = null;

    public Transform[] AwardContainers;
    public bool includeInactive = true;

    private void OnEnable()
    {
        // Stored PassedDays counts days already claimed, so adding one gives the day being claimed
        // now, starting at 1.
        int passedDays = ProfileAssistant.main.RealLocalProfile.RecievedDailyBonus.PassedDays + 1;
        mOpened = false;

        for (int i = 0; i < SmallChestsContainers.Length; i++)
        {
            calendarLabels[i].text = passedDays.ToString();

            foreach (Transform child in SmallChestsContainers[i].transform)
            {
                Destroy(child.gameObject);
            }
            int daysFrom = 0;

            foreach (var chest in GiftAssistant.main.DailyChestList)
            {
                GameObject chestUIPlace = Instantiate(ChestPlacePrefab, Vector3.zero, Quaternion.identity, SmallChestsContainers[i]);
                DailyBonusSmallChest smallChest = chestUIPlace.GetComponent<DailyBonusSmallChest>();
                smallChest.DayText.text = LocalizationAssistant.main[chest.ChestLocalization];
                
                GameObject chestPrivate = Instantiate(chest.ChestPrefab, Vector3.zero, Quaternion.identity, smallChest.ChestContainer.transform);

                // daysFrom holds the previous chest's DaysRange, so a chest is today's when
                // passedDays lies in (previous DaysRange, this DaysRange]. With ranges 3, 7 and 14
                // and passedDays 5, the first chest fails 3 >= 5. Then daysFrom becomes 3, and the
                // second chest passes 7 >= 5 and 3 < 5.
                if (chest.DaysRange >= passedDays && daysFrom < passedDays)
                {
                    smallChest.MakeItToday();

                    BigChestContainers[i].FindDeepChild("RedCheast", true).gameObject.GetComponent<Image>().sprite = chest.ChestPrefab.transform.FindDeepChild("Image",true).gameObject.GetComponent<Image>().sprite;
                    BigChestContainers[i].FindDeepChild("RedCheastOpen", true).gameObject.GetComponent<Image>().sprite = chest.ChestPrefab.transform.FindDeepChild("ChestOpen", true).gameObject.GetComponent<Image>().sprite;
                    // Each pass of the outer loop draws again and overwrites awards, so the last
                    // layout's draw is what SetContent shows in every award container and what
                    // OKButtonPressed grants.
                    ChooseGift(chest);
                    SetContent();
                }
                else
                {
                    smallChest.MakeItIdle();
                }

                daysFrom = chest.DaysRange;
            }
        }
    }

    /// <summary>
    /// Draws a random number of distinct gifts from the chest by weight, after dropping booster
    /// gifts the player may not get; the result replaces awards.
    /// </summary>
    private void ChooseGift(DailyBonusChestData chestData)
    {
        int countProbability = 0;
        bool isLifeLimit = false;
        // Random.Range with ints excludes the upper bound, so the +1 makes QFromChestRangeTo
        // reachable: a range of 1 to 3 gives 1, 2 or 3.
        int count = UnityEngine.Random.Range(chestData.QFromChestRangeFrom, chestData.QFromChestRangeTo + 1);

        List<DailyBonusItemData> giftList = new List<DailyBonusItemData>();

        foreach (DailyBonusItemData InfoItem in chestData.GiftList)
        {
            if (InfoItem.GiftInfo.ItemID == "life")
            {
                isLifeLimit = ProfileAssistant.main.local_profile["life"] == ProfileAssistant.main.local_profile.LifeLimit;
            }

            // Unless all boosters are unlocked, a booster gift stays in the pool only when its
            // item is activated and isLifeLimit is false.
            if (!ProfileAssistant.main.UnlockAllBoosters && InfoItem.GiftInfo.ContentName == "UIAwardItemBonus")
            {
                bool isOpened = ProfileAssistant.main.local_profile.inventoryItemsActivator.IsItemActivated(InfoItem.GiftInfo.ItemID);

                if (!isOpened || isLifeLimit)
                continue;
            }

            giftList.Add(InfoItem);
        }

        // countProbability всех NonStartBonus
        List<DailyBonusItemData> awardNonStart = new List<DailyBonusItemData>();

        foreach (DailyBonusItemData InfoItem in giftList)
        {
            countProbability += InfoItem.Probability;
        }

        // Weighted pick without replacement: the chosen gift's weight leaves the total and the
        // gift leaves the list, so no gift repeats. With weights 50, 30 and 20 and roll 60,
        // 60-50=10 is not negative, then 10-30=-20 picks the second gift, and the total drops to
        // 70.
        for (int i = 0; i < count; ++i)
        {
            int roll = UnityEngine.Random.Range(0, countProbability);

            for (int j = 0; j < giftList.Count; ++j)
            {
                roll -= giftList[j].Probability;

                if (roll < 0)
                {
                    awardNonStart.Add(giftList[j]);
                    countProbability -= giftList[j].Probability;
                    giftList.Remove(giftList[j]);
                    break;
                }
            }
        }

        awards = awardNonStart.Select(x => x.GiftInfo).ToArray();
    }



    /// <summary>
    /// The first press opens the chests, grants the awards and advances the streak; a later press
    /// closes the reward popups, but is ignored while a UI animation runs.
    /// </summary>
    public void OKButtonPressed()
    {
        if (!mOpened)
        {
            for (int i = 0; i < SmallChestsContainers.Length; i++)
            {
                var animator = BigChestContainers[i].GetComponent<Animator>();
                animator.SetTrigger("OpenChest");
            }

            mOpened = true;

            foreach (InventoryPrefabItemInfo InfoItem in awards)
            {
                ProfileAssistant.main.local_profile[InfoItem.ItemID] += InfoItem.Count;
            }

            var recievedDailyBonus = ProfileAssistant.main.RealLocalProfile.RecievedDailyBonus;
            recievedDailyBonus.PassedDays++;
            // The streak wraps after 30 claims: a stored 29 becomes 30 and resets to 0, so the
            // next popup shows day 1.
            if (recievedDailyBonus.PassedDays >= 30)
            {
                recievedDailyBonus.PassedDays = 0;
            }
            recievedDailyBonus.FirstGiftTime = TrueTime.NowLocal;
            ProfileAssistant.main.RealLocalProfile.daily_raward = GiftAssistant.NextPeriodStart(TrueTime.NowLocal);

            UserProfileUtils.WriteProfileGiftsOnDevice(true);
        }
        else
        {
            if (CPanel.uiAnimation > 0) return;

            mOpened = false;
            GiftAssistant.CloseRewardPopups(false);
        }
    }

    /// <summary>
    /// Fills each root's award slots in order. i is the next award index; it is shared by all
    /// ItemUIContainers under one root and reset for each root, and each container takes at most
    /// ItemsMax items. With two containers of ItemsMax 2 and three awards, the first gets awards 0
    /// and 1 and the second gets award 2.
    /// </summary>
    public void SetContent()
    {
        if (awards == null) { return; }

        foreach (Transform root in AwardContainers)
        {
            IEnumerable<ItemUIContainer> uiItems = root.GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "awards");

            ItemSprites itemSprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites");
            ItemSprites.ItemSpriteInfo[] sprites = itemSprites.Sprites;
            int i = 0;
            foreach (ItemUIContainer uiItem in uiItems)
            {
                int objCount = uiItem.ItemsMax;
                Transform uiRoot = uiItem.transform;

                if (uiRoot)
                {
                    foreach (Transform child in uiRoot.transform) { Destroy(child.gameObject); }

                    for (int j = i; j < awards.Length && objCount > 0; j++)
                    {
                        InventoryPrefabItemInfo awardItem = awards[j];

                        GameObject prefab = ContentAssistant.main.GetPrefab(awardItem.ContentName);
                        if (prefab)
                        {
                            ++i; --objCount;

                            GameObject obj = GameObject.Instantiate(prefab, uiRoot.transform);
                            Vector3 defScale = obj.transform.localScale;
                            obj.transform.localPosition = Vector3.zero;
                            obj.transform.localScale = defScale;
                            obj.name = awardItem.ItemID;
                            TextMeshProUGUI txt = obj.GetComponentInChildren<TextMeshProUGUI>();
                            if (txt) { txt.text = awardItem.Count.ToString(); }
                            ItemSprites.ItemSpriteInfo spriteInfo = sprites.FirstOrDefault(x => x.ItemID == awardItem.ItemID);
                            if (spriteInfo != null)
                            {
                                Image spriteComponent = obj.transform.FindDeepChild("Icon", true).GetComponent<Image>();
                                spriteComponent.sprite = spriteInfo.SpriteRef;
                            }
                        }
                    }
                }
            }

            foreach (ItemUIContainer uiItem in uiItems) { uiItem.SetItemValues(awards); }
        }
    }

    /// <summary>
    /// When the popup becomes visible again after the chest was opened, the open trigger fires
    /// again on each active big chest, so the shown layout matches the opened state.
    /// </summary>
    public void OrientationChanged(bool visible)
    {
        if(visible)
        if (mOpened)
        {
            for (int i = 0; i < SmallChestsContainers.Length; i++)
            {
                if(BigChestContainers[i].gameObject.activeInHierarchy)
                {
                    var animator = BigChestContainers[i].GetComponent<Animator>();
                    animator.SetTrigger("OpenChest");
                }
            }
            
        }
    }
}
