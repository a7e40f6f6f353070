/*
 * Checks how DeviceId picks its id. An id reported by the engine is used as is. "n/a" or an empty
 * id gives "G-" plus 32 hex digits, which repeats across loads and changes with the platform. A
 * second test checks the prefs that WebGLPlugin.Init leaves.
 */
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

public class DeviceIdTests
{
    /// <summary>
    /// xUnit builds a new instance per test, so Reset runs before each one.
    /// </summary>
    public DeviceIdTests() { EngineHost.Reset(); }

    // DeviceId.id is set once per run: a fresh load of the library reads it as a new start of the game would.
    static string FreshId()
    {
        // A collectible load context holds a second copy of the assembly, so its static id is
        // computed again from the current EngineHost values.
        var library = new AssemblyLoadContext(null, true).LoadFromAssemblyPath(typeof(DeviceId).Assembly.Location);
        return (string)library.GetType("DeviceId").GetField("id").GetValue(null);
    }

    [Fact]
    public void ValidEngineIdIsUsed()
    {
        EngineHost.DeviceUniqueIdentifier = "0123456789abcdef";
        Assert.Equal("0123456789abcdef", FreshId());
    }

    [Theory]
    [InlineData("n/a")]
    [InlineData("")]
    public void InvalidEngineIdGivesGeneratedIdFromMachineTraits(string engineId)
    {
        EngineHost.DeviceUniqueIdentifier = engineId;
        var id = FreshId();
        Assert.Matches("^G-[0-9a-f]{32}$", id);
        Assert.Equal(id, FreshId());
        EngineHost.Platform = RuntimePlatform.Android;
        Assert.NotEqual(id, FreshId());
    }
}

public class WebGLPluginTests
{
    [Fact]
    public void InitSetsPrefsReadableThroughSettings()
    {
        EngineHost.Reset();
        System.PlayerPrefs.Clear();
        WebGLPlugin.Init();
        Assert.Equal("false", System.PlayerPrefs.GetString("webgl"));
        Assert.Equal("none", ALNOMEX.PlayerPrefs.GetString("webgl_social"));
    }
}
