/*
 * Upgrade popup for a mine. Awake maps each resource type to its UI section, found by child name.
 * SetBuilding shows only the section for the mine's type, with the image for its current upgrade
 * level, and fills the count and price labels. UpgradeMine upgrades a purchased mine when it can,
 * and otherwise opens the coin purchase page with the needed price.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeMinePopup : MonoBehaviour
{
	private List<UpgradeMineInfo> UpgradeInfo;
	private Dictionary<BuildingResourceType, GameObject> MineTypeUI;
	
	protected MineBuilding mBuilding;
    
    private void Awake()
    {
        MineTypeUI = new Dictionary<BuildingResourceType, GameObject>();
        // A missing section is simply left out of the map, so SetBuilding never shows it.
        var t = transform.FindDeepChild("UpgradeWood", true);
        if(t)
			MineTypeUI.Add(BuildingResourceType.Wood, t.gameObject);

        t = transform.FindDeepChild("UpgradeMana", true);
        if(t)
			MineTypeUI.Add(BuildingResourceType.Mana, t.gameObject);

        t = transform.FindDeepChild("UpgradeGem", true);
        if(t)
			MineTypeUI.Add(BuildingResourceType.Gem, t.gameObject);
    }

    private void OnEnable()
    {
	 
    }
	
	public void SetBuilding(MineBuilding building)
	{
        mBuilding = building;

        if (building)
        {
            // Step n goes from ItemCounts[n-1] to ItemCounts[n] for Prices[n], and upgrade level 1
            // reads entry 0. Only levels 1 and 2 have entries, and both arrays need at least three
            // values.
            UpgradeInfo = new List<UpgradeMineInfo>()
                {
                    new UpgradeMineInfo()
                        {Price = mBuilding.Prices[1], ItemCountFrom = mBuilding.ItemCounts[0], ItemCountTo = mBuilding.ItemCounts[1]},
                    new UpgradeMineInfo()
                        {Price = mBuilding.Prices[2], ItemCountFrom = mBuilding.ItemCounts[1], ItemCountTo = mBuilding.ItemCounts[2]}
                };

            foreach (var infoItem in MineTypeUI)
            {
				if(infoItem.Key == building.MineType)
				{
					infoItem.Value.SetActive(true);
					var propParent = infoItem.Value.transform.Find("Building");
					foreach (Transform t in propParent)
					{
						t.gameObject.SetActive(false);
					}
					// Children of Building are indexed from zero, so upgrade level 1 shows the
					// first child.
					propParent.GetChild(mBuilding.UpgradeLevel - 1).gameObject.SetActive(true);
				}
				else
					infoItem.Value.SetActive(false);
            }
            
            var fromLabel = transform.FindDeepChild("CountFromLabel",false).GetComponent<TextMeshProUGUI>();
            var toLabel = transform.FindDeepChild("CountToLabel",false).GetComponent<TextMeshProUGUI>();
            var priceLabel = transform.FindDeepChild("PriceLabel",false).GetComponent<TextMeshProUGUI>();
            
            // Level 1 shows ItemCounts[0], ItemCounts[1] and Prices[1].
            fromLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].ItemCountFrom.ToString();
            toLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].ItemCountTo.ToString();
            priceLabel.text = UpgradeInfo[mBuilding.UpgradeLevel - 1].Price.ToString();
        }
    }

    public void UpgradeMine()
    {
        // Ignored when no building is set or while a UI animation is running.
        if (!mBuilding || CPanel.uiAnimation>0)
            return;

        if (mBuilding.State == (int)BuildingState.Purchased )
        {
	        if (mBuilding.CanUpgrade())
	        {
		        mBuilding.IncreaseUpgradingLevel();
		        UIAssistant.main.ShowPreviousPage();
	        }
	        else
	        {
		        // Prices[UpgradeLevel] is the same price SetBuilding displayed for this step, so
		        // level 1 asks for Prices[1].
		        GoldEnoughCounter.Price = mBuilding.Prices[mBuilding.UpgradeLevel];
		        UIAssistant.main.ShowPage("win_BuyCoins", false, true);
	        }
        }
    }
}

/// <summary>
/// One upgrade step's price, with the item count before and after it.
/// </summary>
public class UpgradeMineInfo
{
	public int Price;
	public int ItemCountFrom;
	public int ItemCountTo;
}
