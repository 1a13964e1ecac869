/*
 * Turns off raycast targeting on every Image, UI particle system and TextMeshPro text below this
 * object, inactive ones included, so they never catch pointer events; it also runs in the editor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

[ExecuteInEditMode]
public class ObjectImagesCancelRaycast: MonoBehaviour
{
	void OnEnable()
	{
		var images = this.GetComponentsInChildren<Image>(true);
		foreach (var img in images)
		{
			img.raycastTarget = false;
		}

		var particles = this.GetComponentsInChildren<UIParticleSystem>(true);
		foreach (var particle in particles)
		{
			particle.raycastTarget = false;
		}

		var texts = this.GetComponentsInChildren<TextMeshProUGUI>(true);
		foreach (var txt in texts)
		{
			txt.raycastTarget = false;
		}
	}
}
