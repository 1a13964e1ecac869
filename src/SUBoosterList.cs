/*
 * Builds the row of booster icons shown before a level, runs the booster tutorial on its first
 * level, and flies the chosen boosters onto the board when the level starts. OnEnable makes one
 * icon per prefab and links each button back to this list. One frame later
 * CheckIfNeedAndCallTutotial matches the level against tutorials and may add a free booster to the
 * inventory. It then passes step indexes to the CallMapTutorial component. Show and
 * LaunchBoostersRoutine are static: they read the shared SUBoosterButton.bag of chosen ids and
 * keep interaction off until SUBoosterLauncher.FlyerCount is back to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using MEC;
using UnityEngine;

public class SUBoosterList : MonoBehaviour {

    [HideInInspector]
    public GameObject[] boosterPrefabsList; // префабы су-бустеров, заведенные через инспектор. скрыт.
    /// <summary>
    /// Cleared on every enable; ActivateFreeBoosterObject walks it to refresh each icon whose
    /// boosterItemId matches the tutorial booster.
    /// </summary>
    [HideInInspector]
    public List<GameObject> boosterRealObjList = new List<GameObject>(); // инстанцированные префабы.

    /// <summary>
    /// Entries are matched by tutorLevel against the current level number, and only the first match
    /// is used.
    /// </summary>
    public List<SUTutorData> tutorials;
    [HideInInspector]
    public bool isItLevelForBoosterTutor = false;
    [HideInInspector]
    public string CurrTutorBoosterId = string.Empty;

    CallMapTutorial currCMT;

    public TutorialTypeInfo LevSelPopupPlayTutor;

    private void OnEnable() {
        currCMT = null;
        boosterRealObjList.Clear();
        CurrTutorBoosterId = string.Empty;

        foreach (var boosterPrefab in boosterPrefabsList) { // создаем круглые иконки
            var boosterObj = Instantiate(boosterPrefab, Vector3.zero, Quaternion.identity, transform);
            // Removing the clone suffix keeps the icon's name equal to the prefab's, which is the
            // name FindDeepChild looks for when tutorial data names a target object.
            boosterObj.name = boosterObj.name.Replace("(Clone)", string.Empty);
            var boosterRect = boosterObj.GetComponent<RectTransform>();
            boosterObj.transform.localRotation = Quaternion.identity;
            boosterRect.localScale = new Vector3(1f, 1f, 1f);

            var boosterBtn = boosterObj.GetComponent<SUBoosterButton>(); // кнопка бустера
            boosterBtn.boosterList = this;
            boosterBtn.DefferedAwake();
        }

        // The check waits one frame so the new icons have finished starting before they are
        // searched.
        Timing.RunCoroutine(CheckTutorCoroutine());
    }

    /// <summary>
    /// A cut scene still playing is discarded unless the level-selected popup is the current page;
    /// all icons are destroyed so the next enable rebuilds them.
    /// </summary>
    private void OnDisable() {
        bool isItCurrentPopup = UIAssistant.main.GetCurrentPage() == "LevelSelectedPopup";

        if (MapCutScene.isPlaying && !isItCurrentPopup) {
            MapCutScene.main.DiscardTutorial();
        }

        foreach (Transform transf in transform) {
            Destroy(transf.gameObject);
        }
    }
    
    IEnumerator<float> CheckTutorCoroutine() {
        yield return Timing.WaitForOneFrame;
        if (gameObject.activeInHierarchy) {
            CheckIfNeedAndCallTutotial();
        }
    }

    public void CheckIfNeedAndCallTutotial() {
        if (MapCutScene.isPlaying) {
            if (MapCutScene.main.ActiveScenario != null) {
                return;
            }
        }

        IEnumerable<SUTutorData> tutors = from x in tutorials where x.tutorLevel == LevelProfile.main.levelNumber select x;
        // True only for world 1, path 0, stage 0; on any other stage this method changes nothing,
        // even when a tutorial has this level number.
        bool isWorld1FirstStage = LevelProfile.main.world == 1 && LevelProfile.main.path == 0 && LevelProfile.main.stageNumber == 0;

        if (tutors.Count() > 0 && isWorld1FirstStage) {
            SUTutorData target = tutors.FirstOrDefault();

            CurrTutorBoosterId = (target == null) ? string.Empty : target.boosterID;
            string typeTutAndParams = (target == null) ? string.Empty : target.tutorTypeAndParams;

            ////////////////////////////////////////////////////////////////////////////////////////////////////////
            /// Найти имя целевого обктекта бустера. Это потому что имя бустера в обучающей логике другое..
            string targetIconName = string.Empty;

            if (!string.IsNullOrEmpty(typeTutAndParams)) {
                // Scenarios are keyed by name followed by their params in one string; the matched
                // scenario supplies tutorTargetObjName, the icon's name under this list.
                MapCutScene.MapScenarioData scenario = MapCutScene.main.mapTutorList.Find(x => x.stringTutorName + x.GetParamsInOneString() == typeTutAndParams);
                targetIconName = scenario.tutorTargetObjName;
            }

            List<int> callTutIndexes = new List<int>();

            ////////////////////////////////////////////////////////////////////////////////////////////////////////
            /// Если есть обучения по открытию мап объекта.
            if (isWorld1FirstStage) {
                CallMapTutorial CMT = gameObject.GetComponent<CallMapTutorial>();

                currCMT = CMT;

                if (!string.IsNullOrEmpty(CurrTutorBoosterId)) {
                    // The same name-plus-params key finds the booster step in tutorialArray, and
                    // its index goes first in callTutIndexes.
                    int bsterIndex = Array.FindIndex(CMT.tutorialArray, x => x.tutTypeInfo.TutorialTypeId + x.GetParamsInOneString() == typeTutAndParams);
                    if (bsterIndex == -1) {
                        Debug.LogError("туториал не найден в CMT!");
                    }

                    callTutIndexes.Add(bsterIndex);
                }

                // The play-popup step is appended after the booster step, so the tutorial shows
                // them in that order.
                int plPopupIndex = Array.FindIndex(CMT.tutorialArray, x => x.tutTypeInfo.TutorialTypeId == LevSelPopupPlayTutor.TutorialTypeId);
                callTutIndexes.Add(plPopupIndex);

                // CanShowTutorial is asked only about the first index: the booster step when a
                // booster id exists, otherwise the play-popup step.
                if (CMT && CMT.CanShowTutorial(callTutIndexes[0])) {
                    if (!string.IsNullOrEmpty(CurrTutorBoosterId)) {
                        ///добавить для того, чтоб я его посчитал и заблокировал на уровне удаления при обучении (удаления с колбасных шоколадок)
                        ProfileAssistant.main.local_profile[CurrTutorBoosterId]++;

                        if (!ProfileAssistant.main.local_profile.inventoryItemsActivator.IsItemActivated(CurrTutorBoosterId)) {
                            ProfileAssistant.main.local_profile.inventoryItemsActivator.ActivateExistanceItem(CurrTutorBoosterId);
                        }

                        ProfileAssistant.main.SaveUserInventory();

                        ActivateFreeBoosterObject(CurrTutorBoosterId, targetIconName);
                    }

                    CMT.OpenMapObjTutorial(callTutIndexes);
                }
                else { // бустер нужно разблокировать
                    if (!string.IsNullOrEmpty(CurrTutorBoosterId)) {
                        ActivateFreeBoosterObject(CurrTutorBoosterId, targetIconName);
                    }
                }
            }

            // Inside this branch isWorld1FirstStage is true, so the free mark is cleared only when no
            // booster id was found.
            bool itIsNotCareCutScen = isWorld1FirstStage && !string.IsNullOrEmpty(CurrTutorBoosterId);
            if (!itIsNotCareCutScen) {
                DeactivateFreeBombsObject(CurrTutorBoosterId, targetIconName);
            }
        }
    }

    /// <summary>
    /// Every icon with the matching item id is refreshed first. Then the icon named targetName is
    /// flagged free and registered with the current Level as a reward booster, along with its
    /// sprite and the values 0 and 3.
    /// </summary>
    void ActivateFreeBoosterObject(string itemID, string targetName) {
        Transform t = (targetName == null) ? null : transform.FindDeepChild(targetName);

        foreach (var boosterObj in boosterRealObjList) { // переделываем иконки бустеров
			var boosterBtn = boosterObj.GetComponent<SUBoosterButton>(); // кнопка бустера

            if (boosterBtn != null) {
                if (boosterBtn.boosterItemId == itemID) {
                    boosterBtn.SetActivity();
                    boosterBtn.ShowingLogic();
                }
            }
        }


		if (t) {
            SUBoosterButton sb = t.GetComponent<SUBoosterButton>();

            sb.FreeBooster = true;
            sb.RefreshFreeSUBooster();

			Level lev = Level.all[LevelProfile.main.level];

			Sprite sprite = sb.visualPartIcon;
			lev.SetRewardBoosterPrefab(sb.boosterItemId, sprite, 0, 3);// сетятся в Level.cs
		}
	}

    void DeactivateFreeBombsObject(string itemID, string targetName) {
        Transform t = transform.FindDeepChild(targetName);

        if (t) {
            SUBoosterButton sb = t.GetComponent<SUBoosterButton>();

            sb.FreeBooster = false;
            sb.RefreshFreeSUBooster();
        }
    }

    /// <summary>
    /// Does nothing when no boosters were chosen; otherwise NeedDelayCutScene stays set until the
    /// launch routine ends.
    /// </summary>
    public static void Show() {
		if (SUBoosterButton.bag.Count > 0) {
            Timing.RunCoroutine(LaunchBoostersRoutine());
            SessionAssistant.main.NeedDelayCutScene = true;
        }
    }

    static IEnumerator<float> LaunchBoostersRoutine() {
        SessionAssistant.main.CriticalOperation = true;
        SessionAssistant.main.interaction = false;
        while (CPanel.uiAnimation > 0 || !FieldAssistant.main.FieldAppeared) { yield return 0; }

        string pageName = "SUBoostersOnStartLevel";

		UIAssistant.main.ShowPage(pageName);

        GameObject page = GameObject.Find(pageName);
        if (!page) { yield break; }

        SUBoosterLauncher[] flyers = page.GetComponentsInChildren<SUBoosterLauncher>(true);
		List<SUBoosterLauncher> flyersForLaunch = new List<SUBoosterLauncher>();

		// Only launchers whose BoosterId is in the bag are shown and launched; the rest are
		// hidden.
		foreach (var flyer in flyers) {
			if(SUBoosterButton.bag.Contains(flyer.BoosterId)) {
				flyer.gameObject.SetActive(true);
				flyersForLaunch.Add(flyer);
			}
			else {
				flyer.gameObject.SetActive(false);
			}
		}

        while (CPanel.uiAnimation > 0) { yield return 0; }
        yield return Timing.WaitForSeconds(1f);
        // Reset before launching; the wait below lasts until the launchers bring the count back to
        // zero.
        SUBoosterLauncher.FlyerCount = 0;

        foreach (var flyer in flyersForLaunch) {
			flyer.Launch();
		}

        UIAssistant.main.SetPanelVisible(pageName, false);
        while (SUBoosterLauncher.FlyerCount > 0) { yield return 0; }
        SessionAssistant.main.interaction = true;
        SessionAssistant.main.NeedDelayCutScene = false;
        SessionAssistant.main.CriticalOperation = false;

        DebugHelper.Log(DebugName.SUBooster, "конец работы су-бустеров. разрешили interaction.");
    }
}

[Serializable] // вписываем вручную.
public class SUTutorData {
    public string boosterID;
    public int tutorLevel;
    public string tutorTypeAndParams; // типы обучений и параметры у него.
    // ес-но однозначные связки должны быть. И в целом индексы связок не должны сбиться.
}
