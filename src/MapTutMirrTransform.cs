/*
 * Each frame while sourceObj is active, copies its x and y onto this object and keeps its own z.
 * When sourceCamera is the level map camera, the position is projected instead: to raw screen
 * coordinates if objCamera differs, or through objCamera back into world space if they are the
 * same.
 */
using UnityEngine;

public class MapTutMirrTransform : MonoBehaviour
{
	public Transform sourceObj;
	public Camera    sourceCamera;
	public Camera    objCamera;

	void Awake()
	{
	}

	void Update()
	{
        if (sourceObj && sourceObj.gameObject.activeInHierarchy)
		{
		    transform.position = new Vector3(sourceObj.position.x, sourceObj.position.y, transform.position.z);

		    if (sourceCamera != objCamera && sourceCamera == LevelMap.main.mapCamera)
            {
                var screenPos = sourceCamera.WorldToScreenPoint(sourceObj.TransformPoint(Vector3.zero));
                transform.position = screenPos;
			}
            else if (sourceCamera == objCamera && sourceCamera == LevelMap.main.mapCamera)
			{
                var screenPos = sourceCamera.WorldToScreenPoint(sourceObj.position);
			    transform.position = new Vector3(objCamera.ScreenToWorldPoint(screenPos).x, objCamera.ScreenToWorldPoint(screenPos).y, transform.position.z);
			}
		}
	}
}
