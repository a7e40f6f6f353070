/*
 * Tests for string conversion, number and time formatting, the brace template and wildcard
 * matching. The constructor sets the current culture to invariant, so decimals use '.' and numbers
 * are not grouped by locale. Many assertions round-trip a value through StringConverter.ToString
 * and the matching parser, so both directions must change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class TextTests
{
    enum Fruit { Apple, Pear }

    public TextTests() { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }

    [Fact]
    public void ConverterRoundTrips()
    {
        var v = new Vector3(1.5f, -2, 0.25f);
        Assert.Equal("1.5,-2,0.25", StringConverter.ToString((object)v));
        // Parsing trims the spaces around each part.
        Assert.Equal(v, StringConverter.ToVector3(" 1.5, -2 ,0.25"));
        Assert.Equal(new Vector2(3, 4), StringConverter.ToVector2(StringConverter.ToString((object)new Vector2(3, 4))));
        var g = Guid.NewGuid();
        Assert.Equal(g, StringConverter.ToGuid(StringConverter.ToString((object)g)));
        var t = new TimeSpan(1, 2, 3);
        Assert.Equal(t, StringConverter.ToTimeSpan(StringConverter.ToString((object)t)));
        var d = new DateTime(2020, 1, 2, 3, 4, 5);
        Assert.Equal(d, StringConverter.ToDateTime(StringConverter.ToString((object)d)));
        Assert.Equal(d, StringConverter.ServerDateFromString(StringConverter.ServerDateToString(d)));
        Assert.Equal(2.5, StringConverter.ToDouble(StringConverter.ToString((object)2.5)));
        Assert.True(StringConverter.ToBoolean(StringConverter.ToString((object)true)));
        // Passed as object, a short is accepted and written as "7", while a long is refused.
        Assert.Equal("7", StringConverter.ToString((object)(short)7));
        // ToEnum ignores case, so the lowered name still parses.
        Assert.Equal(Fruit.Pear, StringConverter.ToEnum<Fruit>(StringConverter.EnumToString(Fruit.Pear).ToLower()));
        // Null items are written as the word null.
        Assert.Equal("1|null|3", StringConverter.ToCSV(new[] { "1", null, "3" }, "|"));
    }

    [Fact]
    public void ConverterRefusesBadInput()
    {
        Assert.Throws<ArgumentException>(() => StringConverter.ToVector2("1,2,3"));
        Assert.Throws<ArgumentException>(() => StringConverter.ToVector3("1,2"));
        Assert.Throws<ArgumentException>(() => StringConverter.ToString((object)1L));
        Assert.Throws<ArgumentNullException>(() => StringConverter.ToString((object)null));
        Assert.Throws<ArgumentException>(() => StringConverter.EnumToString(5));
        // The enum methods reject a non-enum type, and even the Try form throws instead of
        // returning its default.
        Assert.Throws<ArgumentException>(() => StringConverter.ToEnum<int>("5"));
        Assert.Throws<ArgumentException>(() => StringConverter.TryToEnum("5", 0));
    }

    [Fact]
    public void TryToFallsBackToDefault()
    {
        Assert.Equal(12, StringConverter.TryToInt32("12", -1));
        // 1.5 is not an integer, so the default is returned, just as for null.
        Assert.Equal(-1, StringConverter.TryToInt32("1.5", -1));
        Assert.Equal(-1, StringConverter.TryToInt32(null, -1));
        Assert.False(StringConverter.TryToBoolean("false", true));
        Assert.True(StringConverter.TryToBoolean("x", true));
        Assert.Equal(Fruit.Pear, StringConverter.TryToEnum("PEAR", Fruit.Apple));
        // An unknown or empty name gives the default, and matching ignores case, as PEAR shows.
        Assert.Equal(Fruit.Pear, StringConverter.TryToEnum("Plum", Fruit.Pear));
        Assert.Equal(Fruit.Pear, StringConverter.TryToEnum("", Fruit.Pear));
        Assert.True(StringConverter.IsFloat("1.5"));
        // Under the invariant culture a comma is not a decimal separator.
        Assert.False(StringConverter.IsFloat("1,5"));
    }

    /// <summary>
    /// 3725 s is 1 h 2 min 5 s. With hours off, the hour is dropped instead of folded into the
    /// minutes, giving 02:05 rather than 62:05. With minutes also off, 65 s gives 05.
    /// </summary>
    [Theory]
    [InlineData(3725, true, true, "01:02:05")]
    [InlineData(3725, false, true, "02:05")]
    [InlineData(65, false, false, "05")]
    public void TimeToString(int seconds, bool hours, bool minutes, string expected)
    {
        Assert.Equal(expected, StringUtils.TimeToString(seconds, hours, minutes));
    }

    [Fact]
    public void StringUtilsFormatAndClean()
    {
        // Negative seconds throw NegativeTimeException.
        Assert.Throws<StringUtils.NegativeTimeException>(() => StringUtils.TimeToString(-1));
        Assert.Equal("007", StringUtils.NormalizeNumber(7, 3));
        Assert.Equal("123", StringUtils.NormalizeNumber(123));
        // Digits are grouped in threes from the right, with a space by default, and the minus sign
        // stays in front of the groups.
        Assert.Equal("1 234 567", StringUtils.FormatNumber(1234567));
        Assert.Equal("123,456", StringUtils.FormatNumber(123456, 3, ','));
        Assert.Equal("-123 456", StringUtils.FormatNumber(-123456));
        Assert.Equal("1-2", StringUtils.Join(new List<int> { 1, 2 }, "-"));
        Assert.Equal("a, b", StringUtils.Join(new[] { "a", "b" }, ", "));
        Assert.Equal(Fruit.Pear, StringUtils.ParseEnum<Fruit>("pear"));
        Assert.True(StringUtils.TryParseEnum("Pear", out Fruit f) && f == Fruit.Pear);
        Assert.False(StringUtils.TryParseEnum("Plum", out f));
        // \n, \r\n and a lone \r all become \r\n.
        Assert.Equal("a\r\nb\r\nc\r\nd", StringUtils.NormalizeLineBreaks("a\nb\r\nc\rd"));
        Assert.Equal("cba", "abc".Reverse());
        // The digits are kept together with the space and comma inside the number, while the label
        // and the trailing letters and dot are dropped.
        Assert.Equal("1 200,5", "Цена: 1 200,5 р.".ExtractNumbersChars());
        Assert.Equal("a=1&b=2", new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }.BuildUriQuery());
        // An empty dictionary gives an empty string, whatever separators are passed.
        Assert.Equal("", new Dictionary<string, int>().BuildUriQuery(':', ';'));
        Assert.Throws<ArgumentNullException>(() => StringUtils.BuildUriQuery<int>(null));
    }

    [Fact]
    public void TemplateFillsNamesFormatsAndFlags()
    {
        // {name} is replaced, {@n:...} picks a plural form from n, {price:0.00} applies the format
        // string, and {gone}, which has no value, stays as written. {~hint} adds nothing to the
        // output for either "!" or 0.
        var t = new StringTemplate("{name} has {n} {@n:apple,apples} for {price:0.00}{~hint}, {gone}");
        Assert.Equal("Ann has 1 apple for 2.50, {gone}", t.ToString(new { name = "Ann", n = 1, price = 2.5, hint = "!" }));
        Assert.Equal("Bob has 3 apples for 1.50, {gone}", t.ToString(new Dictionary<string, object> { { "name", "Bob" }, { "n", 3 }, { "price", 1.5m }, { "hint", 0 } }));
        Assert.False(t.IsValid(new Dictionary<string, object> { { "name", 1 }, { "n", 1 }, { "price", 1 }, { "hint", 1 } }));
        // A template that has keys is not valid without values, while plain text is.
        Assert.False(t.IsValid());
        Assert.True(new StringTemplate("plain").IsValid());
        var e = Assert.Throws<ArgumentException>(() => new StringTemplate("Dear friend, see {name and more"));
        // The unclosed '{' sits at zero-based index 17, and the message quotes the text around it.
        Assert.Contains("17 position near ' see {name and '", e.Message);
    }

    [Fact]
    public void SecondBraceInKeyDropsWhatTheKeyGathered()
    {
        var values = new { x = "X", y = "Y" };
        // A '{' inside an open key ends that key, so "{{x}" comes out as written with x
        // unreplaced, while the later {y} still becomes Y. The same happens after a '~' flag.
        Assert.Equal("{{x} and Y", new StringTemplate("{{x} and {y}").ToString(values));
        Assert.Equal("{~{x} then Y", new StringTemplate("{~{x} then {y}").ToString(values));
    }

    [Theory]
    [InlineData(21, "one")]
    [InlineData(-21, "one")]
    [InlineData(24, "few")]
    [InlineData(112, "many")]
    [InlineData(5, "many")]
    public void TemplatePluralRussianStyle(int n, string expected)
    {
        // The three forms are picked from n: 21 and -21 give one, 24 gives few, and 112 and 5 give
        // many. Here n is passed as a string and parsed.
        Assert.Equal(expected, new StringTemplate("{@n:one, few, many}").ToString(new { n = n.ToString() }));
    }

    [Theory]
    [InlineData(-1, "item")]
    [InlineData(0, "items")]
    [InlineData(2, "items")]
    public void TemplatePluralEnglishStyle(long n, string expected)
    {
        // With two forms, only a magnitude of 1 takes the first, so -1 gives item and 0 gives
        // items. A long value is accepted.
        Assert.Equal(expected, new StringTemplate("{@n:item,items}").ToString(new { n }));
    }

    [Theory]
    [InlineData("?indow*.exe", "Windows NT.exe", true)]
    [InlineData("a*.txt", "abtxt", false)]
    [InlineData("a?c", "abbc", false)]
    [InlineData("(x)+*", "(x)+yz", true)]
    public void WildcardMatches(string pattern, string text, bool match)
    {
        // '?' matches exactly one character and '*' matches any run, while '.', '(', ')' and '+'
        // match only themselves, so "a*.txt" needs a literal dot.
        Assert.Equal(match, Wildcard.IsMatch(pattern)(text));
    }
}
