/*
 * Tests the JSON helpers around SimpleJSON: reading parsed answers through the JsonUtils
 * extensions, building arrays and objects as text, layout by FormatJsonString, and
 * AssetBundleDescriptor parsing. Number output is also checked under a culture with a comma
 * decimal separator, to show it stays invariant.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using ALNOMEX;
using AssetBundles;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class JsonTests
{
    [Fact]
    public void ServerAnswerIsReadThroughJsonUtils()
    {
        var json = JSON.Parse(@"{""a"":1,""b"":[1,""2"",3],""c"":null}");
        Assert.True(json.HasKey("a") && !json.HasKey("z") && !json["b"].HasKey("a"));
        Assert.Equal("1", json.AsObject.GetValue("a"));
        Assert.Null(json.AsObject.GetValue("z"));
        JSONNode node;
        // A failed TryGetValue also sets node to null; ToIntArray then converts the string "2"
        // just like the numbers.
        Assert.False(json.TryGetValue("z", out node) || node != null);
        Assert.True(json.TryGetValue("b", out node));
        Assert.Equal(new[] { 1, 2, 3 }, node.ToIntArray());
        // A missing key counts as null here, but the literal null stored under "c" does not.
        Assert.True(json["z"].IsNull() && !json["c"].IsNull());
        Assert.True(json.IsObject() && node.IsArray() && json["a"].IsData());
    }

    [Fact]
    public void ArraysAreMadeQuotedOrRawAndFormatted()
    {
        Assert.Equal("[1, 2]", JsonUtils.MakeJsonArray(new[] { 1, 2 }));
        // The two flags quote the strings and lay them out one per line with a tab indent.
        Assert.Equal("[\n\t\"a\", \n\t\"b\"\n]", JsonUtils.MakeJsonArray(new[] { "a", "b" }, true, true));
        Assert.Equal("[\"a\",\"b\"]", JsonUtils.ToJson(new[] { "a", "b" }).ToString());
    }

    internal static void UnderCommaCulture(Action test)
    {
        // Only the separator changes from the invariant culture, so any formatting that depends on
        // the culture shows up as "1,5".
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        UnderCulture(comma, test);
    }

    internal static void UnderCulture(CultureInfo other, Action test)
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = other;
        // The finally restores the culture even when an assertion throws, so later tests on this
        // thread keep the old culture.
        try { test(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void Vector3AndArraysStayInvariantUnderCommaCulture() => UnderCommaCulture(() =>
    {
        Assert.Equal("[1.5, 2.25]", JsonUtils.MakeJsonArray(new[] { 1.5f, 2.25f }));
        var json = JsonUtils.ToJson(new Vector3(1.5f, -2f, 0.25f));
        Assert.Equal("1.5", json["x"].Value);
        var v = JSON.Parse(json.ToString()).ToVector3();
        Assert.Equal((1.5f, -2f, 0.25f), (v.x, v.y, v.z));
    });

    [Theory]
    [InlineData(@"{""a"":""x\"":{,y"",""b"":[1,2]}", "{\n\t\"a\": \"x\\\":{,y\",\n\t\"b\": [\n\t\t1,\n\t\t2\n\t]\n}")]
    [InlineData(@"[""a\\"",1]", "[\n\t\"a\\\\\",\n\t1\n]")]
    public void FormatJsonStringLaysOutOutsideStringsOnly(string json, string expected)
    {
        // Braces, commas and quotes inside a string, including an escaped quote, are kept as they
        // are. The escaped backslash before a closing quote does not hide that quote.
        Assert.Equal(expected.Replace("\n", Environment.NewLine), JsonHelper.FormatJsonString(json));
    }

    [Fact]
    public void JsonObjectsSerializeAsOneArray()
    {
        var rows = new[] { new JsonObject { ["id"] = 1L, ["name"] = "a\"b" }, new JsonObject(new Hashtable { [2] = 1.5 }) };
        Assert.Null(rows[0]["none"]);
        var text = rows.ToJson();
        // The Hashtable key 2 is written as the string "2", and the quote inside the name is
        // escaped.
        Assert.Equal(@"[{""id"":1,""name"":""a\""b""},{""2"":1.5}]", text);
        Assert.Equal(JsonHelper.FormatJsonString(text), rows.ToJson(true));
    }

    [Fact]
    public void DescriptorReadsItsFields()
    {
        var d = AssetBundleDescriptor.LoadFromJson("[{\"url\":\"file:///a\",\"name\":\"a\",\"md5\":\"ff\",\"size\":10,\"contentVersion\":3,\"crc\":4000000000,\"resources\":[\"hero.prefab\",\"map.txt\"]},{\"url\":\"file:///b\"}]");
        Assert.Equal(new[] { "file:///a", "file:///b" }, d.Select(x => x.url));
        // A crc of 4000000000 is above Int32's maximum, so it is read as uint. The second entry,
        // which has only a url, leaves resources null.
        Assert.Equal(("a", "ff", 10L, 3, 4000000000u), (d[0].name, d[0].md5, d[0].size, d[0].contentVersion, d[0].crc));
        Assert.Equal(new[] { "hero.prefab", "map.txt" }, d[0].resources);
        Assert.Null(d[1].resources);
        d[1].resources = new[] { "x" };
        Assert.Equal(new[] { "x" }, d[1].resources);
    }
}
