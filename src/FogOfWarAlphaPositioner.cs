/*
 * Keeps a fog-of-war quad centred on a character and sized to it. Awake hides the quad and
 * subscribes SetQuadScale to screen resizes. Update follows the character each frame and looks it
 * up again by name when it goes inactive or missing. SetQuadScale computes a target size that a
 * coroutine eases toward, and ScaleToZeroAndDestroy shrinks and removes the quad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FogOfWarAlphaPositioner : MonoBehaviour
{
	/// <summary>
	/// Count of live instances: raised in Awake, lowered in OnDestroy.
	/// </summary>
	public static int QuadObjectsCount;

	public Transform dungeonCharacter;
	/// <summary>
	/// Name of the last active character, used to find it again with GameObject.Find.
	/// </summary>
	string mName;

	private void Awake()
	{
		transform.localScale = Vector3.zero;
		UIAssistant.onScreenResize += SetQuadScale;
		QuadObjectsCount++;
	}
	void Start()
	{
		SetQuadScale();
	}
	void OnDisable()
	{
	}
	void OnEnable()
	{
	}
	// Update is called once per frame
	void Update()
	{
		if (dungeonCharacter != null && dungeonCharacter.gameObject.activeInHierarchy)
		{
			transform.position = new Vector3(dungeonCharacter.position.x, dungeonCharacter.position.y, transform.position.z);
			// Only x and y follow the character; the local depth is pinned at 0.5.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0.5f);

			mName = dungeonCharacter.gameObject.name;
			return;
		}

		if ((dungeonCharacter != null && !dungeonCharacter.gameObject.activeInHierarchy) || (dungeonCharacter == null && !string.IsNullOrEmpty(mName)))
		{
			// GameObject.Find returns only active objects; with no match the name is cleared, so
			// the search stops.
			GameObject character = GameObject.Find(mName);
			if (character)
			{
				dungeonCharacter = character.transform;
				SetQuadScale();
			}
			else
			{
				mName = null;
			}
		}
	}

	void SetQuadScale()
	{
		if (transform && dungeonCharacter)
		{
			GameObject canvas = SessionAssistant.main.BaseUI;
			Canvas canvasComponent = canvas.GetComponent<Canvas>();

			float divider = 1;

			RectTransform rect = dungeonCharacter.GetComponent<RectTransform>();
			float scale = 0;
			if (rect)
			{
				divider = 20;
				// UI target: sizeDelta 100x80 with scaleFactor 2 gives 200 / 20 = 10.
				float size = Mathf.Max(rect.sizeDelta.x, rect.sizeDelta.y) * canvasComponent.scaleFactor;
				scale = size / divider;
			}
			else
			{
				divider = 0.4f;
				BoxCollider2D[] collider = dungeonCharacter.GetComponents<BoxCollider2D>();
				if (collider.Length == 0)
				{
					collider = dungeonCharacter.GetComponentsInChildren<BoxCollider2D>();
				}
				// World target: the union of all BoxCollider2D bounds, so a largest side of 1.2
				// gives 1.2 / 0.4 = 3. With no colliders the scale stays 0.
				if (collider.Length > 0)
				{
					Bounds colliderBounds = collider[0].bounds;

					for (int i = 1; i < collider.Length; i++)
					{
						colliderBounds.Encapsulate(collider[i].bounds);
					}

					float size = Mathf.Max(colliderBounds.size.x, colliderBounds.size.y);
					scale = size / divider;
				}
			}

			Vector3 finishvector = new Vector3(scale, scale, scale);
			if (transform.localScale != finishvector)
			{
				StartCoroutine(ScaleSlowlyTo(finishvector));
			}
			else
			{
				transform.localScale = finishvector;
			}
		}
	}

	IEnumerator ScaleSlowlyTo(Vector3 finishScale)
	{
		float time = 0.5f;
		float timer = 0;

		Vector3 startScale = transform.localScale;

		while (timer <= 1)
		{
			// The timer grows by deltaTime / 0.5, so the ease takes about half a second; the
			// assignment after the loop lands exactly on the target.
			timer += Time.deltaTime / time;
			transform.localScale = Vector3.Lerp(startScale, finishScale, timer);
			yield return null;
		}

		transform.localScale = finishScale;
	}

	public void ScaleToZeroAndDestroy()
	{
		StartCoroutine(ScaleToZeroAndDestroyRoutine());
	}
	IEnumerator ScaleToZeroAndDestroyRoutine()
	{
		float time = 0.5f;
		float timer = 0;

		Vector3 startScale = transform.localScale;

		while (timer <= 1)
		{
			timer += Time.deltaTime / time;
			transform.localScale = startScale * (1 - timer);
			yield return null;
		}

		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		UIAssistant.onScreenResize -= SetQuadScale;
		QuadObjectsCount--;
	}
}
