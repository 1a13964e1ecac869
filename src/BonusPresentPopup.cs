/*
 * Fills the bonus popup from a BonusBuilding: the first reward's sprite, taken from the
 * RewardItemSprites prefab, its count, the title and the description. Purchase closes the page,
 * lets the building grant the reward and removes the queued bonus tutorial event.
 */
using UnityEngine;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class BonusPresentPopup : MonoBehaviour
{
    private BonusBuilding mBuilding;

    public void SetBuilding(BonusBuilding building)
    {
        mBuilding = building;

        var itemSprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;

        var iconRoot = transform.FindDeepChild("AwardItem", false);
        if (iconRoot)
        {
            var iconInfo = iconRoot.Find("Icon");

            // Only the first reward is shown. With no rewards, the icon and counter keep their
            // previous contents.
            if (mBuilding.RewardItems.Length > 0)
            {
                var item = mBuilding.RewardItems[0];
                var icon = iconInfo.GetComponent<Image>();
                // Sprites are matched on the exact ItemID, without lowercasing.
                var itemSprite = itemSprites.FirstOrDefault(x => x.ItemID == item.ItemID);
                if (icon) icon.sprite = itemSprite.SpriteRef;
                var counter = iconRoot.GetComponentInChildren<TextMeshProUGUI>();
                if (counter) counter.text = item.Count.ToString();
            }

        }
        //title text
        var title = transform.FindDeepChild("TitleText", false);
        if (title)
        {
            var text = title.GetComponent<TextMeshProUGUI>();
            if (text)
                text.text = mBuilding.PopupTitle.GetText();
        }
        //describe bonuse
        var desrc = transform.FindDeepChild("DescriptionText", false);
        if (desrc)
        {
            var text = desrc.GetComponent<TextMeshProUGUI>();
            if (text)
                text.text = mBuilding.PopupDescription.GetText();
        }
    }

    public void Purchase()
    {
        // Ignored while there is no building or while a UI animation runs, so a click during a
        // transition does not grant the reward.
        if (!mBuilding || CPanel.uiAnimation > 0)
            return;

        // The page closes first; the building's done animation then waits for that transition to
        // end.
        UIAssistant.main.ShowPreviousPage();
        mBuilding.Purchase();
        MapEventAssistant.main.RemoveEvent(MapEventNames.GetBonusTutorial);
    }
}
