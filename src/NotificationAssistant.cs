/*
 * Publishes the most recently awakened instance through the static main field so other scripts can
 * reach it.
 */
using UnityEngine;

public class NotificationAssistant : MonoBehaviour
{
	public static NotificationAssistant main;

	public NotificationCounter StoreCounter;

	void Awake()
	{
		main = this;
	}

	void OnEnable()
	{
	}

	public void UpdateCounters()
	{
	}
}
