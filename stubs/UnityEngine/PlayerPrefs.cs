// Stand-in for UnityEngine.PlayerPrefs (Unity engine): key -> value kept in one JSON file, plain.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string filePath;
        static SortedDictionary<string, object> values;

        // Where Save writes and the first use reads: env var PLAYERPREFS_FILE, else playerprefs.json in the working folder.
        public static string FilePath
        {
            get => filePath ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
            set
            {
                filePath = value;
                // Unlike Unity, whose storage place is fixed per platform, the store can be moved,
                // and moving it drops values set but not yet saved; the next read loads the new
                // file.
                values = null;
            }
        }

        public static IEnumerable<KeyValuePair<string, object>> All => Values;
        static SortedDictionary<string, object> Values => values ??= Load();

        static SortedDictionary<string, object> Load()
        {
            var loaded = new SortedDictionary<string, object>(StringComparer.Ordinal);
            if (!File.Exists(FilePath))
                return loaded;
            foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(FilePath)))
            {
                if (pair.Value.Type == JTokenType.Integer)
                    loaded[pair.Key] = pair.Value.Value<int>();
                else if (pair.Value.Type == JTokenType.Float)
                    loaded[pair.Key] = pair.Value.Value<float>();
                else if (pair.Value.Type == JTokenType.String)
                    loaded[pair.Key] = pair.Value.Value<string>();
            }
            return loaded;
        }

        internal static void Unload() => values = null;

        public static void Save()
        {
            var file = new JObject();
            foreach (KeyValuePair<string, object> pair in Values)
                file[pair.Key] = JToken.FromObject(pair.Value);
            File.WriteAllText(FilePath, file.ToString(Formatting.Indented));
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object value) && value is T found ? found : defaultValue;
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
    }
}
