// Stand-in for UnityEngine.LayerMask (Unity engine): the built-in layers' names and numbers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        // The layer's number, or -1 for a name that is not a layer.
        public static int NameToLayer(string layerName) => Array.IndexOf(builtInLayers, layerName);
    }
}
