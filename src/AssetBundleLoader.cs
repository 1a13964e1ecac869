/*
 * Loads the maps and art that come as asset bundles. There are no bundles here: an asset is the
 * view that the start registers with ContentAssistant under the same name.
 */
using System;
using System.Collections;
using UnityEngine;

public class AssetBundleLoader : MonoBehaviour
{
    public static AssetBundleLoader main;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Makes the levels of a world ("WorldLevels" from the "Levels" + world view).
    /// </summary>
    public IEnumerator CreateWorldPrefab(int world, Action loaded, Action<float, string> progress)
    {
        GameObject levels = Instantiate(ContentAssistant.main.GetPrefab("Levels" + world));
        levels.name = "WorldLevels";
        if (progress != null)
            progress(1f, string.Empty);
        if (loaded != null)
            loaded();
        yield break;
    }

    public IEnumerator LoadPrefab<T>(string assetBundleName, string assetName, Action<T> loaded) where T : UnityEngine.Object
    {
        GameObject prefab = ContentAssistant.main.GetPrefab(assetName);
        T asset = typeof(T) == typeof(GameObject) ? prefab as T : prefab.GetComponent(typeof(T)) as T;
        loaded(asset);
        yield break;
    }
}
