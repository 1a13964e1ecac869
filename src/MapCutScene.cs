/*
 * Runs sequences of map tutorial steps. PlayScenario matches each id against mapTutorList entries
 * and wraps each match in a map or UI step object, then one coroutine runs the steps in order.
 * Each step locks input, waits for its target object, moves the camera, fades in a fog that leaves
 * the target visible and shows a window. It then waits for an element click, the Continue button
 * or a finished cartoon. The static isPlaying flag and ZXInteraction camera control cover the
 * whole sequence, and DiscardTutorial ends it early while raising the same finish events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public class MapCutScene : MonoBehaviour
{
	/// <summary>
	/// Set by the last Awake to run; the step classes reach the cameras through it.
	/// </summary>
	public static MapCutScene main = null;
	
	[Serializable]
	public class SortingUILayerForObject
	{
		public GameObject gameObj;
		public int sortingLayer;
	}
    
	/// <summary>
	/// When false, PlayScenario returns without starting anything.
	/// </summary>
	public bool TurnOn = true;
	
	/// <summary>
	/// Step lookup in CreateMapScenList matches on stringTutorName, not on this enum.
	/// </summary>
	public enum MapTutorialType
	{
		None = 0,
		Tut_SelectMine_1,
		Tut_SelectMine_2,
		Tut_LevelSelectedPopUp,
		Tut_NoMoreMovesPopUp,
		Tut_CharacterOnMap,
		Tut_ChestClick2Open,
		Tut_BuildingClick2Buy,
		Tut_MineCollectWorkers,
		Tut_MineClick2Build,
		Tut_BonusClick2Get,
		Tut_BonusEmptyClickToGet,
		Tut_OpenPortal,
		Tut_SelectSecondMap,
        Tut_AirBuildingBuy,
        Tut_FreeTraveling,
        Tut_HelpCharacter,
		Tut_ChestResources,
		Tut_MineResources,
		Tut_AltarCollectStones,
		Tut_FirstLevel,
		Tut_BanditPlay,
		Tut_LevSelPopUp_Ladybird,
		Tut_LevSelPopUp_Lightning,
		Tut_LevSelPopUp_Plasma,
		Tut_LevSelPopUp_FreezeTime,
		Tut_LevSelPopUp_NuclearBomb,
		Tut_LevSelPopUp_Play,    
	}
	
	/// <summary>
	/// Picks the step class (Map gives MapScenarioActionMap, UI gives MapScenarioActionUI) and the
	/// kind of fog that Run shows.
	/// </summary>
	public enum MapTutCameraType
	{
		Map = 0,
		UI
	}
	
	[Serializable]
	public class MapScenarioData
	{
		public MapTutorialType tutorName;
		public string stringTutorName = string.Empty;
		/// <summary>
		/// Joined onto stringTutorName with no separator to form the id, e.g. "Tut_Mine" with
		/// params {"_", "2"} matches "Tut_Mine_2".
		/// </summary>
		public string[] stringTutorNameParams;
		public Transform tutorWind;
		public List<Transform> tutObjectsMagnetizedToTarget = new List<Transform>();
		/// <summary>
		/// Name of a child searched at any depth under the target object; when found, the fog and
		/// the magnetized objects centre on it instead of the whole target.
		/// </summary>
		public string tutorTargetPoint = string.Empty;
		public string tutorTargetObjName = string.Empty;
		/// <summary>
		/// Takes precedence over tutorTargetObjName when set.
		/// </summary>
		public Transform tutorTargetObjTransform = null;
		public MapTutCameraType tutorCameraType;
		/// <summary>
		/// Seconds that input stays locked after the window appears; it runs alongside the wait for
		/// a click.
		/// </summary>
		public float ClickAbilityDelay;
		public bool EnableFog = true;
		public WaitForClickType WaitClickType;
		public GameObject CustomUIFog;
		public List<GameObject> ObjectsForReturnClickableZone = new List<GameObject>();
		public List<SortingUILayerForObject> sortingLayersDuringTutorSet;
		public List<SortingUILayerForObject> sortingLayersAfterTutorSet;
		public LocalizedField tutWinText;
		/// <summary>
		/// Seconds that Run blocks, with input locked, before showing the fog.
		/// </summary>
		public float DelayBeforeTutor;
		
		/// <summary>
		/// With null params this returns an empty string, so the id is stringTutorName alone.
		/// </summary>
		public string GetParamsInOneString()
		{
			string tempString = string.Empty;
			if (stringTutorNameParams != null)
			{
				tempString = string.Join(string.Empty, stringTutorNameParams);
			}
			
			return tempString;
		}
		
		/// <summary>
		/// The array and lists are new containers, but their elements and the other references are
		/// shared with the source. The two list fields copied without a null check must be non-null
		/// here.
		/// </summary>
		public MapScenarioData Copy()
		{
			var s = new MapScenarioData();
			
			s.tutorName                 = tutorName;
			s.stringTutorName           = stringTutorName;
			s.stringTutorNameParams     = stringTutorNameParams == null ? null : (string[])stringTutorNameParams.Clone();
			s.tutorWind                 = tutorWind;
			s.tutObjectsMagnetizedToTarget = tutObjectsMagnetizedToTarget.ToList();
			s.tutorTargetPoint          = tutorTargetPoint;
			s.tutorTargetObjName        = tutorTargetObjName;
			s.tutorTargetObjTransform   = tutorTargetObjTransform;
			s.tutorCameraType           = tutorCameraType;
			s.ClickAbilityDelay         = ClickAbilityDelay;
			s.EnableFog                 = EnableFog;
			s.WaitClickType             = WaitClickType;
			s.CustomUIFog               = CustomUIFog;
			s.ObjectsForReturnClickableZone = ObjectsForReturnClickableZone.ToList();
			s.tutWinText            	= tutWinText;
			s.DelayBeforeTutor			= DelayBeforeTutor;
			s.sortingLayersDuringTutorSet = sortingLayersDuringTutorSet == null ? null : sortingLayersDuringTutorSet.ToList();
			s.sortingLayersAfterTutorSet  = sortingLayersAfterTutorSet == null ? null : sortingLayersAfterTutorSet.ToList();
		    
			return s;
		}
	}
    
	[HideInInspector]
	public List<MapScenarioData> mapTutorDataList = new List<MapScenarioData>();
	
	public Camera				fogMaskCamera;
	public Camera				fieldCamera;
	
	/// <summary>
	/// Searched by CreateMapScenList; ClearMapTutorList empties it.
	/// </summary>
	public List<MapScenarioData>	mapTutorList = new List<MapScenarioData>();
	
	public Button              	continueButton;
	
	public GameObject           fogAlphaQuadPrefab;
	
	/// <summary>
	/// Fog quads added by ShowFogAroundTarget; DestroyActiveQuads destroys them and empties the
	/// list.
	/// </summary>
	public List<GameObject>    	quadItemList = new List<GameObject>();
	
	public GameObject			fogMask;
	public GameObject			mask;
	public GameObject			BlackObject;

	public GameObject           UIFog;
	/// <summary>
	/// The custom UI fog currently in use, or null when the default UIFog is in use or none is
	/// showing.
	/// </summary>
	public GameObject           CustomUIFog;
	
	/// <summary>
	/// An empty list means every map object is clickable; see CanClickMapObj.
	/// </summary>
	public List<GameObject> clickableMapObjList = new List<GameObject>();
	
	public static bool	    isPlaying;

	public Camera	    	mapCamera;
	
	/// <summary>
	/// Set by the public callbacks and polled each frame by the Wait coroutines; each wait clears
	/// its flag first, so an earlier click does not count.
	/// </summary>
	private bool clickedContinue;
	private bool clickedElement;
	private bool cartoonFinished;
	
	/// <summary>
	/// A click held back during the last step until the level list is shown again.
	/// </summary>
	private Transform mElementForClick;
	private Action<Transform> mClickCallback;
	
	public delegate void FinishDelegate();
	
	/// <summary>
	/// OnFinishEvent fires after each step; OnFinishScenarioEvent fires once per sequence.
	/// </summary>
	public event FinishDelegate OnFinishEvent;
	public event FinishDelegate OnFinishScenarioEvent;

	/// <summary>
	/// True while waiting for Continue or a cartoon; CanClickMapObj then refuses every object.
	/// </summary>
	public bool isMapLocked;
	
	public MapScenarioActionBase ActiveScenario;
	public MapScenarioActionBase lastScenarioInSequence;
	/// <summary>
	/// Set when the sequence hid the level list and must show it again after its last step.
	/// </summary>
	public bool needShowLevelListInTheEnd;
	
	static Callback<Transform> onElementShowCallaback;
	
	private Coroutine scenarioRoutine;

	void Awake()
	{
		main = this;
		// A new start has no tutorial playing, whatever an earlier one left.
		isPlaying = false;
		continueButton.gameObject.SetActive(false);
		// Replaces the inspector value with the child named "black" under fogMask, whose
		// SpriteRenderer the black fades use.
		BlackObject = fogMask.transform.FindDeepChild("black").gameObject;
	}

	public void PlayScenario(List<string> tutorialIds)
	{
		if (!TurnOn || tutorialIds.Count == 0)
			return;

		var mapActList = CreateMapScenList(tutorialIds);

		// Kept so DiscardTutorial can stop it; a second call overwrites the handle.
		scenarioRoutine = StartCoroutine(ScenarioRoutine(mapActList));
	}
	
	private List<MapScenarioActionBase> CreateMapScenList(List<string> tutorialIds)
	{
		var mapActList = new List<MapScenarioActionBase>();

		foreach(var type in tutorialIds)
		{
			MapScenarioActionBase mapAct = null;
			// Find returns the first matching entry, or null when none matches.
			var data = mapTutorList.Find(x =>
			                          {
										  return x.stringTutorName + x.GetParamsInOneString() == type;
			                          });
            
			if (data.tutorCameraType == MapTutCameraType.Map)
			{
				mapAct = new MapScenarioActionMap();
			}
			else if (data.tutorCameraType == MapTutCameraType.UI)
			{
				mapAct = new MapScenarioActionUI();
			}
			// Init runs before data is assigned, so it cannot read data.
			mapAct.Init();
			mapAct.data = data;
            mapActList.Add(mapAct);
		}
		
		return mapActList;
	}
	
	private void HideUIMenuIfNeed(List<MapScenarioActionBase> aList)
	{
		needShowLevelListInTheEnd = false;
		
		var levelListPanal = UIAssistant.main.GetCPanelByName("LevelListUI");
		bool hasUITutor = false;
		foreach(var scen in aList)
		{
			if (scen.data.tutorCameraType == MapTutCameraType.UI)
			{
				hasUITutor = true;
			}
		}
		
		// The panel counts as shown when it is active and not on its hide clip. It is hidden only
		// when no step in the sequence uses the UI camera.
		var needHide = levelListPanal.gameObject.activeSelf && levelListPanal.currentClip != levelListPanal.hide;
		if (needHide && !hasUITutor)
		{
			needShowLevelListInTheEnd = true;
			UIAssistant.main.SetPanelVisible("LevelListUI", false);
		}
	}

	IEnumerator ScenarioRoutine(List<MapScenarioActionBase> actions)
	{
		AttuneMask();
		isPlaying = true;
		ZXInteraction.ControlCameraEnabled = false;

		HideUIMenuIfNeed(actions);
        
		for(int i = 0; i < actions.Count; i++)
		{
			// Recorded before the last step runs, so TutElementFinish and ElementClicked can
			// recognise it.
			if (i == actions.Count - 1)
			{
				lastScenarioInSequence = actions[i];
			}
			
			// Yielding the nested routine makes each step finish before the next one starts.
			yield return Run(actions[i]);
		}
		isPlaying = false;
		ZXInteraction.ControlCameraEnabled = true;
		
		if (OnFinishScenarioEvent != null)
		{
			OnFinishScenarioEvent();
		}
	}
	
	public void DiscardTutorial()
	{
        DebugHelper.LogFormat(DebugName.MapTutorials, " DiscardTutorial begin ActiveScenario = {0}", ActiveScenario);

		// Captured before clearing, so the sequence end event fires only if a sequence was
		// actually running.
		bool wasPlaying = isPlaying;
		isPlaying = false;
		ZXInteraction.ControlCameraEnabled = true;
		// The discarded scenario's routine would go on waiting and act on a later tutorial's clicks.
		if (scenarioRoutine != null)
			StopCoroutine(scenarioRoutine);
		UIAssistant.onScreenResize -= UpdateCameraPosition;
		ZXInteraction.SetGlobalInteraction(true, true);

		continueButton.gameObject.SetActive(false);
		isMapLocked = false;
		if (ActiveScenario == lastScenarioInSequence)
		{
			if (needShowLevelListInTheEnd)
			{
				UIAssistant.main.SetPanelVisible("LevelListUI", true);
				// Shows the level list again and replays any click deferred by ElementClicked.
				StartCoroutine(ElementClickRoutine());
			}
		}
		if (ActiveScenario != null)
		{
			ActiveScenario.ReturnClickableZone();
			// Started without waiting, so the window fades after ActiveScenario is cleared below.
			StartCoroutine(Hide(ActiveScenario.tutorWin));
		}
		if (OnFinishEvent != null)
		{
		    OnFinishEvent();
		}
		// The stopped routine would have told the scenario's end: the map event that opened it goes on.
		if (wasPlaying && OnFinishScenarioEvent != null)
		{
			OnFinishScenarioEvent();
		}
		ActiveScenario = null;
		
        DebugHelper.LogFormat(DebugName.MapTutorials, "DiscardTutorial - ActiveScenario = null");
	}

	void AttuneMask()
	{
		// With MirrorTransform off, the mask stays at the origin; ShowFogAroundTarget later sets
		// its scale.
		mask.GetComponent<MirrorTransform>().enabled = false;
		mask.transform.position = new Vector3(0, 0, 0);
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// On a match, stores the child as targetPoint and returns it. Otherwise it returns null and
	/// leaves targetPoint unchanged. It needs targetObj to be set whenever tutorTargetPoint is
	/// non-empty.
	/// </summary>
	public GameObject FindTargetPoint(MapScenarioActionBase a)
	{
		if (!string.IsNullOrEmpty(a.data.tutorTargetPoint))
		{
			var target = a.targetObj.transform.FindDeepChild(a.data.tutorTargetPoint);
			if (target)
			{
				a.targetPoint = target.gameObject;
				return a.targetPoint;
			}
		}
		return null;
	}

	IEnumerator Run(MapScenarioActionBase act)
	{
		// Input stays off through setup and is turned back on once the window is shown.
		ZXInteraction.SetGlobalInteraction(false, false);

		act.CustomUIFog = act.data.CustomUIFog;
		
		if(act.data.tutorTargetObjTransform)
		{
			act.targetObj = act.data.tutorTargetObjTransform.gameObject;
			FindTargetPoint(act);
		}
		else if (!string.IsNullOrEmpty(act.data.tutorTargetObjName))
		{
		    act.targetObj = GameObject.Find(act.data.tutorTargetObjName);
		    // Polls each frame, with no timeout, until the object exists and no panel animation is
		    // running.
		    while (act.targetObj == null || CPanel.uiAnimation > 0)
		    {
		        yield return null;
		        act.targetObj = GameObject.Find(act.data.tutorTargetObjName);
            }

            FindTargetPoint(act);
		}

		if(act.targetObj != null)
		{
			bool moveFinished = false;
			
			// NOTE: moving camera
			UIAssistant.onScreenResize += UpdateCameraPosition;
			act.MoveCameraToTarget((reached) =>
			{
				moveFinished=true;
			});
			// NOTE: moving camera
			
			while(!moveFinished)
			{
				yield return null;
			}
		}

		if (act.data.tutorWind != null)
		{
		    act.tutorWin = act.data.tutorWind.gameObject;
		    act.tutorialWindText = act.data.tutWinText;

			// Each magnetized object gets one MapTutMirrTransform (an existing one is reused). It
			// follows targetPoint, else targetObj, and is projected from the target's camera into
			// fieldCamera.
			foreach (var t in act.data.tutObjectsMagnetizedToTarget)
			{
				var mirr = t.gameObject.GetComponent<MapTutMirrTransform>();
				if (!mirr)
				    mirr = t.gameObject.AddComponent<MapTutMirrTransform>();
				mirr.sourceObj = act.targetPoint != null ? act.targetPoint.transform : act.targetObj != null ? act.targetObj.transform : null;
				mirr.sourceCamera = act.targetObjCamera;
				mirr.objCamera = fieldCamera;
			}
		}
		
		if (act.data.DelayBeforeTutor > 0)
		{
			// Blocks here, unlike ClickAbilityDelay, which is started without waiting.
			yield return LockAllInteractionOnTimeCoroutine(act.data.DelayBeforeTutor);
		}
		
		if (act.data.EnableFog)
		{
			act.AttuneCamera();
			if (act.targetPoint != null || act.targetObj != null)
			{
				// Map steps fade in the black sprite layer and then cut a quad around the target;
				// UI steps fade in a UI fog moved over the target.
				if (act is MapScenarioActionMap)
				{
					yield return ShowBlackBackFogSlowly();
			        ShowFogAroundTarget(act.targetPoint == null ? act.targetObj : act.targetPoint);
                }
				else if (act is MapScenarioActionUI)
				{
					ShowUIFogAroundTarget(act.targetPoint == null ? act.targetObj : act.targetPoint,
			            act.CustomUIFog);
				}
			}
		}

		// Set only after camera and fog, so screen resizes before this point do not move the
		// camera.
		ActiveScenario = act;
        DebugHelper.LogFormat(DebugName.MapTutorials, " 1 ActiveScenario = {0}", ActiveScenario);
        if (act.data.tutorWind != null)
		{
			act.tutorWin.SetActive(true);
			var anim = act.tutorWin.GetComponent<Animator>();
			if(anim)
			{
				anim.SetTrigger("Show");
			}
			if(act.tutorialWindText != null && act.tutorialWindText.Enabled)
			{
				var text = act.tutorWin.GetComponentInChildren<TextMeshProUGUI>();
				if(text)
				{
					text.text = act.tutorialWindText.GetText();
				}
			}
		}
		
		// If ClickAbilityDelay is above zero, the next call turns input off again for that many
		// seconds.
		ZXInteraction.SetGlobalInteraction(true, true);
        DebugHelper.LogFormat(DebugName.MapTutorials, " ZXInteraction = true");

		LockAllInteractionOnTime(act.data.ClickAbilityDelay);
		
		// A step that waits for an element click but has no target, or that has any other wait
		// type, ends here at once without calling TutElementFinish.
		if (act.targetObj != null && act.data.WaitClickType == WaitForClickType.WaitForElementClick)
		{
			act.ChangeClickableZone();
			yield return WaitElementClick();
		}
		else if (act.data.WaitClickType == WaitForClickType.WaitAnyClick)
		{
			yield return WaitContinueClick();
		}
		else if (act.data.WaitClickType == WaitForClickType.WaitCartoonsFinish)
		{
			yield return WaitCartoonsFinish();
		}

		UIAssistant.onScreenResize -= UpdateCameraPosition;

		ActiveScenario = null;
        DebugHelper.LogFormat(DebugName.MapTutorials, " 2 ActiveScenario = null");
    }
	
	/// <summary>
	/// Called on screen resize while a step runs; it moves the camera again and ignores the result.
	/// </summary>
	public void UpdateCameraPosition()
	{
		if (ActiveScenario != null)
			ActiveScenario.MoveCameraToTarget((reached) =>{});
	}
	
	void LockAllInteractionOnTime(float delay)
	{
		if (delay > 0)
			StartCoroutine(LockAllInteractionOnTimeCoroutine(delay));
	}
	
	/// <summary>
	/// Turns input off, waits the given seconds, then turns it on with the second argument false.
	/// </summary>
	static IEnumerator LockAllInteractionOnTimeCoroutine(float delay)
	{
		ZXInteraction.SetGlobalInteraction(false, false);
        DebugHelper.LogFormat(DebugName.MapTutorials, " ZXInteraction = false & force=false, WAIT={0}", delay);
		yield return new WaitForSeconds(delay);
		ZXInteraction.SetGlobalInteraction(true, false);
        DebugHelper.LogFormat(DebugName.MapTutorials, " ZXInteraction = true & force=false");
	}

	/// <summary>
	/// Destroys the quads and hides UIFog at once, then fades the black layer over 0.15 s before
	/// hiding the window. An Animator on the window or its child gets the "Hide" trigger; without
	/// one, the window is deactivated.
	/// </summary>
	IEnumerator Hide(GameObject tutor)
	{
		TurnOffLight();
		yield return HideBlackBackFogSlowly();
		if (tutor)
		{
			var anim = tutor.GetComponent<Animator>();
			if(!anim)
				anim = tutor.GetComponentInChildren<Animator>();
			if (anim)
			{
				anim.SetTrigger("Hide");			
			}
			else
			{
				tutor.SetActive(false);
			}
			
			var mirr = tutor.GetComponent<MapTutMirrTransform>();
			if (mirr)
			{
				UnityEngine.Object.Destroy(mirr);
			}
		}
		continueButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Ends a step: after the last step it shows the level list again if it was hidden, then
	/// restores the clickable zone, waits for Hide and raises OnFinishEvent.
	/// </summary>
	IEnumerator TutElementFinish()
	{
		if (ActiveScenario == lastScenarioInSequence)
		{			
			if (needShowLevelListInTheEnd)
			{
				UIAssistant.main.SetPanelVisible("LevelListUI", true);
				StartCoroutine(ElementClickRoutine());
			}
		}
		
		if (ActiveScenario != null)
		{
			ActiveScenario.ReturnClickableZone();
			yield return Hide(ActiveScenario.tutorWin);
		}
		if (OnFinishEvent != null)
		{
		    OnFinishEvent();
		}
	}

    /// <summary>
    /// Waits for panel animations to stop, then runs the held click unless the element's
    /// ITutorialClick refuses it. The held callback is cleared either way.
    /// </summary>
    IEnumerator ElementClickRoutine()
    {
        while (CPanel.uiAnimation > 0)
        {
            yield return null;
        }
        
        if (mClickCallback != null)
        {
            var tutorialClick = mElementForClick.GetComponent<ITutorialClick>();
            if (tutorialClick == null || tutorialClick.CanClickInTutorial())
            {
                mClickCallback(mElementForClick);
            }
        }
        mClickCallback = null;
    }

	public void UIClickable(bool clickable)
	{
		var baseUI = GameObject.FindGameObjectWithTag("BaseUI");
		if (baseUI)
		{
			var CanvasGroupObj = baseUI.GetComponent<CanvasGroup>();
			// Turns raycast blocking on or off for the whole canvas tagged BaseUI.
			CanvasGroupObj.blocksRaycasts = clickable;
		}
	}

	public void Continue()
	{
		clickedContinue = true;
	}
	
	public void CartoonFinished()
	{
		cartoonFinished = true;
	}

	public void ElementClicked()
	{
		clickedElement = true;
	}
	
	/// <summary>
	/// During the last step of a sequence that hid the level list, the callback is stored for
	/// ElementClickRoutine; otherwise it runs at once.
	/// </summary>
	public void ElementClicked(Transform tr, Action<Transform> callback)
	{
		clickedElement = true;
		if (isPlaying && needShowLevelListInTheEnd && ActiveScenario == lastScenarioInSequence)
		{
			mClickCallback = callback;
			mElementForClick = tr;
		}
		else if (callback != null)
		{
		    callback(tr);
		}
	}

	IEnumerator WaitContinueClick()
	{
		clickedContinue = false;
		isMapLocked = true;
		continueButton.gameObject.SetActive(true);
		while(!clickedContinue)
		{
			// Yielding 0 waits one frame, like null.
			yield return 0;
		}
		continueButton.gameObject.SetActive(false);
		isMapLocked = false;

		yield return TutElementFinish();
	}

	IEnumerator WaitElementClick()
	{
		clickedElement = false;
		while(!clickedElement)
		{
			yield return 0;
		}
		yield return TutElementFinish();
	}
	
	IEnumerator WaitCartoonsFinish()
	{
		cartoonFinished = false;
		isMapLocked = true;
		while(!cartoonFinished)
		{
			yield return 0;
		}
		
		yield return TutElementFinish();
		// Unlike WaitContinueClick, the lock is released only after the finish and Hide complete.
		isMapLocked = false;
	}

	public void ClearMapTutorList()
	{
		main.mapTutorList.Clear();
	}

	/// <summary>
	/// Fades out any UI fog in parallel, then takes the black sprite from 0 to destAlpha over 0.5
	/// s. The last frame can overshoot: at timer 0.99 with a step of 0.033, alpha is about
	/// destAlpha times 1.02.
	/// </summary>
	IEnumerator ShowBlackBackFogSlowly()
	{
		if (UIFog.activeInHierarchy)
		{
		    StartCoroutine(HideSomeUIFogSlowly(UIFog));
		}

        if (CustomUIFog != null && CustomUIFog.activeInHierarchy)
        {
            StartCoroutine(HideSomeUIFogSlowly(CustomUIFog));
        }
        
		fogMask.SetActive(true);
		float alpha = 0f;
		float destAlpha = .6039216f;
		
		var sr = BlackObject.GetComponent<SpriteRenderer>();
		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);

		float time = 0.5f;
		float timer = 0f;
		while(timer <= 1)
		{
			timer += Time.deltaTime / time;

			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, destAlpha * timer);
			
			yield return null;
		}

		// The custom fog's fade-out was started above, so it no longer counts as current.
		CustomUIFog = null;
	}

	public void ShowFogAroundTarget(GameObject target)
	{
		// The quad is parented under the fogMask child "FogAlphaSetup"; FogOfWarAlphaPositioner
		// keeps it on the target.
		GameObject fogQuad = GameObject.Instantiate(fogAlphaQuadPrefab, Vector3.zero, Quaternion.identity, fogMask.transform.Find("FogAlphaSetup"));
		fogQuad.transform.localScale = new Vector3(3f, 3f, 3f);
		var fogPositioner = fogQuad.GetComponent<FogOfWarAlphaPositioner>();
		if (fogPositioner)
			fogPositioner.dungeonCharacter = target.transform;
		
		quadItemList.Add(fogQuad);

		var uiBack = GameObject.FindGameObjectWithTag("BaseUIBack");
		Vector2 UISize = uiBack.GetComponent<RectTransform>().sizeDelta;
		Vector3 UIScale = uiBack.GetComponent<RectTransform>().localScale;
		// Height is the BaseUIBack height times its y scale, and width is twice that. For example,
		// sizeDelta.y 1920 with scale 0.005 gives 9.6 by 19.2.
		mask.transform.localScale = new Vector3(UISize.y * UIScale.y * 2f, UISize.y * UIScale.y, -1);
	}

    /// <summary>
    /// Fades out the black fog in parallel, activates the custom fog (else UIFog) and records it in
    /// CustomUIFog. It then fades every child Image from 0 to destAlpha over 0.3 s.
    /// </summary>
    IEnumerator ShowSomeUIFogSlowly(GameObject customFog)
    {
        if (fogMask.activeInHierarchy)
        {
            StartCoroutine(HideBlackBackFogSlowly());
        }
        
        GameObject currentFog = null;
        if (customFog != null)
        {
            customFog.SetActive(true);
            currentFog = customFog;
            CustomUIFog = customFog;
        }
        else
		{
            UIFog.SetActive(true);
            currentFog = UIFog;
            CustomUIFog = null;
        }
		
		float alpha = 0f;
        float destAlpha = .6039216f;
		
		var imagesToCh = new List<Image>();
        var imageChilds = currentFog.GetComponentsInChildren<Image>();
        foreach (var im in imageChilds)
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
            imagesToCh.Add(im);
        }
		
        float time = 0.3f;
        float timer = 0f;
        while(timer <= 1)
        {
            timer += Time.deltaTime / time;
			
            foreach (var im in imagesToCh)
			{
			    im.color = new Color(im.color.r, im.color.g, im.color.b, destAlpha * timer);
			}
            
            yield return null;
        }
    }
    
    private void ShowUIFogAroundTarget(GameObject target, GameObject customUIFogParam = null)
	{
	    var currentFog = customUIFogParam != null ? customUIFogParam : UIFog;
        var oppositeFog = customUIFogParam == null ? CustomUIFog : UIFog;
        // Fades in only when the chosen fog is inactive; a fog already showing is just moved to
        // the new target. The other fog is faded out first if it is visible.
        if (currentFog != null && !currentFog.activeInHierarchy)
		{
            if (oppositeFog != null && oppositeFog.activeInHierarchy)
			{
                StartCoroutine(HideSomeUIFogSlowly(oppositeFog));
			}

		    StartCoroutine(ShowSomeUIFogSlowly(currentFog));
		}
		
        currentFog.transform.position = target.transform.position;
		// The chosen fog must carry a MirrorTransform; it follows the target from now on.
		currentFog.GetComponent<MirrorTransform>().SourceObj = target.transform;
		currentFog.GetComponent<MirrorTransform>().mName = target.transform.name;
        var mirrorUIToUIScaleComp = currentFog.GetComponent<MirrorUIToUIScale>();
        if (mirrorUIToUIScaleComp)
        {
            mirrorUIToUIScaleComp.SourceObj = target.transform;
            mirrorUIToUIScaleComp.mName = target.transform.name;
        }

        // Null here means the default UIFog is in use.
        CustomUIFog = customUIFogParam;
	}
	
    /// <summary>
    /// Starts from destAlpha whatever the current alpha is, fades to 0 over 0.3 s and deactivates
    /// the fog. A custom fog also clears CustomUIFog.
    /// </summary>
    IEnumerator HideSomeUIFogSlowly(GameObject someUIFog)
    {
        float alpha = .6039216f;
        
        var imagesToCh = new List<Image>();
		var imageChilds = someUIFog.GetComponentsInChildren<Image>();
        foreach (var im in imageChilds)
        {
            im.color = new Color(im.color.r, im.color.g, im.color.b, alpha);
            imagesToCh.Add(im);
        }
		
        float time = 0.3f;
        float timer = 0f;
        while(timer <= 1)
        {
            timer += Time.deltaTime / time;
			
            foreach (var im in imagesToCh)
			{
			    im.color = new Color(im.color.r, im.color.g, im.color.b, alpha * (1 - timer));
			}
            
            yield return null;
        }
        
        someUIFog.SetActive(false);
        if (someUIFog != UIFog)
        {
            CustomUIFog = null;
        }
    }
	
	public void TurnOffLight()
	{
		DestroyActiveQuads();
	}

	/// <summary>
	/// Also hides the default UIFog at once, but not a custom fog.
	/// </summary>
	public void DestroyActiveQuads()
	{
	    foreach(var quad in quadItemList) 
		{
			Destroy(quad);
		} 
		quadItemList.Clear();
		
		UIFog.SetActive(false);
	}

	/// <summary>
	/// Fades the black sprite out over 0.15 s, then deactivates the whole fog mask.
	/// </summary>
	IEnumerator HideBlackBackFogSlowly()
	{
		float alpha = .6039216f;
		
		var sr = BlackObject.GetComponent<SpriteRenderer>();
		sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha);
		float time = 0.15f;
		float timer = 0f;
		while(timer <= 1)
		{
			timer += Time.deltaTime / time;
			
			sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, alpha * (1 - timer));
			
			yield return null;
		}
		
		fogMask.SetActive(false);
	}
	
	public bool CanClickMapObj(GameObject item)
	{
		if (isMapLocked)
			return false;
		if (clickableMapObjList.Count == 0)
			return true;

		return clickableMapObjList.Contains(item);
	}
	
	public bool IsDeactivated(string type)
	{
		// A tutorial counts as deactivated once its stored show count is above zero.
		int shows = ProfileAssistant.main.RealLocalProfile.GetMapTutorShows(type);
		return shows > 0;
	}
	
	public void DeactivateTutorial(string type)
	{
		// Marks the tutorial as shown once and saves at once, so IsDeactivated returns true for it
		// from then on.
		ProfileAssistant.main.RealLocalProfile.SetMapTutShows(type, 1);
		ProfileAssistant.main.SaveUserInventory();
	}
}
