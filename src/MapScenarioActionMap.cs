/*
 * A map tutorial step whose target is on the world map: it is seen through the map camera, the
 * map camera pans to it, and while the step waits only the target takes map clicks.
 */
using UnityEngine;

public class MapScenarioActionMap : MapScenarioActionBase
{
	public override void Init()
	{
		targetObjCamera = LevelMap.main.mapCamera;
	}

	public override void MoveCameraToTarget(Callback<Transform> onFinished)
	{
		Transform target = targetPoint != null ? targetPoint.transform : targetObj.transform;
		LevelMap.main.GoToTarget(target, -1f, reached => onFinished(reached));
	}

	public override void ChangeClickableZone()
	{
		MapCutScene.main.clickableMapObjList.Add(targetObj);
	}

	public override void ReturnClickableZone()
	{
		MapCutScene.main.clickableMapObjList.Remove(targetObj);
	}
}
