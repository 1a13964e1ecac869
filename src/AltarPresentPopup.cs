/*
 * Shows the present popup that grants an altar building's reward. SetBuilding stores the building
 * and fills the reward icons, the image and the texts. Purchase asks the building to give its
 * reward; on success, the icons whose targets exist fly to them while buttons and global
 * interaction are disabled. CloseAfterDelay then waits for every flyer and UI animation to finish
 * before leaving, marking the building done, opening levels, saving inventory and restoring
 * interaction. Its fill helpers are protected and SetBuilding and Purchase are virtual, so
 * AltarQuestPopup can reuse the filling with its own purchase rule.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AltarPresentPopup : MonoBehaviour, IOrientationUpdateListener
{
    /// <summary>
    /// Set by SetBuilding here and in the subclass override; the fill helpers read it.
    /// </summary>
    protected AltarBuilding mBuilding;

    public virtual void SetBuilding(AltarBuilding building)
    {
        if (building == null)
        {
            return;
        }

        mBuilding = building;

        FillRewardElements();
        FillImage();
        FillTextElements();
    }

    /// <summary>
    /// Spreads the rewards across the "awards" containers in order, up to each container's
    /// ItemsMax. Example, with every prefab resolving: 5 rewards and two containers of ItemsMax 3
    /// give items 0–2 to the first and 3–4 to the second. Rewards whose ContentName gives no prefab
    /// are skipped and don't count toward ItemsMax.
    /// </summary>
    protected void FillRewardElements()
    {
        var itemSprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;

        //fill items in containers
        IEnumerable<ItemUIContainer> container = GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "awards");
        int currentIndex = 0;
        foreach (var itemContainer in container)
        {
            int itemMaxCount = itemContainer.ItemsMax;
            Transform grid = itemContainer.transform;
            if (grid)
            {
                foreach (Transform child in grid.transform)
                {
                    Destroy(child.gameObject);
                }
                for(int i = currentIndex; i < mBuilding.RewardItems.Length && itemMaxCount > 0; i++)
                {
                    InventoryPrefabItemInfo awardItem = mBuilding.RewardItems[i];
                    GameObject prefab = ContentAssistant.main.GetItem(awardItem.ContentName);
                    if (prefab)
                    {
                        currentIndex++;
                        itemMaxCount--;
                        //instantiate item sprites
                        GameObject instance = Instantiate(prefab, grid.transform);
                        // Each icon is tagged as a FlyerTarget with a type taken from its ItemID.
                        // LaunchIcons later finds these tags to decide what flies.
                        FlyerTarget flyer = instance.AddComponent<FlyerTarget>();
                        flyer.flyerType = IconFlyer.GetFlyerType(awardItem.ItemID);
                        Vector3 scale = instance.transform.localScale;
                        instance.transform.localPosition = Vector3.zero;
                        instance.transform.localScale = scale;
                        instance.name = awardItem.ItemID;
                        TextMeshProUGUI label = instance.GetComponentInChildren<TextMeshProUGUI>();
                        if (label)
                        {
                            label.text = awardItem.Count.ToString();
                        }
                        var spriteInfo = itemSprites.FirstOrDefault(x => x.ItemID == awardItem.ItemID);
                        if (spriteInfo != null)
                        {
                            Image icon = instance.transform.FindDeepChild("Icon", true).GetComponent<Image>();
                            icon.sprite = spriteInfo.SpriteRef;
                        }
                    }
                }

            }
        }

        //fill texts
        foreach (var itemContainer in container)
        {
            // Runs after the instances exist; the enumerable re-runs its child search here.
            itemContainer.SetItemValues(mBuilding.RewardItems);
        }   
    }

    /// <summary>
    /// Clears ImageParent before adding a copy of PopupImage. Afterwards it forces an alpha update
    /// on every active SpriteAlpha in the popup, which includes the new image.
    /// </summary>
    protected void FillImage()
    {
        //fill image
        Transform imageParent = transform.FindDeepChild("ImageParent");
        if (imageParent)
        {
            foreach (Transform child in imageParent)
            {
                Destroy(child.gameObject);
            }
        }
        if (imageParent && mBuilding.PopupImage)
        {
            var instance = Instantiate(mBuilding.PopupImage, imageParent);
            var scale = instance.transform.localScale;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localScale = scale;
        }

        //update sprite alpha values
        var spriteAlphas = GetComponentsInChildren<SpriteAlpha>();
        foreach (var sprite in spriteAlphas)
        {
            sprite.ForceUpdateAlpha();
        }
    }

    protected void FillTextElements()
    {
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
    }

    /// <summary>
    /// Ignored without a building or during UI animation. Nothing happens if TryGiveReward returns
    /// false.
    /// </summary>
    public virtual void Purchase()
    {
        if (!mBuilding || CPanel.uiAnimation > 0)
        {
            return;
        }

        if (mBuilding.TryGiveReward())
        {
            LaunchIcons();
        }
    }

    private void LaunchIcons()
    {
        // Input stays disabled until CloseAfterDelay turns it back on after the flight.
        UIAssistant.EnableButtons(this, false);
        ZXInteraction.SetGlobalInteraction(false, false);
        Transform resourcesContainer = transform.FindDeepChild("AwardContainer");
        // An "AwardContainer" child is required. Only the active FlyerTargets added by
        // FillRewardElements are found.
        FlyerTarget[] targets = resourcesContainer.GetComponentsInChildren<FlyerTarget>();
        foreach (var target in targets)
        {
            // Icons whose type has no target on screen are skipped; they stay in the container and
            // don't fly.
            if (FlyerHelper.FindTarget(target.flyerType) == null)
            {
                continue;
            }
            // Moved to the popup root so the icon leaves the container's layout; SetParent keeps
            // its world position.
            target.transform.SetParent(transform);
            IconFlyer flyer = target.gameObject.AddComponent<IconUIFlyer>();
            flyer.transform.position = target.transform.position;
            flyer.transform.localScale = target.transform.localScale;
                    
            flyer.core = flyer.gameObject;
            flyer.flyerType = target.flyerType;
            flyer.flyerSource = target;
            flyer.ScaleInApproaching = false;
            flyer.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));
                        
            // The flown value is the Count of the reward whose ItemID matches the flyer's
            // inventory name.
            string itemName = flyer.GetInventoryName(); 
            var reward = mBuilding.RewardItems.FirstOrDefault(x => x.ItemID == itemName);
            if (reward!=null)
            {
                flyer.inventoryValue = reward.Count;
            }
            // No callback is passed: CloseAfterDelay waits on IconFlyer.FlyerCount instead.
            flyer.LaunchStraight(0, null);
        }
        StartCoroutine(CloseAfterDelay());
    }

    /// <summary>
    /// Runs in this order after the wait: buttons back on, previous page shown, building marked
    /// done, levels opened, inventory saved, global interaction restored.
    /// </summary>
    private IEnumerator CloseAfterDelay()
    {
        while(IconFlyer.FlyerCount > 0 || CPanel.uiAnimation > 0)
        {
            yield return 0;
        }
        UIAssistant.EnableButtons(this, true);
        UIAssistant.main.ShowPreviousPage();
        mBuilding.Done(true);
        mBuilding.TryOpenLevels();
        ProfileAssistant.main.SaveUserInventory();
        ZXInteraction.SetGlobalInteraction(true, false);
    }
    /// <summary>
    /// Ignored during UI animation. Leaves without granting the reward, and the building reappears
    /// once the animation ends.
    /// </summary>
    public void ClosePopup()
    {
        if (CPanel.uiAnimation == 0)
        {
            UIAssistant.main.ShowPreviousPage();

            MEC.Timing.RunCoroutine(ClosePopupCoroutine(mBuilding));

        }
    }
    /// <summary>
    /// Waits until CPanel.uiAnimation reaches zero, then shows the building again.
    /// </summary>
    private IEnumerator<float> ClosePopupCoroutine(AltarBuilding building)
    {
        while (CPanel.uiAnimation > 0)
            yield return 0;
        building.ShowOnPopupClose();
    }

    /// <summary>
    /// Rebuilds when visible after an orientation change.
    /// </summary>
    public void OrientationChanged(bool visible)
    {
        if (visible)
        {
            SetBuilding(mBuilding);
        }
    }
}
