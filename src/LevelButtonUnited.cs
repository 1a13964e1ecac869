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
		int currLev = 0;
		if (allLevelsComplete) {
			currLev = UnityEngine.Random.Range(cycleFromLevel, ProfileAssistant.main.RealLocalProfile.levels.container.Count);
		} else {
			currLev = ProfileAssistant.main.local_profile.current_level;
		}
		LevelButton levButt = LevelMap.main.levelButtons.FirstOrDefault(x => x.RealLevelNumber == currLev && x.path == 0);
		if (!LevelMap.main.TimeTravelFinished() && levButt) {
			LevelMap.main.TryClickOnElement(levButt.transform, (tr) => tr.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver));
		}
	}
}
