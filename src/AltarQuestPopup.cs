/*
 * Quest variant of the present popup: it shows the image, the texts and the first price item's
 * icon and count instead of reward items. A successful TryGiveReward sets the building to
 * WindowUnlock, copies that state into the profile entry under the building's name and saves it.
 * It then drops the top page without returning to the previous one and fires UnlockModeEvent.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AltarQuestPopup : AltarPresentPopup
{
    public override void SetBuilding(AltarBuilding building)
    {
        if (building == null)
        {
            return;
        }

        mBuilding = building;

        FillImage();
        FillTextElements();
        FillPriceElements();
    }

    protected void FillPriceElements()
    {
        var itemSprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;

        Transform priceItem = transform.FindDeepChild("PriceItem");
        if(priceItem)
        {
            Transform icon = priceItem.Find("Icon");


            // Only the first price item is shown, and RewardItemSprites must hold an entry for its
            // ItemID.
            if (mBuilding.PriceItems.Length > 0)
            {
                InventoryItemInfo info = mBuilding.PriceItems[0];
                Image iconImage = icon.GetComponent<Image>();

                var spriteInfo = itemSprites.FirstOrDefault(x => x.ItemID == info.ItemID);
                if(iconImage)
                {
                    iconImage.sprite = spriteInfo.SpriteRef;
                }
                TextMeshProUGUI label = priceItem.GetComponentInChildren<TextMeshProUGUI>();
                if(label)
                {
                    label.text = info.Count.ToString();
                }
            }
        }
    }

    public override void Purchase()
    {
        if (!mBuilding || CPanel.uiAnimation > 0)
        {
            return;
        }

        if (mBuilding.TryGiveReward())
        {
            mBuilding.State = (int)AltarState.WindowUnlock;
            ProfileAssistant.main.local_profile.buildings[mBuilding.name].State = mBuilding.State;
            ProfileAssistant.main.SaveUserInventory();

            // The page is removed from the stack rather than going back, and UnlockModeEvent fires
            // afterwards.
            UIAssistant.main.RemoveTopPageFromStack();

            mBuilding.UnlockModeEvent.Invoke();
        }
    }
}
