/*
 * The buy page of a map building (the "BuyBuildings" object of the BuyBuilding page). SetBuilding
 * shows the building's title, description, picture, price and rewards; each price or award slot is
 * a child of PriceContainer or AwardContainer named after its item, and a price the player can't
 * pay is coloured ColorNo. The RequiredToBuild child shows when the building must be built to go
 * on. Purchase, the Buy button's call, pays through the building only when it can be bought, and
 * goes back to the map.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingPurchaser : MonoBehaviour
{
    public Color ColorYes = Color.white;
    public Color ColorNo = Color.red;

    private Building mBuilding;

    public void SetBuilding(Building building, bool requiredToBuild = false)
    {
        mBuilding = building;
        if (!mBuilding)
        {
            return;
        }

        SetText("TitleText", mBuilding.PopupTitle.GetText());
        SetText("DescriptionText", mBuilding.PopupDescription.GetText());
        FillItems("PriceContainer", mBuilding.PriceItems, true);
        FillItems("AwardContainer", mBuilding.RewardItems, false);

        Transform imageParent = transform.FindDeepChild("ImageParent", false);
        if (imageParent)
        {
            foreach (Transform child in imageParent)
            {
                Destroy(child.gameObject);
            }
            if (mBuilding.PopupImage)
            {
                GameObject image = Instantiate(mBuilding.PopupImage, imageParent);
                Vector3 scale = image.transform.localScale;
                image.transform.localRotation = Quaternion.identity;
                image.transform.localPosition = Vector3.zero;
                image.transform.localScale = scale;
            }
        }

        Transform buyButton = transform.FindDeepChild("Buy", false);
        if (buyButton)
        {
            Button button = buyButton.GetComponent<Button>();
            if (button)
            {
                button.interactable = mBuilding.CanPurchase;
            }
        }

        Transform required = transform.FindDeepChild("RequiredToBuild", true);
        if (required)
        {
            required.gameObject.SetActive(requiredToBuild);
        }
    }

    public void Purchase()
    {
        if (!mBuilding || CPanel.uiAnimation > 0 || !mBuilding.CanPurchase)
        {
            return;
        }

        UIAssistant.main.ShowPreviousPage();
        mBuilding.Purchase();
    }

    private void SetText(string childName, string text)
    {
        Transform child = transform.FindDeepChild(childName, false);
        if (child)
        {
            TextMeshProUGUI label = child.GetComponent<TextMeshProUGUI>();
            if (label)
            {
                label.text = text;
            }
        }
    }

    private void FillItems(string containerName, InventoryPrefabItemInfo[] items, bool isPrice)
    {
        Transform container = transform.FindDeepChild(containerName, false);
        if (!container)
        {
            return;
        }

        foreach (Transform slot in container)
        {
            InventoryPrefabItemInfo info = items.FirstOrDefault(x => x.ItemID == slot.name.ToLower());
            slot.gameObject.SetActive(info != null);
            if (info == null)
            {
                continue;
            }

            TextMeshProUGUI counter = slot.GetComponentInChildren<TextMeshProUGUI>();
            if (counter)
            {
                counter.text = info.Count.ToString();
                if (isPrice)
                {
                    counter.color = Building.ResourceExists(info.ItemID, info.Count) ? ColorYes : ColorNo;
                }
            }
        }
    }
}
