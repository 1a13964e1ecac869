/*
 * Forwards a single map play button to the level button it stands for. It waits out map locks and
 * cut-scenes, then picks either the current level or, once everything is complete, a random replay
 * level. It clicks that button through the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using MEC;

public class LevelButtonUnited : MonoBehaviour {
	[Tooltip("после окончания игры зацикливаем уровни с указанного и до последнего")]
	public int cycleFromLevel;

	public void OnClick() {
		AudioAssistant.Shot("LevelButton");
		Timing.RunCoroutine(PassClickToRealLevelButton());
	}

	IEnumerator<float> PassClickToRealLevelButton() {
		while (MapCutScene.main.isMapLocked || MapCutScene.isPlaying) {
			yield return 0f;
		}
		bool allLevelsComplete = ProfileAssistant.main.RealLocalProfile.AllLevelsComplete();
		int currentLevel = 0;
		if (allLevelsComplete) {
			// The int Random.Range excludes its upper end, so the pick lies in [cycleFromLevel,
			// level count − 1].
			currentLevel = UnityEngine.Random.Range(cycleFromLevel, ProfileAssistant.main.RealLocalProfile.levels.container.Count);
		} else {
			currentLevel = ProfileAssistant.main.local_profile.current_level;
		}
		// For path 0, RealLevelNumber is levelNumber.
		LevelButton levelButton = LevelMap.main.levelButtons.FirstOrDefault(x => x.RealLevelNumber == currentLevel && x.path == 0);
		if (!LevelMap.main.TimeTravelFinished() && levelButton) {
			// The click reaches the button's OnClick by message, and only when a button was found
			// and time travel is not finished.
			LevelMap.main.TryClickOnElement(levelButton.transform, (tr) => tr.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
		}
	}
}
