/*
 * Places the current level's background under this object each time it is enabled. The name comes
 * from the level's first stage profile. Depending on the game variant, the prefab is loaded from
 * local prefabs or from a per-map asset bundle. Without a level profile or a name, the current map
 * location's background is used instead. Only one instance is kept, and it is replaced when a
 * prefab with a different name arrives.
 */
using System.Collections;
using UnityEngine;

public class FieldBackground : MonoBehaviour {
    GameObject mBackground;

    void Awake() {

    }

    void OnEnable() {
        LoadBackground();
    }

    public void LoadBackground() {
        StartCoroutine(LoadBackgroundRoutine());
    }

    IEnumerator LoadBackgroundRoutine() {
        if (LevelProfile.main != null) {
            var profile = Level.all[LevelProfile.main.level].FirstStageProfile;
            var bgrdName = profile.backgroundName;

            if (!string.IsNullOrEmpty(bgrdName)) {

                if (GameVariant.main.AssetsBundlesType == AssetsPathType.Local) {
                    GameObject go = ItemPrefabs.FindBackgroundPrefab(bgrdName);
                    if (go) {
                        CreateBackground(go);
                    }
                    else {
                        Debug.LogErrorFormat(this, "Отсутствует префаб бэкраунда по ID {0} в префабе BackgroundPrefabs - проверить наличие этого ItemID и префаба к нему", bgrdName);
                    }
                }
                else {
                    // The bundle path carries the current map number, so map 3 gives
                    // levels_bg/map3_level_bg. A null result is only logged and leaves any
                    // existing background in place.
                    yield return AssetBundleLoader.main.LoadPrefab($"levels_bg/map{ProfileAssistant.main.RealLocalProfile.CurrentMap}_level_bg", bgrdName, (GameObject go) => {
                        if (go) {
                            CreateBackground(go);
                        }
                        else {
                            Debug.LogErrorFormat(this, "Отсутствует префаб бэкраунда {0} в Ассет бандл", bgrdName);
                        }
                    });
                }
            }
            else {
                CreateBackground(LevelMap.main.CurrentLocation.background);
            }
        }
        else {
            CreateBackground(LevelMap.main.CurrentLocation.background);
        }
    }

    private void CreateBackground(GameObject backgroundPrefab) {
        // A null prefab is ignored, so the old background stays.
        if (backgroundPrefab != null) {
            if (mBackground == null || mBackground.name != backgroundPrefab.name + "(Clone)") {
                if (mBackground)
                    Destroy(mBackground);

                mBackground = Instantiate(backgroundPrefab, transform);
            }
        }
    }

}
