/*
 * Air station bought with items. When resources suffice, Purchase deducts each price item from the
 * real profile, marks the station Purchased and first-traveling, saves the profile, hides the sign
 * and adds one step to an achievement. Its coroutine waits for UI animations, plays Show, sets
 * Purchased, raises the notification counters (the collection badges count the station once it is
 * Purchased) and queues an event that opens an award page after 1.5 s. Once purchased, clicks open
 * map selection instead of running the base click handling.
 */
using UnityEngine;
using System.Collections;

public class AirStation : OpenLevelBuilding {
    //*** Field ***////
	 
	//*** Properties ***//
	//*** Methods ***//
	
	//*** Buildings methods ***//
    public override void Purchase() {
		if (IsEnoughResources) {
			
            foreach (var price in PriceItems) {
                ProfileAssistant.main.RealLocalProfile[price.ItemID] -= price.Count;
            }
			
            ItemCounter.RefreshAll();
			
            // The profile state is written here, but the in-memory State is set only later, in
            // PurchaseCoroutine.
            ProfileAssistant.main.RealLocalProfile.buildings[gameObject.name].State = (int) BuildingState.Purchased;
			ProfileAssistant.main.RealLocalProfile.FirstTraveling = true;
            
            UserProfileUtils.WriteLocalProfileOnDevice();
			
			StopChangingSign();
			
			HideSign();
			PrepareOpenLevels();
			StartCoroutine(PurchaseCoroutine());
			
			var map = ProfileAssistant.main.RealLocalProfile.CurrentMap.ToString();
			AchievAssistant.main.ChangeAchievState( achievGlobalTypes.WorldSecondary, 
													achievTypes.SecBuildAllBuildings,
													string.Empty, 
													map,
													1);
		}
	}

    IEnumerator PurchaseCoroutine() {
		// Waits until no UI animation is running, so the Show animation and popup don't overlap
		// one.
		while (CPanel.uiAnimation > 0) {
			yield return 0;
		}

        SetAnimationTrigger(BuildingStateNames.Show);
        State = (int) BuildingState.Purchased;
		ActivateCounter();
		
	    ReceiveVauchers(true);
	    
        MapEventAssistant.main.AddEvent(MapEventNames.OpenTrevelPopup, () =>
        {
            OpenTrevelPopup();
        }, blockInteraction: false);

        GameFinishChecker.CheckGameCompletion();
    }

	void OpenTrevelPopup()
    {
        StartCoroutine(OpenTrevelPopupCoroutine());
    }
    
    IEnumerator OpenTrevelPopupCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        // The popup event is removed before the page opens, which releases the GUI lock it held.
        MapEventAssistant.main.RemoveEvent(MapEventNames.OpenTrevelPopup);
        UIAssistant.main.ShowPage("Award_AirStation");
    }

    public override void OnClick() {
        Debug.Log("AirStation OnClick");

        if (State == (int) BuildingState.Purchased) {
			UIAssistant.main.ShowPage("SelectMap");
		} else
            base.OnClick();
    }
}
