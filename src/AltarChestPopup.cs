/*
 * Shows the chest popup for an altar building and runs its purchase flow. SetBuilding stores the
 * building, builds one item per reward in the "resources" and "awards" containers, and colours the
 * price label by affordability. Purchase either pays the price items from the local profile and
 * opens the chest, or pulses the price and opens the coin-buying page. OKButtonPressed flies the
 * reward icons to their targets and leaves the page; ClosePopup leaves without them. Both of
 * these, and the failed-purchase branch, do nothing while CPanel.uiAnimation is nonzero, and
 * orientation changes rebuild the contents from the stored building.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AltarChestPopup : MonoBehaviour, IOrientationUpdateListener
{
    public GameObject ItemPrefab;
    /// <summary>
    /// Building whose rewards and price are shown. SetBuilding sets it, ClosePopup and
    /// OKButtonPressed clear it, and Purchase returns early while it is unset.
    /// </summary>
    private AltarBuilding mBuilding;




    public AltarChestPopup()
    {
    }

    /// <summary>
    /// A null argument returns before anything changes. After a close, OrientationChanged passes
    /// the cleared field here and the popup is left as it was.
    /// </summary>
    public void SetBuilding(AltarBuilding building)
    {
        if(building == null)
        {
            return;
        }

        mBuilding = building;


        // Passing true includes inactive containers, so hidden ones are filled as well. Where is
        // lazy, so FillContainer and the loop below each repeat the child search. FillContainer
        // reads mBuilding, so the assignment above must come first.
        IEnumerable<ItemUIContainer> resourceContainers = GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "resources");
        FillContainer(resourceContainers);
        foreach(var itemContainer in resourceContainers)
        {
            itemContainer.SetItemValues(mBuilding.RewardItems);
        }
        var awardContainers = GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "awards");
        FillContainer(awardContainers);
        foreach (var itemContainer in awardContainers)
        {
            itemContainer.SetItemValues(mBuilding.RewardItems);
        }

        Transform priceText = transform.FindDeepChild("PriceText");
        if(priceText)
        {
            TextMeshProUGUI label = priceText.GetComponent<TextMeshProUGUI>();
            // Only the first price item's count is shown. With no price items the text keeps its
            // old value, but the colour is still set.
            if(mBuilding.PriceItems.Length > 0)
            {
                InventoryItemInfo info = mBuilding.PriceItems[0];
                label.text = info.Count.ToString();
            }
            if(!mBuilding.IsEnoughResources)
            {
                label.color = Color.red;
            }
            else
            {
                label.color = Color.yellow;
            }

        }



    }

    /// <summary>
    /// For each container, removes the old children and then adds one ItemPrefab copy per reward
    /// item. The whole step is skipped when ItemPrefab is unassigned. Destroy only takes effect at
    /// the end of the frame, so the old children are still present during this call.
    /// </summary>
    private void FillContainer(IEnumerable<ItemUIContainer> container)
    {
        var itemSprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;
        foreach(var itemContainer in container)
        {
            Transform grid = itemContainer.transform;
            if (ItemPrefab && grid)
            {
                foreach (Transform child in grid.transform)
                {
                    Destroy(child.gameObject);
                }
                foreach (var item in mBuilding.RewardItems)
                {
                    GameObject instance = Instantiate(ItemPrefab, grid.transform);
                    Vector3 scale = instance.transform.localScale;
                    instance.transform.localPosition = Vector3.zero;
                    instance.transform.localScale = scale;
                    // The GameObject name is the lookup key: MoveRewardsToTargetsRoutine finds
                    // each item in the grid by ItemID.
                    instance.name = item.ItemID;
                    TextMeshProUGUI label = instance.GetComponentInChildren<TextMeshProUGUI>();
                    if (label)
                    {
                        label.text = item.Count.ToString();
                    }

                    // Items with no entry in RewardItemSprites keep the prefab's default icon.
                    var reward = itemSprites.FirstOrDefault(x => x.ItemID == item.ItemID);
                    if (reward != null)
                    {
                        Image icon = instance.transform.FindDeepChild("Icon", true).GetComponent<Image>();
                        icon.sprite = reward.SpriteRef;
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Fires the "OpenChest" trigger on the Animator of the child named Chest. It does nothing if
    /// there is no such child.
    /// </summary>
    public void OpenChest()
    {
        Transform chest = transform.FindDeepChild("Chest");
        if (chest)
        {
            Animator animator = chest.GetComponent<Animator>();
            animator.SetTrigger("OpenChest");
        }
    }

    /// <summary>
    /// Ignored while a UI animation is running. Otherwise the building shows its closed chest
    /// again.
    /// </summary>
    public void ClosePopup()
    {
        if (CPanel.uiAnimation == 0)
        {
            UIAssistant.main.ShowPreviousPage();
            mBuilding.ShowClosedChestAgain();
            mBuilding = null;
        }
    }
    /// <summary>
    /// Starts the reward flight before leaving the page, then has the building show its opened
    /// chest.
    /// </summary>
    public void OKButtonPressed()
    {
        if (CPanel.uiAnimation == 0)
        {
            MoveRewardsToTargets();
            UIAssistant.main.ShowPreviousPage();
            mBuilding.ShowOpenedChest();
            mBuilding = null;
        }
    }

    private void MoveRewardsToTargets()
    {
        MEC.Timing.RunCoroutine(MoveRewardsToTargetsRoutine());
    }

    /// <summary>
    /// itemCount starts at the number of rewards. Each flyer's completion callback decrements it,
    /// and so does each item missing from the grid. Example: with 3 rewards and one missing, the
    /// loop leaves it at 2, and the profile is written once both flyers report in.
    /// </summary>
    private IEnumerator<float> MoveRewardsToTargetsRoutine()
    {
        int itemCount = mBuilding.RewardItems.Length;
        // Only the first active GridLayoutGroup is searched, so items in other containers are not
        // flown.
        var itemsGrid = GetComponentInChildren<GridLayoutGroup>();

        foreach (var item in mBuilding.RewardItems)
        {
            //find current item inside page
            var child = itemsGrid.transform.Find(item.ItemID);

            //flying effect
            if (child)
            {
                // A new RectTransform parent is placed under the BaseUI-tagged object at the
                // item's world position. Reparenting the item to it makes the item travel with the
                // flyer.
                var renderableTarget = new GameObject();
                renderableTarget.AddComponent<RectTransform>();

                var baseUI = GameObject.FindGameObjectWithTag("BaseUI");
                renderableTarget.transform.parent = baseUI.transform;
                renderableTarget.transform.position = child.transform.position;

                var flyer = renderableTarget.AddComponent<IconUIFlyer>();
                flyer.core = child.gameObject;
                flyer.SetFlyerType(child.name);
                flyer.inventoryName = child.name;
                flyer.inventoryValue = item.Count;

                child.parent = renderableTarget.transform;
                // The layer is set after reparenting so that the moved item is included.
                renderableTarget.SetLayerRecursively(LayerMask.NameToLayer("UI"));

                flyer.LaunchStraight(0.5f, () =>
                {
                    itemCount--;
                });

                // The Gold target's counter is refreshed for every launched item, whatever the
                // item's type.
                FlyerTarget flyerTarget = FlyerHelper.FindTarget(IconFlyer.FlyerType.Gold);
                if (flyerTarget)
                {
                    ItemCounter itemCounter = flyerTarget.Label.GetComponent<ItemCounter>();
                    itemCounter.Refresh();
                }
            }
            else
            {
                // Nothing flies for an item missing from the grid, so it is not waited for.
                itemCount--;
            }
        }

        // Waits one yield at a time until every launched flyer has called back.
        while (itemCount != 0)
        {
            yield return 0;
        }

        UserProfileUtils.WriteLocalProfileOnDevice();
    }
    /// <summary>
    /// Paying subtracts each price item's Count from the local profile entry with the same ItemID,
    /// refreshes all counters, opens the chest and has the building grant its reward.
    /// </summary>
    public void Purchase()
    {
        if (!mBuilding)
        {
            return;
        }
        if (mBuilding.IsEnoughResources)
        {
            var resources = ProfileAssistant.main.local_profile;
            foreach (var item in mBuilding.PriceItems)
            {
                resources[item.ItemID] -= item.Count;
            }

            ItemCounter.RefreshAll();

            OpenChest();
            mBuilding.ObtainReward();
        }
        else
        {
            if (CPanel.uiAnimation == 0)
            {
                Transform priceText = transform.FindDeepChild("PriceText");
                if (priceText)
                {
                    TextMeshProUGUI label = priceText.GetComponent<TextMeshProUGUI>();
                    // The scale is captured before the first tween. The second tween starts after
                    // the 0.2 s delay and returns to this scale, so the pulse goes up to 1.2 and
                    // back.
                    var oldScale = label.transform.localScale;
                    iTween.ScaleTo(label.gameObject, iTween.Hash("time", 0.2f,
                                    "scale", new UnityEngine.Vector3(1.2f, 1.2f, 1),
                                    "easeType", iTween.EaseType.linear));

                    iTween.ScaleTo(label.gameObject, iTween.Hash("delay", 0.2f,
                                                                "time", 0.2f,
                                                                "scale", oldScale,
                                                                "easeType", iTween.EaseType.linear));
                }

                // First throws if no price item has the ID "seed". That item's count becomes the
                // price for the coin-buying page.
                InventoryItemInfo priceItem = mBuilding.PriceItems.First(x => x.ItemID == "seed");
                GoldEnoughCounter.Price = priceItem.Count;

                UIAssistant.main.ShowPage("win_BuyCoins", false, true);
            }
        }

    }

    /// <summary>
    /// Rebuilds the contents whenever the popup becomes visible after an orientation change.
    /// </summary>
    public void OrientationChanged(bool visible)
    {
        if (visible)
        {
            SetBuilding(mBuilding);
        }
    }

}
