/*
 * Runs an altar trade popup for one AltarBuilding. SetBuilding matches each child of
 * AwardContainer and PriceContainer to a reward or price entry by lowercased GameObject name. It
 * fills in the counts, colors the price counts and enables Buy according to IsEnoughResources. A
 * successful Purchase goes through LaunchIcons, which spawns the reward flyers, deducts the price
 * and launches the price flyers. CloseAfterDelay then waits for every flyer, returns to the
 * previous page, marks the building done and saves. Global interaction stays off from LaunchIcons
 * until CloseAfterDelay ends, and from the not-enough dialog until that dialog finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using TMPro;
using UnityEngine.UI;

public class AltarTradingPopup : MonoBehaviour, IOrientationUpdateListener
{
	/// <summary>
	/// Price counter color when Building.ResourceExists confirms the amount; ColorNo is used
	/// otherwise.
	/// </summary>
	public Color ColorYes = Color.white;
	public Color ColorNo = Color.red;

	public DinaLabel hintText;

	/// <summary>
	/// Kept from the last non-null SetBuilding call so that Purchase, ClosePopup and
	/// OrientationChanged can reuse it.
	/// </summary>
	private AltarBuilding mBuilding;
	DialogCloud hintDialog;

	/// <summary>
	/// Turns back on the buttons that Purchase disabled, so a reopened popup can be used again.
	/// </summary>
	private void OnEnable()
	{
		var buttons = GetComponentsInChildren<Button>(false);
		foreach (var b in buttons)
			b.interactable = true;
	}

	public void SetBuilding(AltarBuilding building)
	{
		// A null argument leaves the stored building and the displayed contents unchanged.
		if (building == null)
			return;
		
        mBuilding = building;

		if (mBuilding)
		{
			// set award items
			var awardContainer = transform.FindDeepChild("AwardContainer", false);
			if (awardContainer)
			{
				foreach (Transform awardItem in awardContainer)
				{
					// A child named "Gold" matches ItemID "gold". If several entries match,
					// FirstOrDefault takes the first, and a child with no matching entry is
					// hidden.
					var info = mBuilding.RewardItems.FirstOrDefault(x => x.ItemID == awardItem.name.ToLower());
					if (info != null)
					{
						awardItem.gameObject.SetActive(true);
						var counter = awardItem.GetComponentInChildren<TextMeshProUGUI>();
						counter.text = info.Count.ToString();
					}
					else
					{
						awardItem.gameObject.SetActive(false);
					}
				}
			}

			// set price items
			var priceContainer = transform.FindDeepChild("PriceContainer", false);
			if (priceContainer)
			{
				foreach (Transform priceItem in priceContainer)
				{
					var info = mBuilding.PriceItems.FirstOrDefault(x => x.ItemID == priceItem.name.ToLower());
					if (info != null)
					{
						priceItem.gameObject.SetActive(true);
						var counter = priceItem.GetComponentInChildren<TextMeshProUGUI>();
						counter.text = info.Count.ToString();
						// Each price counter is colored on its own, while the Buy button below
						// follows only the building's overall IsEnoughResources.
						counter.color = Building.ResourceExists(info.ItemID, info.Count) ? ColorYes : ColorNo;
					}
					else
					{
						priceItem.gameObject.SetActive(false);
					}
				}
			}

			// set image
			var imageParent = transform.FindDeepChild("ImageParent", false);
			if (imageParent)
			{
				// Removes the image left by an earlier call, so that repeated refreshes such as
				// orientation changes do not stack copies.
				foreach (Transform t in imageParent)
				{
					Destroy(t.gameObject);
				}
				if (mBuilding.PopupImage)
				{
					var imgObj = Instantiate(mBuilding.PopupImage, imageParent);
					// Rotation and position are reset so the image sits at ImageParent's origin,
					// and the instantiated local scale is put back afterwards.
					var scale = imgObj.transform.localScale;
					imgObj.transform.localRotation = Quaternion.identity;
					imgObj.transform.localPosition = Vector3.zero;
					imgObj.transform.localScale = scale;
				}
			}

			var buyButton = transform.FindDeepChild("Buy", false);
			var noEnoughText = transform.FindDeepChild("NotEnoughResources", false);

			if (buyButton)
			{
				var button = buyButton.GetComponent<Button>();
				if (button)
				{
					// Buy and the NotEnoughResources label are always opposite: one is active
					// exactly when the other is off.
					if (mBuilding.IsEnoughResources)
					{
						button.interactable = true;
						if (noEnoughText)
							noEnoughText.gameObject.SetActive(false);
					} else
					{
						button.interactable = false;
						if (noEnoughText)
							noEnoughText.gameObject.SetActive(true);
					}
				}
			}

			var desrc = transform.FindDeepChild("DescriptionText", false);
			if (desrc)
			{
				var text = desrc.GetComponent<TextMeshProUGUI>();
				if (text)
					text.text = mBuilding.PopupDescription.GetText();
			}

			desrc = transform.FindDeepChild("TitleText", false);
			if (desrc)
			{
				var text = desrc.GetComponent<TextMeshProUGUI>();
				if (text)
					text.text = mBuilding.PopupTitle.GetText();
			}
		}
	}

	public void Purchase()
	{
		if (mBuilding != null)
		{
			// Resources are checked again at click time. Disabling every button stops a second
			// purchase while the icons are flying.
			if(mBuilding.IsEnoughResources)
			{
				var buttons = GetComponentsInChildren<Button>(false);
				foreach (var b in buttons)
					b.interactable = false;
				LaunchIcons();
			}
			else
			{
				ShowDialogNotEnoughResourses();
			}

		}
	}

	private void ShowDialogNotEnoughResourses()
	{
		// Interaction comes back only when the dialog raises OnFinishEvent, which
		// DialogCloudWasHidden handles.
		ZXInteraction.SetGlobalInteraction(false);
		var dialogInfos = new List<DialogCloudInfo>();
		var info = new DialogCloudInfo { Message = hintText.GetText() };
		dialogInfos.Add(info);
		hintDialog = DialogCloudAssistant.main.GetDialog(DefineDirectionAndOffset(), dialogInfos);
		hintDialog.OnFinishEvent += DialogCloudWasHidden;
		hintDialog.AutoClose = false;
		hintDialog.ShowDialog();

		// set dialog position
		var anchor = transform.FindDeepChild("TraiderAnchor", false);
		// The position is set after ShowDialog; without a TraiderAnchor child the dialog sits at
		// the popup's own position.
		hintDialog.transform.position = anchor ? anchor.position : transform.position;
	}

	protected void DialogCloudWasHidden(DialogCloud dialog)
	{
		ZXInteraction.SetGlobalInteraction(true);
		// Unsubscribes, so each dialog re-enables interaction only once.
		dialog.OnFinishEvent -= DialogCloudWasHidden;
	}

	private DialogCloudDirection DefineDirectionAndOffset()
	{
		// The landscape branch needs width strictly greater than height, so a square screen gets
		// the upward cloud.
		bool isHorisontal = Screen.width > Screen.height;
		return isHorisontal ? DialogCloudDirection.VeryBigRight : DialogCloudDirection.VeryBigUpWithRightTail;
	}

	private void LaunchIcons()
	{
		ZXInteraction.SetGlobalInteraction(false);
		var awardContainer = transform.FindDeepChild("AwardContainer", false);
		// Only active FlyerTarget children are returned, which means only the rewards SetBuilding
		// showed. Each one is cloned under the popup, given its reward count and launched, while
		// the template itself is hidden.
		var awardFlyerTemplates = awardContainer.GetComponentsInChildren<FlyerTarget>();
		foreach (var flyerTemplate in awardFlyerTemplates)
		{
			var iconFlyer = Instantiate(flyerTemplate.gameObject, transform).AddComponent<IconUIFlyer>();
			var info = mBuilding.RewardItems.FirstOrDefault(x => x.ItemID == flyerTemplate.name.ToLower());
			if (info != null)
				iconFlyer.inventoryValue = info.Count;
			iconFlyer.transform.position = flyerTemplate.transform.position;
			iconFlyer.transform.localScale = flyerTemplate.transform.localScale;
			iconFlyer.core = iconFlyer.gameObject;
			iconFlyer.flyerType = flyerTemplate.flyerType;
			iconFlyer.inventoryName = flyerTemplate.name.ToLower();
            iconFlyer.flyerSource = flyerTemplate;

			iconFlyer.ScaleInApproaching = false;
			iconFlyer.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));

			flyerTemplate.gameObject.SetActive(false);
			iconFlyer.LaunchStraight();
		}

		// pay icons
		var priceContainer = transform.FindDeepChild("PriceContainer", false);
		var priceFlyerTemplates = priceContainer.GetComponentsInChildren<FlyerTarget>();
		foreach (var flyerTemplate in priceFlyerTemplates)
		{
			var info = mBuilding.PriceItems.FirstOrDefault(x => x.ItemID == flyerTemplate.name.ToLower());
			// The inventory is reduced here, before the price flyers move. It is saved only later,
			// in CloseAfterDelay.
			if (info != null)
				ProfileAssistant.main.local_profile[info.ItemID] -= info.Count;

			var source = flyerTemplate.GetComponentInChildren<Image>();
			var target = FlyerHelper.FindTarget(flyerTemplate.flyerType);

			// The flyer starts at the target that FlyerHelper finds for the template's flyerType,
			// and carries the price count.
			var data = new IconFlyerData
			{
				key = flyerTemplate.flyerType.ToString().ToLower(),
				startPos = target.transform.position,
				itemCount = info.Count,
				hangDelay = 0.5f,
				scaleToZero = false,
				correctAngle = 180
			};
			FlyerHelper.LaunchHangingFromTemplate(data, flyerTemplate, target);
		}

		// Refreshes the counters so the deducted amounts show at once.
		ItemCounter.RefreshAll();

		StartCoroutine(CloseAfterDelay());
	}

	IEnumerator CloseAfterDelay()
	{
		// Polls every frame until no IconFlyer remains, then waits a further 0.5 seconds before
		// closing.
		while (IconFlyer.FlyerCount > 0)
			yield return 0;

		yield return new WaitForSeconds(0.5f);

		UIAssistant.main.ShowPrevPageWithAnimControlDelay();

		// The building is marked done before the inventory is saved and before interaction is
		// released.
		mBuilding.Done(true);

		ProfileAssistant.main.SaveUserInventory();
		ZXInteraction.SetGlobalInteraction(true);
	}

	public void ClosePopup()
	{
		// Closing is ignored while a UI animation is running.
		if (CPanel.uiAnimation == 0)
		{
			UIAssistant.main.ShowPreviousPage();
			Timing.RunCoroutine(ClosePopupCoroutine(mBuilding));
		}
	}

	/// <summary>
	/// Uses the building passed in at call time. It waits for the page transition to finish before
	/// the building reacts to the close.
	/// </summary>
	IEnumerator<float> ClosePopupCoroutine(AltarBuilding building)
	{
		while (CPanel.uiAnimation > 0)
			yield return 0;

		building.ShowOnPopupClose();
	}

	#region IOrientationUpdateListener implementation
	public void OrientationChanged(bool visible)
	{
		// A newly visible popup rebuilds its contents from the stored building; hiding it does
		// nothing.
		if (visible)
		{
			SetBuilding(mBuilding);
		}
	}
	#endregion
}
