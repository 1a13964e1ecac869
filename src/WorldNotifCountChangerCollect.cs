/*
 * Activates a world badge only when this building's kind is owned exactly once in the current
 * location, instead of unconditionally like the base changer.
 */
using System.Linq;
using UnityEngine;

public class WorldNotifCountChangerCollect : WorldNotificationCounterChanger
{
    public override void ActivateCounter()
    {
        Building building = GetComponent<Building>();
		BuildingAttributes buildingAttribute =
			building.GetBuildingAttributes(CollectionsPageController.CollectionKey);

        // Counts the buildings under the current location that share this building's build type
        // and key and whose collection state is at least PlayerHave.
        int count = LevelMap.main.CurrentLocation.GetComponentsInChildren<Building>().
			Count(
				buildItem =>
				{
					BuildingAttributes attr =
						buildItem.GetBuildingAttributes(CollectionsPageController.CollectionKey);

					if (attr != null && attr.buildKey == "Warehouse")
					{
						// Diagnostic output only; it does not change the count.
						UnityEngine.Debug.LogFormat("Building {0}, Type {1}, Collection State = {2}. battr.buildingKey {3}, battr.buildingType {4}"
						, attr.buildKey
						, attr.buildType
						, CollectionsPageController.GetCollectionState(buildItem)
						, buildingAttribute.buildKey
						, buildingAttribute.buildType);
					}

					if (attr != null && 
							attr.buildType == buildingAttribute.buildType &&
							attr.buildKey == buildingAttribute.buildKey &&
							CollectionsPageController.GetCollectionState(buildItem) >= CollectionItemCardState.Unlocked)
					{
						return true;
					}
					return false;
				}
			);

        // With two matching owned buildings the count is 2 and the counter is left untouched.
        if(count == 1)
        {
            ProfileAssistant.main.RealLocalProfile.WorldNotificationCounters[CounterName] = 1;
            UserProfileUtils.WriteElementStates(true);
            WorldNotificationCounter.RefreshAll();
        }
    }
}
