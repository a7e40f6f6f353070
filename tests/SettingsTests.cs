using UnityEngine;
using Xunit;

public class SettingsTests
{
    public SettingsTests()
    {
        EngineHost.Reset();
        System.PlayerPrefs.Clear();
    }

    [Fact]
    public void SettingReadsBackAndEngineValueIsCopiedIntoVault()
    {
        ALNOMEX.PlayerPrefs.SetInt("coins", 42);
        Assert.Equal(42, ALNOMEX.PlayerPrefs.GetInt("coins"));

        UnityEngine.PlayerPrefs.SetString("nick", "Ann");
        Assert.False(DataVault.Contains("PP:nick"));
        Assert.Equal("Ann", System.PlayerPrefs.GetString("nick"));
        Assert.True(DataVault.Contains("PP:nick"));
    }
}
