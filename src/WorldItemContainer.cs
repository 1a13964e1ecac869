/*
 * Profile records by key, one set for each map: the indexer works on the set of the profile's
 * current map. Reading a key that has no record yet adds a new record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class WorldItemContainer<TKey, TValue> : ICloneable where TValue : ICloneable, new()
{
    /// <summary>
    /// Map number to that map's set of records; FromJson replaces all of them.
    /// </summary>
    public Dictionary<int, GlobalItemContainer<TKey, TValue>> worlds = new Dictionary<int, GlobalItemContainer<TKey, TValue>>();

    public TValue this[TKey key]
    {
        get
        {
            return CurrentWorld[key];
        }
        set
        {
            CurrentWorld[key] = value;
        }
    }

    GlobalItemContainer<TKey, TValue> CurrentWorld
    {
        get
        {
            // The map is read on each access, so changing the profile's CurrentMap moves the
            // indexer to another set at once; a map used for the first time gets an empty set,
            // stored in worlds.
            int map = ProfileAssistant.main.local_profile.CurrentMap;
            GlobalItemContainer<TKey, TValue> world;
            if (!worlds.TryGetValue(map, out world))
            {
                world = new GlobalItemContainer<TKey, TValue>();
                worlds.Add(map, world);
            }
            return world;
        }
    }

    public object Clone()
    {
        WorldItemContainer<TKey, TValue> result = new WorldItemContainer<TKey, TValue>();
        // Builds a new outer dictionary from each set's own Clone, so adding or removing maps in
        // the copy leaves this one unchanged.
        foreach (KeyValuePair<int, GlobalItemContainer<TKey, TValue>> pair in worlds)
            result.worlds.Add(pair.Key, (GlobalItemContainer<TKey, TValue>)pair.Value.Clone());
        return result;
    }

    public string ToJson()
    {
        // Only the inner dictionaries are written, keyed by map; Json.NET writes the int keys as
        // strings, e.g. map 2 as "2", and FromJson reads them back as ints.
        Dictionary<int, Dictionary<TKey, TValue>> data = new Dictionary<int, Dictionary<TKey, TValue>>();
        foreach (KeyValuePair<int, GlobalItemContainer<TKey, TValue>> pair in worlds)
            data.Add(pair.Key, pair.Value.container);
        return JsonConvert.SerializeObject(data);
    }

    public void FromJson(string json)
    {
        // Cleared first, so the JSON text "null" leaves no maps at all.
        worlds.Clear();
        Dictionary<int, Dictionary<TKey, TValue>> data = JsonConvert.DeserializeObject<Dictionary<int, Dictionary<TKey, TValue>>>(json);
        if (data == null)
            return;
        foreach (KeyValuePair<int, Dictionary<TKey, TValue>> pair in data)
            worlds.Add(pair.Key, new GlobalItemContainer<TKey, TValue> { container = pair.Value });
    }
}
