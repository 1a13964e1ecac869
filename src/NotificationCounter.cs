/*
 * Adds up the saved notification counters named in CounterNames onto one badge label and shows or
 * hides its children by that sum. Every enabled counter subscribes to the static RefreshEvent, so
 * RefreshAll redraws all of them at once.
 */
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using System.Collections.Generic;

public class NotificationCounter : MonoBehaviour
{
	public NotificationCounterNames[] CounterNames;
	public TextMeshProUGUI Label;

	public delegate void RefreshDelegate();
	public static event RefreshDelegate RefreshEvent;

	/// <summary>
	/// Rebuilt from the profile on every update; a name listed twice in CounterNames makes
	/// Dictionary.Add throw.
	/// </summary>
	private Dictionary<NotificationCounterNames, int> mNotifications = new Dictionary<NotificationCounterNames, int>();

	void Awake()
	{

	}

	void OnEnable()
	{
		RefreshEvent += UpdateCounter;
		UpdateCounter();
	}

	void OnDisable()
	{
		RefreshEvent -= UpdateCounter;
	}

	public void UpdateCounter()
	{
		if (Label)
		{
			mNotifications.Clear();
			foreach (NotificationCounterNames counter in CounterNames)
			{
				mNotifications.Add(counter, ProfileAssistant.main.local_profile.NotificationCounters[counter]);
			}

			int total = 0;
			foreach (KeyValuePair<NotificationCounterNames, int> kvp in mNotifications)
			{
				// Negative values, such as the -1 written on clear, count as zero: values -1, 1
				// and 1 give a total of 2.
				total += Mathf.Max(0, kvp.Value);
			}
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(total > 0);
			}
			
			Label.text = total.ToString();
		}
	}

	public void ClearCounter()
	{
		foreach (NotificationCounterNames counter in CounterNames)
		{
			ProfileAssistant.main.local_profile.NotificationCounters[counter] = -1;
		}
		UserProfileUtils.WriteElementStates(true);
		UpdateCounter();
	}

	public static void RefreshAll()
	{
		if (RefreshEvent != null)
		{
			RefreshEvent.Invoke();
		}
	}
}
