namespace ALNOMEX
{
    /// <summary>
    /// Localized texts by key. This project holds no string table, so the key comes back as it is.
    /// </summary>
    public static class LocalizationStore
    {
        public static string Get(string key)
        {
            return key;
        }
    }
}
