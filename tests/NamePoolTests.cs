/*
 * Checks NamePool. Names from one string in one pool compare equal, and a pool read back yields
 * names equal only to its own. Each string is stored once, and compact mode narrows name indices
 * to the width the string count needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class NamePoolTests
{
    /// <summary>
    /// Both interfaces share one MemoryStream, so Stream.Position must go back to 0 between writing
    /// and reading.
    /// </summary>
    sealed class Buffer : NamePool.IWriter, NamePool.IReader
    {
        public readonly MemoryStream Stream = new MemoryStream();
        readonly BinaryWriter w;
        readonly BinaryReader r;
        public Buffer() { w = new BinaryWriter(Stream); r = new BinaryReader(Stream); }
        public void Write(byte v) { w.Write(v); }
        public void Write(ushort v) { w.Write(v); }
        public void Write(int v) { w.Write(v); }
        public void Write(string v) { w.Write(v); }
        public byte ReadByte() { return r.ReadByte(); }
        public ushort ReadUInt16() { return r.ReadUInt16(); }
        public int ReadInt32() { return r.ReadInt32(); }
        public string ReadString() { return r.ReadString(); }
    }

    [Fact]
    public void NamesReadBackEqualToNamesOfTheSameStringAndEachStringIsStoredOnce()
    {
        var pool = new NamePool();
        var hero = pool.CreateName("hero");
        Assert.Equal(hero, pool.CreateName("hero"));
        Assert.NotEqual(hero, pool.CreateName("orc"));
        var buf = new Buffer();
        pool.Write(buf, NamePool.ReadWriteModeEnum.Full, new List<NamePool.Name> { hero, hero });

        buf.Stream.Position = 0;
        var loaded = new NamePool();
        var names = new List<NamePool.Name>();
        loaded.Read(buf, NamePool.ReadWriteModeEnum.Full, names);
        Assert.Equal("hero", (string)names[1]);
        // A loaded name differs from the original pool's name for the same string, but it equals
        // the one the loaded pool creates.
        Assert.True(names[0] != hero);
        Assert.True(names[0] == loaded.CreateName("hero"));
        loaded.CreateName("orc");

        var again = new Buffer();
        loaded.Write(again);
        again.Stream.Position = 0;
        // The leading Int32 is 2: "hero" and "orc" are held once each, although "hero" was linked
        // twice and created again.
        Assert.Equal(2, again.ReadInt32());
    }

    [Theory]
    [InlineData(3, 1)]
    [InlineData(300, 2)]
    [InlineData(70000, 4)]
    public void CompactIndicesTakeTheWidthTheStringCountNeeds(int strings, int width)
    {
        var pool = new NamePool();
        for (var i = 0; i < strings; i++) pool.CreateName("s" + i);
        var linked = new List<NamePool.Name> { pool.CreateName("s" + (strings - 1)), pool.CreateName("s0") };
        var full = new Buffer();
        var compact = new Buffer();
        pool.Write(full, NamePool.ReadWriteModeEnum.Full, linked);
        pool.Write(compact, NamePool.ReadWriteModeEnum.Compact, linked);
        // Full mode spends 4 bytes per linked name. Compact mode takes 1 byte for 3 strings, 2 for
        // 300 and 4 for 70000. With two links, 300 strings give 2 * (4 - 2) = 4 bytes less and
        // 70000 strings give none.
        Assert.Equal(2 * (4 - width), full.Stream.Length - compact.Stream.Length);

        compact.Stream.Position = 0;
        var names = new List<NamePool.Name>();
        new NamePool().Read(compact, NamePool.ReadWriteModeEnum.Compact, names);
        Assert.Equal(new[] { "s" + (strings - 1), "s0" }, names.ConvertAll(n => (string)n));
        // The read stops exactly at the end of the stream, so the reader and the writer agree on
        // the index width.
        Assert.Equal(compact.Stream.Length, compact.Stream.Position);
    }
}
