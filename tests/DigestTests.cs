/*
 * Checks the ALNOMEX digest and packing extensions: hashes of "abc" against their well-known hex
 * digests, round trips through Base64, Deflate and LZMA at several sizes, passing null through,
 * and CRC-32 over a slice of a buffer.
 */
using System;
using System.Linq;
using System.Text;
using ALNOMEX;
using Xunit;

public class DigestTests
{
    [Fact]
    public void SaveDataPacksAndUnpacksWithLzma()
    {
        var save = Encoding.UTF8.GetBytes("test".SHA512() + "asd".SHA512() + "zz".SHA512());
        var packed = save.CompressLZMA();
        Assert.Equal(save, packed.DecompressLZMA());
    }

    [Theory]
    [InlineData("MD5", "900150983cd24fb0d6963f7d28e17f72")]
    [InlineData("SHA1", "a9993e364706816aba3e25717850c26c9cd0d89d")]
    [InlineData("SHA256", "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
    [InlineData("SHA384", "cb00753f45a35e8bb5a03d699ac65007272c32ab0eded1631a8b605a43ff5bed8086072ba1e7cc2358baeca134c825a7")]
    [InlineData("SHA512", "ddaf35a193617abacc417349ae20413112e6fa4e89a97ea20a9eeee64b55d39a2192992a274fc1a836ba3c23a3feebbd454d4423643ce80e2a9ac94fa54ca49f")]
    public void HashesMatchKnownDigests(string name, string hex)
    {
        // Each hash is found by name as a static method taking one string, so one theory covers
        // all five; null must hash like the empty string.
        var hash = typeof(Digest).GetMethod(name, new[] { typeof(string) });
        Assert.Equal(hex, hash.Invoke(null, new object[] { "abc" }));
        Assert.Equal(hash.Invoke(null, new object[] { "" }), hash.Invoke(null, new object[] { null }));
    }

    [Fact]
    public void Base64AndDeflateRoundTripAndPassNull()
    {
        // In 6-bit groups, 1, 2, 255 is 000000 010000 001011 111111, which gives A, Q, L and /.
        Assert.Equal("AQL/", new byte[] { 1, 2, 255 }.ToBase64());
        Assert.Equal(new byte[] { 1, 2, 255 }, "AQL/".FromBase64());
        Assert.True(((byte[])null).ToBase64() == null && ((string)null).FromBase64() == null);
        var data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("abc", 100)));
        Assert.True(data.Deflate().Length < data.Length);
        Assert.Equal(data, data.Deflate().Inflate());
        Assert.Null(((byte[])null).Deflate());
    }

    [Theory]
    [InlineData(0)]
    [InlineData(5000)]
    [InlineData(70000)]
    public void LzmaRoundTripsAnySize(int size)
    {
        // Size 0 covers empty input and 70000 passes 65535; i*i mod 251 gives varied but
        // repeatable bytes.
        var data = Enumerable.Range(0, size).Select(i => (byte)(i * i % 251)).ToArray();
        Assert.Equal(data, data.CompressLZMA().DecompressLZMA());
    }

    [Fact]
    public void LzmaRefusesStreamShorterThanItsHeader()
    {
        // Eight zero bytes are fewer than an LZMA header needs, so decompression throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => new byte[8].DecompressLZMA());
    }

    [Fact]
    public void Crc32GivesStandardCheckValue()
    {
        var data = Encoding.ASCII.GetBytes("xx123456789");
        // Offset 2 and count 9 skip the "xx", so only "123456789" is summed and the result is the
        // CRC-32 check value. An empty range gives 0, and the string overload matches the UTF-16
        // little-endian bytes of the same text.
        Assert.Equal(0xCBF43926u, Crc32.ComputeChecksum(data, 2, 9));
        Assert.Equal(0u, Crc32.ComputeChecksum(data, 0, 0));
        Assert.Equal(Crc32.ComputeChecksum(Encoding.Unicode.GetBytes("ab"), 0, 4), Crc32.ComputeChecksum("ab"));
    }
}
