/*
 * A map tutorial step whose target is in the interface: no camera moves, the target's button ends
 * the step while it waits, and the listed objects take the sorting orders set for the step and,
 * at its end, the ones set for after it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScenarioActionUI : MapScenarioActionBase
{
	public override void Init()
	{
		targetObjCamera = MapCutScene.main.fieldCamera;
	}

	public override void MoveCameraToTarget(Callback<Transform> onFinished)
	{
		onFinished(targetObj.transform);
	}

	public override void ChangeClickableZone()
	{
		Button button = targetObj.GetComponent<Button>();
		if (button)
			button.onClick.AddListener(MapCutScene.main.ElementClicked);
		SetSortingOrders(data.sortingLayersDuringTutorSet);
	}

	public override void ReturnClickableZone()
	{
		Button button = targetObj.GetComponent<Button>();
		if (button)
			button.onClick.RemoveListener(MapCutScene.main.ElementClicked);
		SetSortingOrders(data.sortingLayersAfterTutorSet);
	}

	static void SetSortingOrders(List<MapCutScene.SortingUILayerForObject> layers)
	{
		if (layers == null)
			return;
		foreach (MapCutScene.SortingUILayerForObject layer in layers)
		{
			Canvas canvas = layer.gameObj.GetComponent<Canvas>();
			if (canvas)
				canvas.sortingOrder = layer.sortingLayer;
		}
	}
}
