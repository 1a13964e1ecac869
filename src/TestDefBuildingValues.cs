/*
 * Runs in the editor and at runtime, giving each child Building collection attributes derived from
 * its object name, plus notification-counter components. The first name segment becomes the chest
 * key and the last non-numeric segment becomes the common key, while the building's subclass sets
 * the type and counter name. AltarCollector and AltarTeleport are left untouched.
 */
using UnityEngine;
using System.Linq;

[ExecuteInEditMode]
public class TestDefBuildingValues : MonoBehaviour
{
	void OnEnable ()
	{
        SetDefaultBuildingAttributesForMap();
    }


    public void SetDefaultBuildingAttributesForMap()
    {
        var buildingsList = GetComponentsInChildren<Building>().ToList();
        foreach (var build in buildingsList)
        {
            if (build is AltarCollector || build is AltarTeleport)
            {
                continue;
            }
            // Example: "Forest_Tower_2" ends in a number, so the key becomes "Tower";
            // "Forest_Tower" gives "Tower" directly. The chest key is "Forestgr1" in both cases.
            var nameArr = build.name.Split('_');
            var buildKey = nameArr[nameArr.Length - 1];
            int lastInd = -1;
            if (int.TryParse(buildKey, out lastInd))
            {
                buildKey = nameArr[nameArr.Length - 2];
            }
            // Subclasses other than the three listed keep the Unknown type.
            BuildingType type = BuildingType.Unknown;
            if (build is AltarBuilding)
            {
                type = BuildingType.Character;
            }
            else if (build is OpenLevelBuilding)
            {
                type = BuildingType.Building;
            }
            else if (build is QuestBuilding)
            {
                type = BuildingType.Obstacle;
            }
            var chestAttrBuildingKey = nameArr[0] + "gr1";
            if (build.AdditionalAttributeses.Length == 0)
            {
                build.AdditionalAttributeses = new BuildingAttributes[]
                {
                    new BuildingAttributes("CollectionCommon", buildKey, type),
                    new BuildingAttributes("CollectionChest", chestAttrBuildingKey, type),
                };
            }
            else
            {
                // Keeps the first existing attribute as it is and replaces everything after it
                // with the chest attribute, so the array always ends with exactly two entries.
                var newAttrs = new BuildingAttributes[]
                {
                    new BuildingAttributes(build.AdditionalAttributeses[0].ForWhom_Id, build.AdditionalAttributeses[0].buildKey, build.AdditionalAttributeses[0].buildType),
                    new BuildingAttributes("CollectionChest", chestAttrBuildingKey, type),
                };
                build.AdditionalAttributeses = newAttrs;
            }

            // Added only when missing, so a counter name set earlier is not overwritten; other
            // subclasses get the component with no name assigned.
            var notifChanger = build.gameObject.GetComponent<WorldNotifCountChangerCollect>();
            if (notifChanger == null)
            {
                notifChanger = build.gameObject.AddComponent<WorldNotifCountChangerCollect>();
                if (build is AltarBuilding)
                {
                    notifChanger.CounterName = NotificationCounterNames.CollectionsCharactersPanel;
                }
                else if (build is OpenLevelBuilding)
                {
                    notifChanger.CounterName = NotificationCounterNames.CollectionsBuildingsPanel;
                }
                else if (build is QuestBuilding)
                {
                    notifChanger.CounterName = NotificationCounterNames.CollectionsObstaclesPanel;
                }
            }


            // Several changer components can sit on one object, so the chest changer is matched by
            // its counter name and added only when none matches.
            var notifChangerChestCount = build.gameObject.GetComponents<WorldNotificationCounterChanger>().FirstOrDefault(x => x.CounterName == NotificationCounterNames.CollectionsChest);
            if (notifChangerChestCount == null)
            {
                notifChangerChestCount = build.gameObject.AddComponent<WorldNotificationCounterChanger>();
                notifChangerChestCount.CounterName = NotificationCounterNames.CollectionsChest;
            }

        }
    }

}
