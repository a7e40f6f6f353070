/*
 * Unit checks for helper collections and extension methods: ObservableList change events,
 * PropertyBag defaults, DictionaryHelper set operations, cached and typed dictionary lookups,
 * predicate combinators, byte writing and reading at offsets, and reflection and delegate helpers.
 * The typed-lookup test runs inside JsonTests.UnderCommaCulture and still expects "1.5" with a
 * point.
 */
using System;
using System.Collections.Generic;
using ALNOMEX;
using Xunit;
using D = System.Collections.Generic.Dictionary<string, int>;

public class CollectionTests
{
    [Fact]
    public void ObservableListRaisesOncePerChange()
    {
        var list = new ObservableList<int>();
        int changes = 0;
        list.OnChanged += l => changes++;
        list.Add(3);
        list.AddRange(new[] { 1, 2 });
        list.Insert(0, 5);
        list[1] = 4;
        Assert.Equal(5, list[0]);
        list.Sort();
        list.Reverse();
        // Trace: [3] becomes [3,1,2], then [5,3,1,2], then [5,4,1,2] after the set; sorting gives
        // [1,2,4,5] and reversing gives [5,4,2,1].
        Assert.Equal(new[] { 5, 4, 2, 1 }, list);
        list.Remove(9);
        list.RemoveAt(0);
        Assert.Equal(0, list.RemoveAll(x => x > 10));
        ((List<int>)list).Add(7);
        list.Clear();
        // Ten events: Add, AddRange, Insert, the indexer set, Sort, Reverse, Remove of an absent
        // 9, RemoveAt, RemoveAll removing nothing, and Clear. The Add made through the List<int>
        // cast is not counted.
        Assert.Equal(10, changes);
    }

    [Fact]
    public void PropertyBagReadsMissingKeyAsAddedDefault()
    {
        var bag = new PropertyBag<string, int>();
        // Reading a missing key adds it with the default value, so the += that follows works on 0.
        Assert.True(bag["hp"] == 0 && bag.ContainsKey("hp"));
        bag["hp"] += 7;
        Assert.Equal(7, bag["hp"]);
    }

    [Fact]
    public void DictionariesCombineByKeys()
    {
        var one = new D { ["a"] = 1, ["b"] = 2, ["c"] = 2 };
        var other = new D { ["b"] = 20, ["d"] = 4 };
        // Reflect swaps keys and values; for the duplicate value 2, the entry from "c" is kept.
        Assert.Equal(new Dictionary<int, string> { [1] = "a", [2] = "c" }, DictionaryHelper.Reflect(one));
        // Intersection keeps the shared key "b", taking its value from the first dictionary when
        // the flag is true and from the second when it is false; Union settles "b" the same way.
        Assert.Equal(new D { ["b"] = 2 }, DictionaryHelper.Intersection(one, other, true));
        Assert.Equal(new D { ["b"] = 20 }, DictionaryHelper.Intersection(one, other, false));
        Assert.Equal(new D { ["a"] = 1, ["b"] = 2, ["c"] = 2, ["d"] = 4 }, DictionaryHelper.Union(one, other, true));
        Assert.Equal(20, DictionaryHelper.Union(one, other, false)["b"]);
        Assert.Equal(new D { ["a"] = 1, ["c"] = 2 }, DictionaryHelper.Subtract(one, other));
        // "x" maps to "a" and then to 1; "y" maps to "z", which is not a key of one, so it is
        // dropped.
        Assert.Equal(new D { ["x"] = 1 }, DictionaryHelper.LinkWithKey(new Dictionary<string, string> { ["x"] = "a", ["y"] = "z" }, one));
        Assert.Equal(one, DictionaryHelper.ToList(one));
        // List Subtract removes only the values found in the other list and keeps the duplicate
        // 2s.
        Assert.Equal(new List<int> { 1, 2, 2 }, new List<int> { 1, 2, 3, 2 }.Subtract(new List<int> { 3 }));
    }

    [Fact]
    public void CachedValueIsCalculatedOnce()
    {
        var cache = new Dictionary<string, string>();
        int calls = 0;
        Assert.Equal("v", cache.GetCachedValue("k", () => { calls++; return "v"; }));
        Assert.Equal("v", cache.GetCachedValue("k", () => { calls++; return "w"; }));
        // The second factory never runs, so calls stays 1; GetValue returns the given default for
        // a missing key.
        Assert.Equal((1, "d", "v"), (calls, cache.GetValue("z", "d"), cache.GetValue("k", "d")));
    }

    [Fact]
    public void ObjectMapValuesConvertInvariantly() => JsonTests.UnderCommaCulture(() =>
    {
        var map = new Dictionary<string, object> { ["f"] = 1.5, ["s"] = "12", ["l"] = 5000000000L, ["i"] = 7, ["n"] = null, ["o"] = new object() };
        // A null value gives the default "d", and a value of an unhandled type gives null.
        Assert.Equal(("1.5", "d", null), (map.GetStringValue("f"), map.GetStringValue("n", "d"), map.GetStringValue("o")));
        Assert.Equal((12L, 5000000000L), (map.GetLongValue("s"), map.GetLongValue("l")));
        Assert.Equal((12, 7, 3), (map.GetIntValue("s"), map.GetIntValue("i"), map.GetIntValue("none", 3)));
        // 5000000000 is beyond the int range, so GetIntValue throws instead of truncating.
        Assert.Throws<OverflowException>(() => map.GetIntValue("l"));
    });

    [Fact]
    public void PredicatesCombineAndStopEarly()
    {
        Predicate<int> pos = x => x > 0, even = x => x % 2 == 0, boom = x => throw new Exception();
        // boom throws if it is evaluated, so each passing case also shows that evaluation stopped
        // early; with no predicates, TrueForAll gives true and TrueForAny gives false.
        Assert.True(Predicates<int>.TrueForAll(pos, even)(2) && !Predicates<int>.TrueForAll(even, boom)(3));
        Assert.True(Predicates<int>.TrueForAny(pos, boom)(3) && !Predicates<int>.TrueForAny(pos, even)(-1));
        Assert.True(Predicates<int>.FalseForAll(pos, even)(-1) && !Predicates<int>.FalseForAll(even, boom)(2));
        Assert.True(Predicates<int>.FalseForAny(even, boom)(3) && !Predicates<int>.FalseForAny(pos, even)(2));
        Assert.True(Predicates<int>.TrueForAll()(0) && !Predicates<int>.TrueForAny()(0));
    }

    [Fact]
    public void BytesAreWrittenAndReadAtAdvancingOffsets()
    {
        var data = new byte[15];
        int offset = 7.Write(data);
        offset += 9000000000L.Write(data, offset);
        offset += true.Write(data, offset) + 'x'.Write(data, offset + 1);
        // Offsets: an int takes 4 bytes, then a long takes 8 (ending at 12), a bool 1 at 12, and
        // the char 2 at 13, for 4 + 8 + 1 + 2 = 15.
        Assert.Equal(15, offset);
        offset = 0;
        // The long's eight bytes read back as an unsigned 9000000000, which leaves the offset at
        // 12.
        Assert.Equal((7, 9000000000UL, 12), (data.ReadInt32(ref offset), data.ReadUInt64(ref offset), offset));
        // A double at offset 8 is expected to throw; its 8 bytes would end past the 15-byte array.
        Assert.Throws<ArgumentException>(() => 1.5.Write(data, 8));
    }

    [Fact]
    public void ReflectionHelpersAndDelegatesForward()
    {
        var t = typeof(ObservableList<int>);
        Assert.True(t.GetBaseType() == typeof(List<int>) && t.GetIsClass() && !t.GetIsEnum());
        Assert.Contains(typeof(IList<int>), t.AllInterfaces());
        Assert.Contains(t.AllProperties(), p => p.Name == "Count");
        Assert.Contains(t.AllMethods(), m => m.Name == "Sort");
        Func<int, string> get = k => "v" + k;
        Assert.Equal(get.Method, get.MethodInfo());

        // The predicate decides whether a key is present; a false result gives out null and does
        // not call get.
        var lookup = get.MakeTryGetValue(k => k > 0);
        string value;
        Assert.True(lookup(2, out value) && value == "v2");
        Assert.False(lookup(0, out value) || value != null);
        int sum = 0;
        ((Action)null).Fire();
        ((Action<int, int, int, int>)((a, b, c, d) => sum = a + b + c + d)).Fire(1, 2, 3, 4);
        // Fire on a null Action did nothing, and the four-argument Fire forwarded 1 + 2 + 3 + 4 =
        // 10.
        Assert.Equal(10, sum);
    }
}
