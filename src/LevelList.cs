/*
 * Loads, switches and unloads the world map that sits under this object, along with the separate
 * "WorldLevels" object. On enable, the current map's prefab is created either from local prefab
 * arrays or from an asset bundle. The code then waits for the loading screen, restores input, and
 * on the first visit to a world runs its camera intro. LoadMap with a new index saves that map to
 * the profile, destroys the current content, deactivates this object and shows the "LevelList"
 * page again. CurrentMap is 1-based: map 3 uses array element 2.
 */
using System;
using System.Collections;
using AssetBundles;
using UnityEngine;

public class LevelList : MonoBehaviour
{
        public GameObject[] MapPrefabs;
        public GameObject[] LevelsPrefabs;

        /// <summary>
        /// int.MinValue means no map is loaded, so the next LoadMap call sees any index as new and
        /// reloads.
        /// </summary>
        int mCurrentMapIndex = int.MinValue;
        
        /// <summary>
        /// Static flag; set true on a map switch and by ShowPage with the given value.
        /// </summary>
        public static bool CheckBuildingStates = false;

        public void LoadMap(int mapIndex)
        {
            ProfileAssistant.main.local_profile.StartPage = PagesEnum.LevelList;

            if (mapIndex != mCurrentMapIndex)
            {
                LevelProfile.main = null;
                mCurrentMapIndex = mapIndex;
                ProfileAssistant.main.local_profile.CurrentMap = mCurrentMapIndex;
                // The profile is written before the content is destroyed, so the new map index is
                // stored.
                UserProfileUtils.WriteProfileOnDevice(ProfileAssistant.main.local_profile);

                // Only children with a LevelMap component are cleared and destroyed; other
                // children stay.
                foreach (Transform t in transform)
                {
                    LevelMap levelMap = t.GetComponent<LevelMap>();
                    if (levelMap)
                    {
                        levelMap.DestroyContent();
                        Destroy(t.gameObject);
                    }
                }
                // Deactivating runs OnDisable, which turns global interaction back on.
                gameObject.SetActive(false);
                DestroyLevelsObject();
                UIAssistant.main.ShowPage("Loading");
                CheckBuildingStates = true;
                UIAssistant.main.ShowPageWithAnimControlDelay("LevelList", false, true);
                // Returning here skips the achievement setup below, which runs only when the same
                // map is loaded again.
                return;
            }
            else
            {
                ProfileAssistant.main.local_profile.CurrentMap = mCurrentMapIndex;
                ShowPage(true);
            }

            int worldId = ProfileAssistant.main.local_profile.CurrentMap;
            AchievAssistant.main.CreateAndCheckAchievsForWorldById(worldId);
        }
        

        void Start()
        {
        }

        void OnEnable()
        {
            if (GameVariant.main.AssetsBundlesType == AssetsPathType.Local)
            {
                    StartCoroutine(LoadLocalMapPrefabRoutine());
            }
            else
            {
                    StartCoroutine(LoadMapPrefabRoutine());
            }
        }

        void OnDisable() 
        {
            ZXInteraction.SetGlobalInteraction(true);    
        }

        /// <summary>
        /// Waits up to 1.5 seconds while the loading screen is missing or still active; at 60
        /// frames per second that is about 90 frames. It then hides the "Loading" panel unless a
        /// field is being created, restores input, resets the field camera and runs FirstVisit.
        /// </summary>
        IEnumerator HideLoadingCoroutine()
        {
            float timer = 1.5f;

            while (timer > 0
                && (!LoadingScreen.main || LoadingScreen.main.gameObject.activeInHierarchy))
            {
                timer -= Time.deltaTime;
                yield return null;
            }

            if (!FieldAssistant.main.FieldCreation)
            {
                if (!LoadingScreen.main || LoadingScreen.main.gameObject.activeInHierarchy)
                {
                    UIAssistant.main.SetPanelVisible("Loading", false);
                }
            }

            ZXInteraction.SetGlobalInteraction(true, false);
            SessionAssistant.main.FieldCamera.transform.position = Vector3.zero;
                        
            FirstVisit();
        }

        void FirstVisit()
        {
            // A value of 0 means the world was never visited. The flag is saved before the camera
            // move starts, so the intro runs only once.
            var firstVisit = ProfileAssistant.main.RealLocalProfile.worldFirstVisits[mCurrentMapIndex];
            if (firstVisit == 0)
            {
                ProfileAssistant.main.RealLocalProfile.worldFirstVisits[mCurrentMapIndex] = 1;
                UserProfileUtils.WriteProfileOnDevice(ProfileAssistant.main.RealLocalProfile);

                CameraMover mover = LevelMap.main.CurrentLocation.GetComponentInChildren<CameraMover>();
                if (mover)
                {
                    // Input stays blocked while the camera moves; the callback restores it and
                    // then tries the first-level tutorial.
                    ZXInteraction.SetGlobalInteraction(false, false);
                    mover.Launch(() =>
                    {
                        ZXInteraction.SetGlobalInteraction(true, false);
                        LevelMap.main.TryShowFirstLevelTutorial();
                    });

                }

            }
        }

        public static void ShowPage(bool checkBuildingStates)
        {
            CheckBuildingStates = checkBuildingStates;
            UIAssistant.main.ShowPage("LevelList");
        }

        IEnumerator LoadLocalMapPrefabRoutine()
        {
            // Only builds a map when none exists under this object, so re-enabling keeps the map
            // that is already loaded.
            if (transform.childCount == 0)
            {
                DestroyLevelsObject();
                yield return CreateLevelsPrefab(ProfileAssistant.main.local_profile.CurrentMap);
                mCurrentMapIndex = ProfileAssistant.main.local_profile.CurrentMap;
                GameObject newMap = Instantiate(MapPrefabs[ProfileAssistant.main.local_profile.CurrentMap - 1], transform);

            }

            // Input stays off until HideLoadingCoroutine turns it back on.
            ZXInteraction.SetGlobalInteraction(false, false);
            StartCoroutine(HideLoadingCoroutine());

            SessionAssistant.main.ResetTempGameParams();
        }

        IEnumerator CreateLevelsPrefab(int world)
        {
            // World 0 is treated as world 1.
            if (world == 0)
            {
                world = 1;
            }

            GameObject worldPrefab = LevelsPrefabs[world - 1];

            var levelsObject = Instantiate(worldPrefab);
            levelsObject.name = "WorldLevels";


            Online.main.InitUsers();

            // Runs the profile's first pass while the "FirstPass" preference is not 1.
            if (PlayerPrefs.GetInt("FirstPass") != 1)
            {
                yield return ProfileAssistant.main.FirstPass();
            }
            

            ProfileAssistant.main.StartedFromEditor = false; 
        }

        IEnumerator LoadMapPrefabRoutine()
        {
            // At least world 1. For example, world 2 gives the prefab "Map2" in the bundle
            // "maps_new/map2".
            var world = Mathf.Max(1, ProfileAssistant.main.local_profile.CurrentMap);
            string prefabName = "Map" + world;

            if (transform.childCount == 0)
            {
                Action<float, string> progressAction = (pr, text) => {
                    if (LoadingScreen.main && LoadingScreen.main.gameObject.activeSelf)
                    {
                        // Progress of 0.9 already fills the bar. For example, 0.45 shows as 0.5,
                        // and anything above 0.9 is clamped to 1.
                        float normalizePr = Mathf.Clamp01(pr / 0.9f);
                        LoadingScreen.main.ProgressBar.value = normalizePr;
                    }
                };

                LoadingScreen.main.ProgressBar.gameObject.SetActive(true);

                mCurrentMapIndex = ProfileAssistant.main.local_profile.CurrentMap;
                yield return AssetBundleLoader.main.CreateWorldPrefab(ProfileAssistant.main.local_profile.CurrentMap, null, progressAction);

                yield return AssetBundleLoader.main.LoadPrefab<GameObject>("maps_new/" + prefabName.ToLower(), prefabName, (go) =>
                {
                    var newMap = Instantiate(go, transform);
                    // The bundle is unloaded right after its prefab has been instantiated.
                    AssetBundleManager.UnloadAssetBundle("maps_new/" + prefabName.ToLower());
                });
            }

            ZXInteraction.SetGlobalInteraction(false, false);
            StartCoroutine(HideLoadingCoroutine());

            SessionAssistant.main.ResetTempGameParams();
        }

        void DestroyLevelsObject()
        {
            // Empties the Level.all registry and removes "WorldLevels" at once. DestroyImmediate
            // is used so a new object with that name can be created in the same frame.
            Level.all.Clear();
            GameObject levelsObject = GameObject.Find("WorldLevels");
            if (levelsObject)
            {
                DestroyImmediate(levelsObject);
            }
        }

        public void UnloadCurrentWorld()
        {
            foreach (Transform tr in transform)
            {
                Destroy(tr.gameObject);
            }
            DestroyLevelsObject();
            // Resets the index, so the next LoadMap call reloads even for the same map.
            mCurrentMapIndex = int.MinValue;

            if (GameVariant.main.AssetsBundlesType != AssetsPathType.Local)
            {
                string prefabName = "Map" + ProfileAssistant.main.local_profile.CurrentMap;
                AssetBundleManager.UnloadAssetBundle("maps_new/" + prefabName.ToLower());
            }

            Resources.UnloadUnusedAssets();
        }
}
