/*
 * Checks asset lookup across downloaded bundles, an inline list held by a registered
 * ABManagerInline object, and registered resources. The constructor resets the host, writes two
 * zip bundles plus a JSON list of their file URLs and sizes, and points BundlesDescriptionSource
 * at that list. It also registers an inline object and two resources, one of them sharing the name
 * "Both" with an inline asset. Refresh runs AssetBundleLoader.RefreshAssets as a coroutine and
 * pumps frames until the closing status arrives. The tests then read through AssetBundleLoader's
 * static lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using ALNOMEX;
using AssetBundles;
using UnityEngine;
using Xunit;

public class AssetLoadingTests : IDisposable
{
    class Runner : MonoBehaviour { }

    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    readonly List<string> statuses = new List<string>();
    readonly List<double[]> progress = new List<double[]>();
    readonly long[] sizes;

    public AssetLoadingTests()
    {
        EngineHost.Reset();
        // mAssets is static and outlives a test instance; setting it to null before the new inline
        // object is registered keeps a value from an earlier test out of this one.
        typeof(ABManagerInline).GetField("mAssets", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var inline = new GameObject("ABManagerInline");
        // The null entry sits between two assets, and "Both" also exists as a resource, so the
        // theory case for "Both" expects the inline text to win over the resource.
        inline.AddComponent<ABManagerInline>().assets = new UnityEngine.Object[] { Text("Hero", "inline hero"), null, Text("Both", "inline both") };
        EngineHost.RegisterResource("ABManagerInline", inline);
        EngineHost.RegisterResource("Both", Text("Both", "res both"));
        EngineHost.RegisterResource("Res", Text("Res", "res"));

        // Each bundle is a zip with one entry, hero.txt or items.txt, whose text the tests later
        // find under the names "Hero", "items" and "Items".
        var bundles = new[] { "hero", "items" }.Select(name =>
        {
            var path = Path.Combine(dir, name + ".bundle");
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry(name + ".txt").Open())) w.Write("bundle " + name);
            return new { url = new Uri(path).AbsoluteUri, name, size = new FileInfo(path).Length };
        }).ToArray();
        // Kept so the progress check can work out the expected byte counts.
        sizes = bundles.Select(b => b.size).ToArray();
        var list = Path.Combine(dir, "bundles.json");
        File.WriteAllText(list, System.Text.Json.JsonSerializer.Serialize(bundles));
        BundlesDescriptionSource.BundlesDescUrl = new Uri(list).AbsoluteUri;
    }

    public void Dispose() { Directory.Delete(dir, true); }

    static TextAsset Text(string name, string text) { return new TextAsset(text) { name = name }; }

    void Refresh()
    {
        statuses.Clear();
        new GameObject("game").AddComponent<Runner>().StartCoroutine(
            AssetBundleLoader.RefreshAssets(statuses.Add, (loaded, total) => progress.Add(new[] { loaded, total }), 1));
        // Fails the test if frames run out before the closing status is reported.
        Assert.True(EngineHost.RunUntil(() => statuses.LastOrDefault() == "Key_0922"));
    }

    [Fact]
    public void RefreshLoadsEachListedBundle()
    {
        Refresh();
        // One Key_0289 per listed bundle, between Key_0920 and the closing Key_0922.
        Assert.Equal(new[] { "Key_0920", "Key_0289", "Key_0289", "Key_0922" }, statuses);
        double total = sizes[0] + sizes[1];
        // Progress is cumulative bytes over the total, one pair per bundle: with bundles of 150
        // and 160 bytes the expected pairs are [150, 310] then [310, 310].
        Assert.Equal(new[] { new[] { sizes[0], total }, new[] { total, total } }, progress);
        Assert.Equal("bundle hero", AssetBundleLoader.LoadTextAsset("Hero").text);
        Assert.Equal("bundle items", AssetBundleLoader.LoadTextAsset("items").text);
        // In Turkish culture, lowercasing "I" gives a dotless ı, so this case fails if the lookup
        // folds case by the current culture.
        JsonTests.UnderCulture(new System.Globalization.CultureInfo("tr-TR"), () => Assert.Equal("bundle items", AssetBundleLoader.LoadTextAsset("Items").text));
    }

    [Fact]
    public void ABundleThatFailsToDownloadIsLeftOut()
    {
        // Unloads whatever an earlier test left loaded, so "items" can only come from this
        // refresh; the closing UnloadAll leaves no bundles behind.
        AssetBundleLoader.UnloadAll();
        File.Delete(Path.Combine(dir, "items.bundle"));
        Refresh();
        Assert.False(AssetBundleLoader.ContainsAsset("items"));
        AssetBundleLoader.UnloadAll();
    }

    [Theory]
    [InlineData("Hero", "bundle hero")]
    [InlineData("Both", "inline both")]
    [InlineData("Res", "res")]
    [InlineData("None", null)]
    public void TryLoadAssetSearchesBundlesThenInlineThenResources(string name, string text)
    {
        Refresh();
        // Order of precedence: "Hero" comes from the bundle, not the inline list; "Both" comes
        // from the inline list, not the resource; "Res" comes only from resources; "None" gives
        // null.
        Assert.Equal(text, AssetBundleLoader.TryLoadAsset<TextAsset>(name)?.text);
    }

    [Fact]
    public void MissThrowsAndIsNotContained()
    {
        // LoadAsset throws on a miss, where TryLoadAsset gives null, and ContainsAsset also counts
        // resources.
        Assert.Throws<ArgumentException>(() => AssetBundleLoader.LoadAsset<TextAsset>("None"));
        Assert.False(AssetBundleLoader.ContainsAsset("None"));
        Assert.True(AssetBundleLoader.ContainsAsset("Res"));
    }

    [Fact]
    public void WithoutTheInlineListLookupsGoOnToResources()
    {
        // Replaces the inline object before any lookup in this test; with no ABManagerInline
        // component on it, "Both" is expected from resources.
        EngineHost.RegisterResource("ABManagerInline", new GameObject("bare"));
        Assert.Equal("res both", AssetBundleLoader.LoadTextAsset("Both").text);
    }

    [Fact]
    public void UnloadAllUnloadsEveryBundle()
    {
        Refresh();
        var hero = AssetBundleLoader.LoadTextAsset("Hero");
        AssetBundleLoader.UnloadAll();
        // Compared with == so UnityEngine.Object's equality operator decides, since an unloaded
        // asset can still be a live reference.
        Assert.True(hero == null);
        // With the bundles gone, "Hero" falls back to the inline asset; the second Refresh loads
        // the bundles again.
        Assert.Equal("inline hero", AssetBundleLoader.LoadTextAsset("Hero").text);
        Assert.False(AssetBundleLoader.ContainsAsset("items"));
        Refresh();
        Assert.Equal("bundle hero", AssetBundleLoader.LoadTextAsset("Hero").text);
    }
}
