/*
 * Keeps this interface object as large on screen as the source interface object (the tutorial's
 * interface fog around its target). When the source is gone or hidden, the object named mName
 * (the source's name) is looked up and followed instead.
 */
using UnityEngine;

public class MirrorUIToUIScale : MonoBehaviour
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
		RectTransform source = SourceObj.GetComponent<RectTransform>();
		RectTransform own = GetComponent<RectTransform>();
		if (source == null || own == null)
			return;
		Vector3 sourceScale = SourceObj.lossyScale;
		Vector3 ownScale = transform.lossyScale;
		own.sizeDelta = new Vector2(source.sizeDelta.x * sourceScale.x / ownScale.x, source.sizeDelta.y * sourceScale.y / ownScale.y);
	}
}
