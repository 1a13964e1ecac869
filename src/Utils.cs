/*
 * General helpers.
 */
using System.Collections.Generic;

namespace Berry.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The value of the key in data received from a service, or null when it is absent.
        /// </summary>
        public static object GetDataValueForKey(Dictionary<string, object> data, string key)
        {
            object value;
            return data != null && data.TryGetValue(key, out value) ? value : null;
        }
    }
}
