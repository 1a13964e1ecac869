/*
 * Hands out the game's prefabs by name: the prefab itself, or a new copy of it in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ContentAssistant : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it holds the last instance awakened and stays null for calls made before
    /// any Awake.
    /// </summary>
    public static ContentAssistant main;

    public List<GameObject> cItems = new List<GameObject>();

    void Awake()
    {
        main = this;
    }

    public GameObject GetPrefab(string prefabName)
    {
        // Find returns the first entry with that exact name, so among duplicate names the earlier
        // one in cItems wins; a miss logs an error and returns null.
        GameObject prefab = cItems.Find(x => x.name == prefabName);
        if (prefab == null)
            Debug.LogError("No prefab " + prefabName);
        return prefab;
    }

    public T GetPrefab<T>(string prefabName) where T : Component
    {
        GameObject prefab = GetPrefab(prefabName);
        return prefab ? prefab.GetComponent<T>() : null;
    }

    public GameObject GetItem(string prefabName)
    {
        GameObject prefab = GetPrefab(prefabName);
        if (prefab == null)
            return null;
        GameObject item = Instantiate(prefab);
        // Instantiate adds "(Clone)" to the copy's name; restoring the prefab's name keeps the
        // copy named as it was asked for.
        item.name = prefab.name;
        return item;
    }

    public T GetItem<T>(string prefabName) where T : Component
    {
        GameObject item = GetItem(prefabName);
        return item ? item.GetComponent<T>() : null;
    }

    public List<string> GetPrefabsNamesByPrefix(string prefix)
    {
        // The match is case-sensitive; an empty prefix returns every prefab's name.
        return cItems.Where(x => x.name.StartsWith(prefix)).Select(x => x.name).ToList();
    }
}
