using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class TrailerAssistant : MonoBehaviour
{
    public static TrailerAssistant main;

    public Trailer[] trailers;

    void Awake()
    {
        main = this;
    }

    /// <summary>
    /// Попытаться создать след на объекте
    /// </summary>
    /// <param name="fieldObject">Объект, на котором надо создать след</param>
    /// <param name="itemId">ID ресурса следа (если не задан - выбирается случайно)</param>
    /// <param name="usePercentOnField">Учитывать ли допустимый процент следов на поле</param>
    public static bool TryCreateNewTrailer(FieldObject fieldObject, string itemId = null, bool usePercentOnField = true)
    {
        if (main == null)
        {
            return false;
        }

        if (!fieldObject.TrailerAnchor || fieldObject.TrailerAnchor.childCount > 0)
        {
            return false;
        }

        LevelProfile currentLP = Level.all[LevelProfile.main.level].FirstStageProfile;

        // если в данном уровне след уже разбросан по полю то не создаем новый
        if (usePercentOnField)
        {
            float trailersPercent = currentLP.GetTrailersPercentOnField() / 100.0f;
            int trailersCount = ObjectBuffer.main.GetObjectsOfType<Trailer>(null).Count;

            if (trailersCount >= (int)(Slot.all.Count * trailersPercent))
            {
                return false;
            }
        }

        TrailerGroupItemInfo tgi = TrailerGroupsAssistant.main.GetGroupForLevelProfile(currentLP);
        if (tgi == null)
        {
            return false;
        }

        // если ID ресурса не задан - генерируем случайно с учетом вероятности
        if (string.IsNullOrEmpty(itemId))
        {
            List<string> ignoreList = fieldObject.GetResourceIgnoreList();

            List<TrailerItemInfo> items = tgi.TrailerItemInfoArray.Where(x => !ignoreList.Contains(x.ItemId)).ToList();

            int groupItemWeight = items.Sum(x => x.FieldPortion);

            int groupItemRandom = Random.Range(0, groupItemWeight);

            int weight = 0;

            foreach (var groupItem in items)
            {
                weight += groupItem.FieldPortion;

                if (groupItemRandom < weight)
                {
                    itemId = groupItem.ItemId;
                    break;
                }
            }
        }

        // проверяем, что данный ID есть в группе следов и в случае чего выводим ошибку
        if (!tgi.TrailerItemInfoArray.Exists(x => x.ItemId == itemId))
        {
            Debug.LogErrorFormat("Установленная на слоте подфишка {0} не соответствует группе подфишек {1} для уровня", itemId, tgi.Name);
        }

        // получаем имена всех префабов, начинающихся с "Trailer..."
        List<TrailerGenerator> prefabsList = new List<TrailerGenerator>();

        List<string> prefabNames = ContentAssistant.main.GetPrefabsNamesByPrefix("Trailer");

        // цикл для фильтрации префабов по свойству ItemID
        foreach (string name in prefabNames)
        {
            TrailerGenerator gen = ContentAssistant.main.GetPrefab<TrailerGenerator>(name);

            if (gen && gen.ItemID == itemId)
            {
                prefabsList.Add(gen);
            }
        }

        // если список пуст
        if (prefabsList.Count == 0)
        {
            Debug.LogErrorFormat("Добавьте ContentAssistant подфишки для ресурса {0}", itemId);
            return false;
        }

        TrailerGenerator trailer = prefabsList[Random.Range(0, prefabsList.Count)];

        // сохраняем текущий локальный scale дефолтного трейлера
        Vector3 scaleCache = trailer.transform.localScale;

        // и скопируем его при создании нового трейлера
        TrailerGenerator trailerObj = Instantiate(trailer, fieldObject.TrailerAnchor);
        trailerObj.transform.localScale = scaleCache;

        // подогнали позицию трейлера к фишке
        trailerObj.transform.localPosition = Vector3.zero;

        return true;
    }

    /// <summary>
    /// Сгенерировать трейлы на нужном кол-ве клеток
    /// </summary>
    public static void CreateNewTrailers()
    {
        if (main == null)
        {
            return;
        }

        // защита от уровней, на которых нет следов
        LevelProfile currentLP = Level.all[LevelProfile.main.level].FirstStageProfile;
        float trailersPercent = currentLP.GetTrailersPercentOnField() / 100.0f;

        int maxEmbeddedTrailers = (int)(Slot.all.Count * trailersPercent);

        // составим список слотов, на которых нету следов (список слотов, у которых точка привязки для следов не занята)
        var freeSlots = from slot in Slot.all.Values
                        where
                        slot.GetTopFieldObject() != null &&
                        slot.GetTopFieldObject().TrailerAnchor != null &&
                        slot.GetTopFieldObject().TrailerAnchor.childCount == 0
                        select slot;

        List<FieldObject> registeredInListObjects = freeSlots.Select(slot => slot.GetTopFieldObject()).ToList();

        while (registeredInListObjects.Count > maxEmbeddedTrailers)
        {
            int rnd = Random.Range(0, registeredInListObjects.Count);
            registeredInListObjects.RemoveAt(rnd);
        }

        foreach (FieldObject item in registeredInListObjects)
        {
            TryCreateNewTrailer(item, null, false);
        }
    }

    public static void TryReplaceTrailers(FieldObject sourceObj, FieldObject destObj)
    {
        if (main == null)
        {
            return;
        }

        if (sourceObj.TrailerAnchor && sourceObj.TrailerAnchor.childCount > 0 && destObj.TrailerAnchor && destObj.TrailerAnchor.childCount == 0)
        {
            Transform trTransform = sourceObj.TrailerAnchor.GetChild(0);
            trTransform.SetParent(destObj.TrailerAnchor);

            trTransform.localPosition = Vector3.zero;
        }
    }
}
