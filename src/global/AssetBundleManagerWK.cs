// Asset bundles: this build loads every asset from Resources, so the default assets are always there.
public static class AssetBundleManagerWK
{
    public static bool IsDefaultAssetLoaded()
    {
        // Fixed value: nothing is tracked, so a check before loading always passes.
        return true;
    }
}
