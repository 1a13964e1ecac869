/*
 * Wires the attached Button's click to start the Share coroutine, and reports the share title and
 * description keys for score and reward to localization.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ShareButton : MonoBehaviour, INeedLocalization
{
	public enum Type
	{
		Score,
		Reward
	}

	public bool HideOnSuccess
	{
		get;
		set;
	}

	public Type type;

	void Awake()
	{
		// RequireComponent guarantees this Button exists, and Awake adds the listener once per
		// instance.
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	void OnClick()
	{
		StartCoroutine(Share());
	}

	private IEnumerator Share()
	{
		string kind = type == Type.Score ? "score" : "reward";
		bool? shared = null;
		FB.ShareLink(LocalizationAssistant.main["share_" + kind + "_title"], LocalizationAssistant.main["share_" + kind + "_description"], result => shared = result);
		while (shared == null)
			yield return null;
		if (shared.Value && HideOnSuccess)
			gameObject.SetActive(false);
	}

	List<string> INeedLocalization.RequriedLocalizationKeys()
	{
		return new List<string>
		{
			"share_score_title",
			"share_score_description",
			"share_reward_title",
			"share_reward_description"
		};
	}
}
