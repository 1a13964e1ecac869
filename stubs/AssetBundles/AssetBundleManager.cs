// Stand-in for the AssetBundleManager of Unity's asset bundle tools: there are no asset bundles here, so none is ever loaded and unloading one does nothing.
namespace AssetBundles
{
    public static class AssetBundleManager
    {
        public static void UnloadAssetBundle(string assetBundleName)
        {
        }
    }
}
