/*
 * Binds a UI Toggle to one gameplay limitation: user changes go to the assigned mode popup, and
 * UpdateValue switches the toggle on when the profile and game variant match its type.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModeToggle : MonoBehaviour {
	public GameLimitationForUI GameplayType;
	public ChangeGamemodePopup ModePopup;

	private Toggle mToggle;
	/// <summary>
	/// Looked up on first use, so UpdateValue works even when it is called before Start.
	/// </summary>
	private Toggle MyToggle {
		get {
			if (mToggle == null) {
				mToggle = GetComponent<Toggle>();
			}
			return mToggle;
		}
	}

	public void SetPopup(ChangeGamemodePopup popup) {
		ModePopup = popup;
	}

	void Start () {
		// Once this listener is attached, isOn changes made by UpdateValue also reach the popup.
		MyToggle.onValueChanged.AddListener(ToggleValueChanged);

	}

	public void ToggleValueChanged(bool val) {
		if (ModePopup != null) {
			ModePopup.ToggleChanged(val, GameplayType);
		}
	}

	public void UpdateValue() {
		var isRelax = ProfileAssistant.main.local_profile.RelaxMode;
		// Relax mode takes priority: while it is on, only the Relax toggle is switched on;
		// otherwise the toggle matching DominantGameplayMode is. Toggles are never switched off
		// here, and NotifyToggleOn lets the group turn the other toggles off.
		switch (GameplayType) {
			case GameLimitationForUI.Relax:
			if (isRelax) {
				MyToggle.isOn = true;
				MyToggle.group.NotifyToggleOn(MyToggle);
			}
			break;
			case GameLimitationForUI.Moves:
			if (!isRelax && GameVariant.main.DominantGameplayMode == GameplayMode.Moves) {
				MyToggle.isOn = true;
				MyToggle.group.NotifyToggleOn(MyToggle);
			}
			break;
			case GameLimitationForUI.Time:
			if (!isRelax && GameVariant.main.DominantGameplayMode == GameplayMode.Time) {
				MyToggle.isOn = true;
				MyToggle.group.NotifyToggleOn(MyToggle);
			}
			break;
		}
	}
}
