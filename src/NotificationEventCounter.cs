/*
 * Displays a count passed in by the caller and shows its direct children only when that count is
 * above zero.
 */
using TMPro;
using UnityEngine;

public class NotificationEventCounter : MonoBehaviour
{
    public TextMeshProUGUI Label;

    void Awake()
	{

	}

	void OnEnable()
	{

	}

	public void UpdateCounter(int count)
	{
		if (Label)
		{
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(count > 0);
			}
			Label.text = count.ToString();
		}
	}
}
