/*
 * Keeps this camera where the source camera is and with the same view size, so what it draws
 * (the tutorial fog) lines up with what the source camera shows.
 */
using UnityEngine;

public class MirrorCamera : MonoBehaviour
{
	public Camera sourceCamera;

	void LateUpdate()
	{
		if (sourceCamera == null)
			return;
		transform.position = sourceCamera.transform.position;
		GetComponent<Camera>().orthographicSize = sourceCamera.orthographicSize;
	}
}
