/*
 * Registers this object's map tutorials with the shared MapCutScene and, when a matching scenario
 * is already running, points that scenario at this object. On enable, PostInit appends the current
 * map, object name and array index to each entry's params. It then copies the MapCutScene template
 * found by tutorial type id, applies the entry's settings to the copy and replaces any registered
 * entry with the same name and params. Enabling then re-binds a running scenario whose name and
 * params match an entry. OpenMapObjTutorialRoutine waits for cut scenes to end, deactivates fresh
 * entries that allow saving, and plays the combined ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public class CallMapTutorial : MonoBehaviour
{
        /// <summary>
        /// When true, Enabling skips its half-second wait and opens all entries through
        /// OpenMapObjTutorial at its end.
        /// </summary>
        public bool showOnStart;

        [SerializeField]
        public CallMapTutorialSet[] tutorialArray;        
		
		/// <summary>
		/// Set by Check when any checked entry was not yet deactivated, reset at the start of each
		/// OpenMapObjTutorialRoutine run, and read by PlanToRun.
		/// </summary>
		private bool active;
		
		private void OnEnable()
        {
            // Must come before the scenario match in Enabling, which compares params that include
            // the place params added here.
            PostInit();

            // Captured before the coroutine starts, so Enabling works on the scenario that was
            // active at enable time.
            MapScenarioActionBase currentDoScenarioAction = MapCutScene.main.ActiveScenario;

            Timing.RunCoroutine(Enabling(currentDoScenarioAction));            
            
        }
        
        public void PostInit()
        {

            // Position in tutorialArray; it becomes the last place param, so two entries of the
            // same type on one object still get distinct ids.
            int index = 0;

            if(tutorialArray == null)
                return;
            
            foreach (var tutorial in tutorialArray)
            {                
                // Null params start as an empty list, so an entry without params ends up with only
                // the three place params.
                List<string> listOfparams = tutorial.tutTypeInfoParams == null ? new List<string>() : tutorial.tutTypeInfoParams.ToList();
                string mapParam = ProfileAssistant.main.local_profile.CurrentMap.ToString();
                string objectParam = gameObject.name;
                string indexParam = index.ToString();
                // The place params added on an earlier enable give way to the current ones.
                if (tutorial.placeParamsAdded)
                    listOfparams.RemoveRange(listOfparams.Count - 3, 3);
                
                // Example: params {"a"} on map 2 for object "Card" at index 0 become
                // {"a","2","Card","0"}; a later enable trims them back to {"a"} before appending
                // again.
                listOfparams.Add(mapParam);
                listOfparams.Add(objectParam);
                listOfparams.Add(indexParam);
                // Written back so Enabling, Check, PlanToRun and CanShowTutorial all use the
                // extended params.
                tutorial.tutTypeInfoParams = listOfparams.ToArray();
                tutorial.placeParamsAdded = true;
                
                ConcatenateDataFromBerryPanelAndCMT(tutorial);

                index = index + 1;
            }     
       
        }

      private void ConcatenateDataFromBerryPanelAndCMT(CallMapTutorialSet tutorial)
      {
                // The template is looked up by tutorial type id; this entry's settings are then
                // applied to the result of Copy rather than to the found template.
                MapCutScene.MapScenarioData foundData_berrypanel = MapCutScene.main.mapTutorDataList.Find(x => x.stringTutorName == tutorial.tutTypeInfo.TutorialTypeId);

                MapCutScene.MapScenarioData newData_from_berrypanel_CMT = foundData_berrypanel.Copy();
                newData_from_berrypanel_CMT.tutorTargetObjTransform = tutorial.targetObject;
                newData_from_berrypanel_CMT.WaitClickType = tutorial.waitClickType;
                newData_from_berrypanel_CMT.tutWinText = tutorial.WinText;
                newData_from_berrypanel_CMT.DelayBeforeTutor = tutorial.DelayBeforeTutor;
                // A new array is built, so later edits to the entry's own params array do not
                // reach the registered data.
                newData_from_berrypanel_CMT.stringTutorNameParams = tutorial.tutTypeInfoParams == null ? null : new List<string>( tutorial.tutTypeInfoParams).ToArray();
                newData_from_berrypanel_CMT.sortingLayersDuringTutorSet = tutorial.sortingLayersDuringTutorSet;
                newData_from_berrypanel_CMT.sortingLayersAfterTutorSet = tutorial.sortingLayersAfterTutorSet;
                // The entry of an earlier enable (or of a map loaded before) gives way, so the tutorial targets this object.
                MapCutScene.main.mapTutorList.RemoveAll(x => x.stringTutorName == newData_from_berrypanel_CMT.stringTutorName
                    && x.GetParamsInOneString() == newData_from_berrypanel_CMT.GetParamsInOneString());
                // Because RemoveAll runs first, exactly one registered entry with this name and
                // params is left after each call.
                MapCutScene.main.mapTutorList.Add(newData_from_berrypanel_CMT);
      }

        
       /// <summary>
       /// Runs on MEC Timing and re-binds the captured scenario to this object's settings when it
       /// matches an entry. After that, it opens all entries if showOnStart is set.
       /// </summary>
       IEnumerator<float> Enabling(MapScenarioActionBase currentDoScenarioAction)
        {
            
            if (MapCutScene.isPlaying && currentDoScenarioAction == null && showOnStart == false)
            {
                yield return Timing.WaitForSeconds(0.5f);
            }
            
            if( MapCutScene.isPlaying 
                && currentDoScenarioAction != null)
            {
                foreach (var tutorItem in tutorialArray)
                {
                    bool identicallyParams = false;
                    // If either side has no params, nothing matches, so a scenario without params
                    // is never re-bound here.
                    if(currentDoScenarioAction.data.stringTutorNameParams != null && tutorItem.tutTypeInfoParams != null)
                    {
                         identicallyParams = currentDoScenarioAction.data.stringTutorNameParams.SequenceEqual(tutorItem.tutTypeInfoParams);
                    }
            
                    // Name and params must both match; because of PostInit's place params, the
                    // match is specific to this map, this object name and this array index.
                    if(currentDoScenarioAction.data.stringTutorName == tutorItem.tutTypeInfo.TutorialTypeId && identicallyParams)
                    {
                        

                        // Pairs with ChangeClickableZone below, which runs after the target and
                        // target point are replaced.
                        MapCutScene.main.ActiveScenario.ReturnClickableZone();

                        //сохраняем зеркальщика
                        MapTutMirrTransform[] tempTutorWinMirrs = currentDoScenarioAction.tutorWin.GetComponentsInChildren<MapTutMirrTransform>();


                        if (tutorItem.targetObject != null)
                        {
                            currentDoScenarioAction.targetObj = tutorItem.targetObject.gameObject;

                            currentDoScenarioAction.targetObj.SetActive(false);

                            yield return 0f;

                            currentDoScenarioAction.targetObj.SetActive(true);

                            DebugHelper.Log(DebugName.MapTutorials, "# target!=null : CMT >> OnEnable a.targetObj.Name = " + currentDoScenarioAction.targetObj.name);
                            MapCutScene.main.FindTargetPoint(currentDoScenarioAction);


                        }
                        else // targetObj==null
                        {
                            // The entry has no target set, so the target is found again by the
                            // name stored in the scenario data.
                            DebugHelper.Log(DebugName.MapTutorials,"# need find target AGAIN : CMT >> OnEnable transform.go.Name = " + transform.gameObject.name);

                            yield return 0f;

                            //может быть неактивным 
                            var childTarget = transform.FindDeepChild(currentDoScenarioAction.data.tutorTargetObjName);
                            //объект должен быть активен иначе Find не найден
                            if(childTarget == null)
                            {
                                // This scene-wide search is only tried when no descendant of this
                                // object has that name.
                                var sceneTarget = GameObject.Find(currentDoScenarioAction.data.tutorTargetObjName);
                                currentDoScenarioAction.targetObj = sceneTarget.gameObject;
                            }
                            else
                            {
                                currentDoScenarioAction.targetObj = childTarget.gameObject;
                            }

                            MapCutScene.main.FindTargetPoint(currentDoScenarioAction);
                        }
                        
                                         
                        // The same settings that ConcatenateDataFromBerryPanelAndCMT puts on
                        // registered copies are applied here to the scenario that is already
                        // running.
                        currentDoScenarioAction.data.sortingLayersDuringTutorSet = tutorItem.sortingLayersDuringTutorSet;
                        currentDoScenarioAction.data.sortingLayersAfterTutorSet = tutorItem.sortingLayersAfterTutorSet;

                        currentDoScenarioAction.data.tutWinText = tutorItem.WinText;

                        currentDoScenarioAction.data.DelayBeforeTutor = tutorItem.DelayBeforeTutor;

                        //приравниваем зеркальщика
                        foreach (var miror in tempTutorWinMirrs)
                        {
                            // The mirrors collected before re-binding now follow the target point
                            // if there is one, otherwise the target object, otherwise nothing.
                            miror.sourceObj = currentDoScenarioAction.targetPoint != null ? currentDoScenarioAction.targetPoint.transform : ((currentDoScenarioAction.targetObj != null) ? currentDoScenarioAction.targetObj.transform : null);
                        }                      

                        DebugHelper.LogFormat(DebugName.MapTutorials, "CallMapTutorial/Enabling/end - индикатор - ActiveScenario ={0}", MapCutScene.main.ActiveScenario);
                        
                        MapCutScene.main.ActiveScenario.ChangeClickableZone();

                    }
                }
            }


            if (showOnStart)
            {
                OpenMapObjTutorial();
            }
        }

        /// <summary>
        /// With null indexes, every entry is used in array order; otherwise only the listed indexes
        /// are used, in the order given. This runs as a Unity coroutine, so it stops if this object
        /// is deactivated.
        /// </summary>
        public void OpenMapObjTutorial(List<int> tutorialSequenceIndexes = null)
        {
            StartCoroutine(OpenMapObjTutorialRoutine(tutorialSequenceIndexes));
        }
        
        private IEnumerator OpenMapObjTutorialRoutine(List<int> tutorialSequenceIndexes)
        {
            // Polls once per frame until no cut scene is playing.
            while (MapCutScene.isPlaying)
            {
                yield return 0;
            }
			
			// Cleared so a result from an earlier run does not carry over.
			active = false;

            List<string> tutorialIds = new List<string>();
            if(tutorialSequenceIndexes == null)
            {
                foreach(var tutorialItem in tutorialArray)
                {
                    Check(tutorialItem); 
                }
                

                // PlanToRun does not check deactivation, so one fresh entry queues them all.
                // Example: if entry 0 is already deactivated and entry 1 is new, both ids go to
                // PlayScenario.
                if(active)
                {
                    foreach(var tutorialItem in tutorialArray)
                    {
                        PlanToRun(tutorialIds, tutorialItem);
                    }

                    MapCutScene.main.PlayScenario(tutorialIds);
                }
            }
            else
            {
                foreach(var item in tutorialSequenceIndexes)
                {
                    // Each index must be within tutorialArray, or the array access throws
                    // IndexOutOfRangeException.
                    Check(tutorialArray[item]);
                }

                if(active)
                {
                    foreach(var item in tutorialSequenceIndexes)
                    {
                        PlanToRun(tutorialIds, tutorialArray[item]);
                    }
                    MapCutScene.main.PlayScenario(tutorialIds);
                }

            }
        }

        
        /// <summary>
        /// The id is the type id followed by the joined params; for example, type "T" with
        /// {"a","2","Card","0"} gives "Ta2Card0". An entry with canSave off still sets active, but
        /// stays undeactivated, so it can play again on a later call.
        /// </summary>
        private void Check(CallMapTutorialSet tutorial)
        {
            string paramForCheckPart = GetParamsInOneString(tutorial);
            if (!MapCutScene.main.IsDeactivated(tutorial.tutTypeInfo.TutorialTypeId + paramForCheckPart))
            {
                if(tutorial.canSave)
                    MapCutScene.main.DeactivateTutorial(tutorial.tutTypeInfo.TutorialTypeId + paramForCheckPart);
                    
                active = true;
            }
        }

        /// <summary>
        /// Builds the same id string that Check uses, so PlayScenario receives the ids that were
        /// just deactivated.
        /// </summary>
        private void PlanToRun(List<string> tutorialIds, CallMapTutorialSet tutorialItem)
        {
            if (active)
            {
                var paramForID = GetParamsInOneString(tutorialItem);

                tutorialIds.Add(tutorialItem.tutTypeInfo.TutorialTypeId + paramForID);
            }
        }

        /// <summary>
        /// Joins with no separator, so {"ab","c"} and {"a","bc"} give the same string. Null params
        /// give an empty string, as in CallMapTutorialSet.GetParamsInOneString.
        /// </summary>
        public string GetParamsInOneString(CallMapTutorialSet tutorial)
        {
            string paramForID = string.Empty;
            if(tutorial.tutTypeInfoParams != null)
            {
                paramForID = String.Join(string.Empty,tutorial.tutTypeInfoParams);
            }
            return paramForID;
        }

        /// <summary>
        /// Returns false when tutorials are turned off. With index -1, it returns false if any
        /// entry is deactivated; otherwise it checks only that index. An empty array gives true.
        /// </summary>
        public bool CanShowTutorial(int index = -1)
        {            
            if (!MapCutScene.main.TurnOn)
            {
                return false;
            }

            if (index == -1) //if parameter index not sent
            {
                foreach(var tutorItem in tutorialArray)
                {
                    var paramID = GetParamsInOneString(tutorItem);
                    if (MapCutScene.main.IsDeactivated(tutorItem.tutTypeInfo.TutorialTypeId+paramID))
                    {
                        return false;
                    }
                }
                    
            }
            else
            {
                CallMapTutorialSet tutorItem = tutorialArray[index];
                var paramID = GetParamsInOneString(tutorItem);
                if (MapCutScene.main.IsDeactivated(tutorItem.tutTypeInfo.TutorialTypeId+paramID))
                {
                    return false;
                }
            }
            
            return true;
        }        
		
        public bool ContainsType(string type)
        {
            // Compares type ids only, so the params do not matter here.
            return tutorialArray.Any(x => x.tutTypeInfo.TutorialTypeId == type);
        }

		/// <summary>
		/// Settings for one tutorial on this object, edited in the inspector.
		/// </summary>
		[Serializable]
		public class CallMapTutorialSet
		{
            public MapCutScene.MapTutorialType tutorialType;
		    public TutorialTypeInfo tutTypeInfo;
            /// <summary>
            /// After PostInit, this ends with the map index, the object name and the array index.
            /// </summary>
            public string[] tutTypeInfoParams;

            public Transform targetObject;

            public WaitForClickType waitClickType;

            public LocalizedField WinText;
            /// <summary>
            /// When false, Check never deactivates this tutorial, so it stays playable.
            /// </summary>
            public bool canSave = true;

            [Tooltip("Задержка перед показом туториала с блокировкой действий юзера")]
            public float DelayBeforeTutor = 0.0f;

            [HideInInspector]
		    public List<MapCutScene.SortingUILayerForObject> sortingLayersDuringTutorSet;

            [HideInInspector]
            public List<MapCutScene.SortingUILayerForObject> sortingLayersAfterTutorSet;


            /// <summary>
            /// Not serialized, so it starts false on a freshly loaded object. It tells PostInit to
            /// replace the three place params it added before instead of appending more.
            /// </summary>
            [NonSerialized]
            public bool placeParamsAdded;

            public string GetParamsInOneString()
            {
                string paramForID = string.Empty;
                if(tutTypeInfoParams != null)
                {
                    paramForID = String.Join(string.Empty,tutTypeInfoParams);
                }
                return paramForID;
            }      
		}

}
