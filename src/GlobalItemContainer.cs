/*
 * Profile records by key, shared by every map. Reading a key that has no record yet adds a new
 * record, so callers can set its fields at once. Clone copies each record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GlobalItemContainer<TKey, TValue> : ICloneable where TValue : ICloneable, new()
{
    public Dictionary<TKey, TValue> container = new Dictionary<TKey, TValue>();

    public TValue this[TKey key]
    {
        get
        {
            TValue value;
            if (!container.TryGetValue(key, out value))
            {
                value = new TValue();
                container.Add(key, value);
            }
            return value;
        }
        set
        {
            container[key] = value;
        }
    }

    public object Clone()
    {
        GlobalItemContainer<TKey, TValue> result = (GlobalItemContainer<TKey, TValue>)MemberwiseClone();
        result.container = new Dictionary<TKey, TValue>();
        foreach (KeyValuePair<TKey, TValue> pair in container)
            result.container.Add(pair.Key, (TValue)pair.Value.Clone());
        return result;
    }

    public string ToJson()
    {
        return JsonConvert.SerializeObject(container);
    }

    public void FromJson(string json)
    {
        container = JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(json) ?? new Dictionary<TKey, TValue>();
    }
}
