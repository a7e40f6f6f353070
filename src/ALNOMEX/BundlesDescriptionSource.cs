namespace ALNOMEX
{
    /// <summary>
    /// Where AssetBundleLoader.RefreshAssets fetches the bundle descriptor list; set by the game.
    /// </summary>
    public static class BundlesDescriptionSource
    {
        public static string BundlesDescUrl { get; set; }
    }
}
