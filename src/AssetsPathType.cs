/*
 * Where the game's maps and art come from: the game's own views, or downloaded asset bundles.
 */
public enum AssetsPathType
{
    Local,
    AssetBundles,
}
