/*
 * Checks Inventory<string> counting over a dictionary of EncodedInt32 counts, the events it raises
 * and its refusal of counts below one. It also checks ReadOnlyDictionary, a read-through view that
 * throws its given message on every write.
 */
using System;
using System.Collections.Generic;
using NorleTia.Collections;
using Xunit;

public class InventoryTests
{
    [Fact]
    public void CountsEventsAndItemsCountFollowAddAndRemove()
    {
        var inv = new Inventory<string>(new Dictionary<string, EncodedInt32>());
        var events = new List<string>();
        inv.ItemAdded += k => events.Add("+" + k);
        inv.ItemRemoved += k => events.Add("-" + k);

        // Add and Remove return the count left under that key. Sword 1 minus 5 gives -4 and drops
        // the key, and ItemsCount, the sum over all keys, falls to the one arrow left.
        Assert.Equal(1, inv.Add("sword"));
        Assert.Equal(3, inv.Add("arrow", 3));
        Assert.Equal(4, inv.ItemsCount);
        Assert.Equal(1, inv.Remove("arrow", 2));
        Assert.Equal(2, inv.ItemsCount);
        Assert.Equal(-4, inv.Remove("sword", 5));
        Assert.False(inv.Contains("sword"));
        Assert.Equal(1, inv.Count);
        Assert.Equal(1, inv.ItemsCount);
        // Removing a key that is not there returns -1 and still raises ItemRemoved, as the last
        // event shows.
        Assert.Equal(-1, inv.Remove("shield"));
        Assert.Equal(new[] { "+sword", "+arrow", "-arrow", "-sword", "-shield" }, events);
    }

    [Fact]
    public void CountsBelowOneAreRefused()
    {
        var inv = new Inventory<string>(new Dictionary<string, EncodedInt32>());
        Assert.Throws<ArgumentOutOfRangeException>(() => inv.Add("sword", 0));
        Assert.Throws<ArgumentOutOfRangeException>(() => inv.Remove("sword", -1));
        Assert.Equal(0, inv.ItemsCount);
    }

    [Fact]
    public void ReadOnlyDictionaryReadsThroughAndRefusesEveryWrite()
    {
        var data = new Dictionary<string, int>();
        var ro = new ReadOnlyDictionary<string, int>(data, "locked");
        // A write to data after wrapping is visible through ro, so the view holds the live
        // dictionary and not a snapshot.
        data["a"] = 1;
        Assert.Equal(1, ro["a"]);
        Assert.True(ro.TryGetValue("a", out _));
        Assert.Single(ro);

        foreach (var write in new Action[] { () => ro.Add("b", 2), () => ro["a"] = 2, () => ro.Remove("a"), () => ro.Clear() })
            Assert.Equal("locked", Assert.Throws<InvalidOperationException>(write).Message);
        Assert.Equal(1, data["a"]);
        Assert.Throws<InvalidOperationException>(() => new ReadOnlyDictionary<string, int>(data, null).Clear());
    }
}
