/*
 * Looks up prefabs by id inside named ItemPrefabs containers obtained from ContentAssistant; only
 * the "BackgroundPrefabs" container is reachable from outside.
 */
using System;
using System.Linq;
using UnityEngine;

public class ItemPrefabs : MonoBehaviour
{
        [SerializeField]
        public ItemInfo[] Prefabs;


        static ItemPrefabs ItemPrefab(string itemPrefabsName)
        {
            return ContentAssistant.main.GetPrefab<ItemPrefabs>(itemPrefabsName);
        }

        /// <summary>
        /// Returns null when the container is missing or no id matches; with duplicate ids, the
        /// first match wins.
        /// </summary>
        static GameObject FindPrefab(ItemPrefabs prefabContainer, string prefabName)
        {
            if (prefabContainer)
            {
                var info = prefabContainer.Prefabs.FirstOrDefault(x => x.ItemID == prefabName);
                if (info != null)
                {
                    return info.PrefabRef;
                }
            }

            return null;
        }


        public static GameObject FindBackgroundPrefab(string name)
        {
            var backgrounds = ItemPrefab("BackgroundPrefabs");
            return FindPrefab(backgrounds, name);
        }
        
        [Serializable]
        public class ItemInfo
        {
            public string ItemID;
            public GameObject PrefabRef;
        }
}
