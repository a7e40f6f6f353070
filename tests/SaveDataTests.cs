/*
 * Covers the save-data layer. DataVault values are saved in two parts around other sections, a
 * damaged fence is reported, and EncodedInt32 detects a changed control key. InfoStorage children
 * share one string dictionary under prefixed keys, collections are stored as text or binary, and
 * SaveableHeader skips to its declared size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ALNOMEX.Saveable;
using NorleTia.Collections;
using UnityEngine;
using Xunit;

public class SaveVaultTests
{
    public SaveVaultTests() { DataVault.Clear(); }

    /// <summary>
    /// The vault is written in two calls around the "world" section. Loading must follow the same
    /// order: LoadPrepared, world, Load, tail. In any other order the strings would be read from
    /// vault bytes.
    /// </summary>
    static MemoryStream SaveAroundSections()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        var prepared = DataVaultBinaryStorage.PrepareSave(w);
        w.Write("world");
        DataVaultBinaryStorage.Save(w, prepared);
        w.Write("tail");
        ms.Position = 0;
        return ms;
    }

    static void LoadAroundSections(MemoryStream ms)
    {
        var r = new BinaryReader(ms);
        DataVaultBinaryStorage.LoadPrepared(r);
        Assert.Equal("world", r.ReadString());
        DataVaultBinaryStorage.Load(r);
        Assert.Equal("tail", r.ReadString());
    }

    [Fact]
    public void EveryVaultValueComesBackFromASaveWithOtherSections()
    {
        // One value of each stored type, including DateTime, TimeSpan and EncodedInt32, checks
        // that each one keeps its type and exact value.
        var when = new DateTime(2024, 5, 6, 7, 8, 9);
        DataVault.SetValue("i", -12);
        DataVault.SetValue("f", 1.25f);
        DataVault.SetValue("d", 0.1);
        DataVault.SetValue("b", true);
        DataVault.SetValue("v2", new Vector2(1, -2));
        DataVault.SetValue("v3", new Vector3(1, 2, 3.5f));
        DataVault.SetValue("t", when);
        DataVault.SetValue("span", TimeSpan.FromMinutes(90));
        DataVault.SetValue("gold", (EncodedInt32)500);
        var ms = SaveAroundSections();

        DataVault.Clear();
        LoadAroundSections(ms);
        Assert.Equal(-12, DataVault.GetInt32("i"));
        Assert.Equal(1.25f, DataVault.GetFloat("f"));
        Assert.Equal(0.1, DataVault.GetDouble("d"));
        Assert.True(DataVault.GetBoolean("b"));
        Assert.Equal(new Vector2(1, -2), DataVault.GetVector2("v2"));
        Assert.Equal(new Vector3(1, 2, 3.5f), DataVault.GetVector3("v3"));
        Assert.Equal(when, DataVault.GetDateTime("t"));
        Assert.Equal(TimeSpan.FromMinutes(90), DataVault.GetTimeSpan("span"));
        Assert.Equal(500, (int)DataVault.GetEncodedInt32("gold"));
    }

    [Fact]
    public void AFenceThatDoesNotMatchIsLoggedAsAnError()
    {
        DataVault.SetValue("i", 3);
        var ms = SaveAroundSections();
        // Byte 0 is the first byte PrepareSave wrote, so overwriting it breaks the fence read
        // during load.
        ms.GetBuffer()[0] = (byte)'#';
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try { LoadAroundSections(ms); } finally { Console.SetOut(stdout); }
        Assert.Contains("Error: ReadFence Error", output.ToString());
        // The error is only logged, not thrown, and the vault was not cleared before loading, so
        // the earlier 3 is still there.
        Assert.Equal(3, DataVault.GetInt32("i"));
    }

    [Fact]
    public void EncodedInt32ReadsMissingAsZeroAndAChangedControlValueMarksACheater()
    {
        Assert.Equal(0, (int)DataVault.GetEncodedInt32("none"));
        Assert.False(EncodedInt32.IsCheater);
        DataVault.SetValue("gold", (EncodedInt32)50);
        // Storing gold also stores "gold_con". Flipping its low bit leaves gold readable as 50 but
        // sets IsCheater.
        DataVault.SetValue("gold_con", DataVault.GetInt32("gold_con") ^ 1);
        Assert.Equal(50, (int)DataVault.GetEncodedInt32("gold"));
        Assert.True(EncodedInt32.IsCheater);
    }
}

public class InfoStorageTests
{
    class Unit : IInfo
    {
        public string Name;
        public int Level;
        public void Store(IInfoStorage s) { s.SetValue("name", Name); s.SetNotDefaultValue("level", Level); }
        public void Restore(IInfoStorage s) { Name = s.GetString("name"); Level = s.GetInt32("level"); }
    }

    readonly Dictionary<string, string> data = new Dictionary<string, string>();
    readonly InfoStorage root;

    public InfoStorageTests() { root = new InfoStorage(data); }

    [Fact]
    public void ChildrenShareOneDictionaryUnderPrefixedKeys()
    {
        var id = Guid.NewGuid();
        var hero = root.CreateChild("hero");
        hero.SetValue("hp", 5);
        hero.SetValue("id", id);
        hero.CreateChild("pos").SetValue("at", new Vector2(1, 2));

        // CreateChild stores "True" under the child's own key, and nested names join with dots. So
        // "at" lands at hero.pos.at, with the vector stored as "1,2".
        Assert.Equal("True", data["hero"]);
        Assert.Equal("1,2", data["hero.pos.at"]);
        Assert.Equal(new[] { "hp", "id", "pos", "pos.at" }, root.GetChild("hero").GetKeys());
        Assert.Equal(id, new InfoStorage(data, "hero", true).GetGuid("id"));
        Assert.Null(root.GetChild("none"));
        // Writing null removes the key rather than storing an empty value.
        root.GetChild("hero", false).SetValue("hp", (string)null);
        Assert.False(data.ContainsKey("hero.hp"));
        // 16777217, which is 2^24 + 1, cannot be held exactly by a float, so the exact text shows
        // the long kept its precision.
        root.SetNotDefaultValue("xp", 16777217L);
        Assert.Equal("16777217", data["xp"]);
    }

    [Fact]
    public void KeysWithoutPrefixComeBackOnceUnchanged()
    {
        data["a"] = "1";
        data[".b"] = "2";
        Assert.Equal(new[] { "a", ".b" }, root.GetKeys());
        Assert.Empty(new InfoStorage(null, null, true).GetKeys());
    }

    [Fact]
    public void BadNamesAndWritesWithoutWriteAccessThrow()
    {
        root.SetValue("flag", false);
        Assert.Throws<ArgumentNullException>(() => root.GetInt32(""));
        // A name that already holds a plain value cannot become a child.
        Assert.Throws<InvalidOperationException>(() => root.CreateChild("flag"));
        root.CreateChild("hero");
        // GetChild with no flag gives a child that refuses SetValue, while the earlier test writes
        // through GetChild("hero", false).
        Assert.Throws<InvalidOperationException>(() => root.GetChild("hero").SetValue("hp", 1));
        Assert.Throws<ArgumentException>(() => new InfoStorage(new ReadOnlyDictionary<string, string>(data, null)));
    }

    [Fact]
    public void CollectionsAndDictionariesRoundTripThroughAStorage()
    {
        new List<Unit> { new Unit { Name = "a", Level = 2 }, new Unit { Name = "b" } }.Store("units", root);
        new List<Unit>().Store("none", root);
        new Dictionary<string, string> { { "x", "1" }, { "y", "2" } }.Store("dict", root);

        var units = new List<Unit>();
        // Restore appends rather than replaces. The factory form and the default-constructor form
        // each add both units, giving four, and the empty list adds none. Unit b's Level of 0
        // comes back as 0.
        units.Restore("units", root, () => new Unit());
        units.Restore("units", root);
        units.Restore("none", root);
        Assert.Equal(new[] { "a:2", "b:0", "a:2", "b:0" }, units.ConvertAll(u => u.Name + ":" + u.Level));
        var dict = new Dictionary<string, string> { { "old", "" } };
        // Restoring a dictionary replaces its content, so "old" is gone.
        dict.Restore("dict", root);
        Assert.Equal(new Dictionary<string, string> { { "x", "1" }, { "y", "2" } }, dict);
    }

    [Fact]
    public void InfoAndDictionariesRoundTripThroughBinary()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        new Unit { Name = "a", Level = 3 }.Store(w);
        new Dictionary<string, string>().Store(w);
        // The entry with a null value is not restored, and restoring the empty dictionary clears
        // its target. Reading ends right before "end".
        new Dictionary<string, string> { { "gone", null }, { "kept", "v" } }.Store(w);
        w.Write("end");
        ms.Position = 0;

        var r = new BinaryReader(ms);
        var unit = new Unit();
        unit.Restore(r);
        var empty = new Dictionary<string, string> { { "old", "" } };
        empty.Restore(r);
        var dict = new Dictionary<string, string>();
        dict.Restore(r);
        Assert.Equal("a:3", unit.Name + ":" + unit.Level);
        Assert.Empty(empty);
        Assert.Equal(new Dictionary<string, string> { { "kept", "v" } }, dict);
        Assert.Equal("end", r.ReadString());
    }
}

public class SaveHeaderTests
{
    [Theory]
    [InlineData(16)]
    [InlineData(40)]
    public void HeaderGivesItsVersionAndLeavesTheReaderJustPastIt(int size)
    {
        var ms = new MemoryStream();
        var save = new SaveableParamSaveDefault(new BinaryWriter(ms), 7);
        // headerSize sets how many bytes the header takes. FromReader must leave the reader at
        // that offset, 16 or 40, so that the 99 written after the header reads back.
        new SaveableHeader { version = save.Version, headerSize = size }.Save(save.Writer);
        save.Writer.Write(99);
        ms.Position = 0;

        var load = new SaveableParamLoadDefault(new BinaryReader(ms), 0);
        load.Version = SaveableHeader.FromReader(load.Reader).version;
        Assert.Equal(7, load.Version);
        Assert.Equal(size, ms.Position);
        Assert.Equal(99, load.Reader.ReadInt32());
    }
}
