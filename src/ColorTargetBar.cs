/*
 * Shows six colour-target counters, copying each colour's count from SessionAssistant into its
 * label every frame and showing a slot only while that count is above -1000000. On enable it hides
 * all slots and stays idle unless a visible mask entry is one of the level's targets.
 */
using UnityEngine;
using TMPro;
using MEC;
using ObjectsPool;
using Berry.Utils;

public class ColorTargetBar : MonoBehaviour
{
	public Transform[] items;
	public TextMeshProUGUI[] counters;

	private ModeMask modeMask;
	int count;
	private bool active = true;
	private void Awake()
	{
		modeMask = GetComponent<ModeMask>();
	}

	private void OnEnable()
	{
		if (!modeMask)
			return;
		active = false;
		for (int i = 0; i < 6; i++)
			items[i].gameObject.SetActive(false);
		foreach (var f in modeMask.visibleMask)
		{
			if (LevelProfile.main.targets.Contains(f))
			{
				active = true;
				break;
			}
		}
	}

	private void Update()
	{
		if (!active)
			return;
		for (int i = 0; i < 6; i++)
		{
			count = SessionAssistant.main.countOfEachTargetCount[i];
			counters[i].text = count.ToString();
			items[i].gameObject.SetActive(count > -1000000);
		}
	}
}
