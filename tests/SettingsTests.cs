/*
 * Tests for the layered preference stores: ALNOMEX.PlayerPrefs, System.PlayerPrefs with its typed
 * getters, DataVault and the engine's UnityEngine.PlayerPrefs. A value written to the engine
 * reaches the vault, under a "PP:" prefixed key, only when it is first read through
 * System.PlayerPrefs. Clear wipes the vault, while engine values load again on the next read.
 */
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
        Assert.True(System.PlayerPrefs.HasKey("nick"));

        UnityEngine.PlayerPrefs.SetFloat("volume", 0.5f);
        Assert.True(System.PlayerPrefs.TryGetFloat("volume", out var volume));
        Assert.Equal(0.5f, volume);
        Assert.False(System.PlayerPrefs.TryGetString("none", out _));
        Assert.Equal(7, System.PlayerPrefs.GetInt("none", 7));
    }

    [Fact]
    public void DeleteKeyRemovesTheKeyFromEveryTypedStoreAndTheEngine()
    {
        UnityEngine.PlayerPrefs.SetInt("k", 5);
        Assert.Equal(5, System.PlayerPrefs.GetInt("k"));
        // An int set in the engine can also be read as the string "5" and as a float.
        Assert.Equal("5", System.PlayerPrefs.GetString("k"));
        Assert.True(System.PlayerPrefs.TryGetFloat("k", out _));

        System.PlayerPrefs.DeleteKey("k");
        Assert.False(System.PlayerPrefs.HasKey("k"));
        Assert.False(System.PlayerPrefs.TryGetInt("k", out _));
        // After DeleteKey, a string read gives null rather than an empty string.
        Assert.Null(System.PlayerPrefs.GetString("k"));
        Assert.False(System.PlayerPrefs.TryGetFloat("k", out _));
        Assert.False(UnityEngine.PlayerPrefs.HasKey("k"));
    }

    [Fact]
    public void UseOnceIsTrueOnceAndItsEngineCopyOutlivesClear()
    {
        Assert.True(System.PlayerPrefs.UseOnce("tutorial"));
        Assert.False(System.PlayerPrefs.UseOnce("tutorial"));
        System.PlayerPrefs.Clear();
        // The first use is also recorded in the engine, so Clear does not make it usable again.
        Assert.False(System.PlayerPrefs.UseOnce("tutorial"));
    }

    [Fact]
    public void ClearWipesVaultButEngineValuesComeBackExceptMasterOnlyKeys()
    {
        UnityEngine.PlayerPrefs.SetInt("level", 3);
        UnityEngine.PlayerPrefs.SetInt("gems", 4);
        ALNOMEX.PlayerPrefs.AddMasterOnlyKeys(new[] { "gems" });
        System.PlayerPrefs.SetInt("level", 9);
        System.PlayerPrefs.SetInt("gems", 9);
        System.PlayerPrefs.SetString("name", "Bo");

        System.PlayerPrefs.Clear();
        Assert.False(System.PlayerPrefs.HasKey("name"));
        // The level key reloads the engine's 3, because the 9 written through System.PlayerPrefs
        // lived only in the vault.
        Assert.Equal(3, System.PlayerPrefs.GetInt("level"));
        // The gems key is master-only, so Clear does not let its engine value come back.
        Assert.False(System.PlayerPrefs.HasKey("gems"));
    }
}
