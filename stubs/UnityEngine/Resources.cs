// Stand-in for UnityEngine.Resources (Unity engine): Load gives the text asset of a file under Resources/, else a blank placeholder of the asked type, named after the path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
        internal static void Reset() => loaded.Clear();
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // The loaded assets are blank and hold no memory, so there is nothing to unload.
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object))
                type = typeof(GameObject);
            if (loaded.TryGetValue((path, type), out Object asset) && asset != null)
                return asset;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(GameObject))
                asset = EngineHost.CreatePrefab(name);
            else if (typeof(Component).IsAssignableFrom(type))
                asset = EngineHost.CreatePrefab(name).AddComponent(type);
            else if (type == typeof(TextAsset) && TextFile(path) != null)
                asset = new TextAsset(File.ReadAllText(TextFile(path))) { name = name };
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            loaded[(path, type)] = asset;
            return asset;
        }

        // A text asset is a file under Resources/ beside the program, found by its path without the extension.
        static string TextFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path));
            string file = Path.GetFileName(path) + ".";
            return Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(x => Path.GetFileName(x).StartsWith(file)) : null;
        }
    }
}
