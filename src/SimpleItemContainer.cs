/*
 * Plain values by key in the profile (counters, flags); a key with no value reads as the type's
 * default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class SimpleItemContainer<TKey, TValue>
{
    public Dictionary<TKey, TValue> container = new Dictionary<TKey, TValue>();

    public TValue this[TKey key]
    {
        get
        {
            TValue value;
            return container.TryGetValue(key, out value) ? value : default(TValue);
        }
        set
        {
            container[key] = value;
        }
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
