/*
 * Holds one running tutorial step: its data, resolved target, window, fog and camera. Subclasses
 * supply Init, camera movement and clickable-zone changes, while AttuneCamera points the fog mask
 * camera's MirrorCamera at the target camera.
 */
using UnityEngine;

public abstract class MapScenarioActionBase
{
	public MapCutScene.MapScenarioData data;
	public GameObject   targetPoint;
	public GameObject   targetObj;
	public GameObject   tutorWin;
	public GameObject   CustomUIFog;
	public Camera       targetObjCamera;
	public LocalizedField   tutorialWindText;

	public void AttuneCamera()
	{
		MapCutScene.main.fogMaskCamera.GetComponent<MirrorCamera>().sourceCamera = targetObjCamera;
	}
	
	public virtual void MoveCameraToTarget(Callback<Transform> onFinished)
	{}
	
	public abstract void ChangeClickableZone();
	public abstract void ReturnClickableZone();
	public abstract void Init();
}
