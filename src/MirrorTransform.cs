/*
 * Keeps this object on the source object (its depth stays). When the source is gone or hidden, the
 * object named mName (the source's name) is looked up and followed instead.
 */
using UnityEngine;

public class MirrorTransform : MonoBehaviour
{
	public Transform SourceObj;
	public string mName;

	void LateUpdate()
	{
		if (SourceObj == null || !SourceObj.gameObject.activeInHierarchy)
		{
			if (string.IsNullOrEmpty(mName))
				return;
			GameObject found = GameObject.Find(mName);
			if (found == null)
				return;
			SourceObj = found.transform;
		}
		transform.position = new Vector3(SourceObj.position.x, SourceObj.position.y, transform.position.z);
	}
}
