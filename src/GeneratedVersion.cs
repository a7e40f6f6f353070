/// <summary>Static class for storing the build version.</summary>
public static class GeneratedVersion
{
    /// <summary>Build version.</summary>
    public static readonly int APP_BUILD_VERSION = 1222201;

    /// <summary>Default content version.</summary>
    public static readonly int APP_CONTENT_VERSION_DEFAULT = 31;
    
    /// <summary>Major version.</summary>
    public static readonly System.Version VERSION = new System.Version(1, 22, 22);
}
