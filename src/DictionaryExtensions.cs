/*
 * Dictionary helpers.
 */
using System.Collections.Generic;

namespace Yurowm.GameCore
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value of the key, or the type's default when the key is absent.
        /// </summary>
        public static TValue Get<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
