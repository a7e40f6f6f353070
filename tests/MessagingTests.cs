/*
 * Tests named message channels for zero, one and two typed arguments, the RequireReceiver mode,
 * and clearing through MessageSystem. It also tests GlobalMessenger, which takes only static
 * methods and is not emptied by MessageSystem.Clear. The constructor clears both registries so
 * listeners from one test never fire in another.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class MessagingTests
{
    /// <summary>
    /// A fresh list per test object; pings is static so that Ping can be a static method, and its
    /// test resets it.
    /// </summary>
    readonly List<string> got = new List<string>();
    static int pings;
    static void Ping() { pings++; }

    public MessagingTests() { MessageSystem.Clear(); GlobalMessenger.Clear(); }

    [Fact]
    public void BroadcastReachesNewestListenerFirst()
    {
        Action a = () => got.Add("a"), b = () => got.Add("b");
        Messenger.AddListener("tick", a);
        Messenger.AddListener("tick", b);
        Messenger<int>.AddListener("score", n => got.Add("score " + n));
        Messenger<string, int>.AddListener("hit", (s, n) => got.Add(s + n));
        Messenger.Broadcast("tick");
        Messenger<int>.Broadcast("score", 5);
        Messenger<string, int>.Broadcast("hit", "x", 2);
        Assert.Equal(new[] { "b", "a", "score 5", "x2" }, got);
        Assert.True(Messenger.RemoveListener("tick", b));
        Messenger.Broadcast("tick");
        Assert.Equal("a", got[4]);
        Assert.True(Messenger.RemoveListener("tick", a));
        // A second remove of the same delegate finds nothing and returns false. The broadcast with
        // no listener then adds nothing and does not throw.
        Assert.False(Messenger.RemoveListener("tick", a));
        Messenger.Broadcast("tick");
        Assert.Equal(5, got.Count);
    }

    [Fact]
    public void RequireReceiverThrowsWithoutListener()
    {
        Assert.Throws<InvalidOperationException>(() => Messenger.Broadcast("none", MessengerMode.RequireReceiver));
        Assert.Throws<InvalidOperationException>(() => Messenger<int>.Broadcast("none", 1, MessengerMode.RequireReceiver));
        Assert.Throws<InvalidOperationException>(() => Messenger<int, int>.Broadcast("none", 1, 2, MessengerMode.RequireReceiver));
        Assert.Throws<InvalidOperationException>(() => GlobalMessenger.Broadcast("none", MessengerMode.RequireReceiver));
    }

    [Fact]
    public void ClearReachesEveryTypedChannel()
    {
        Messenger<float>.AddListener("a", f => got.Add("f"));
        Messenger<float>.AddListener("b", f => got.Add("fb"));
        Messenger<bool, float>.AddListener("a", (x, f) => got.Add("bf"));
        // Clear("a") empties channel "a" in both the float and the bool-float messenger but leaves
        // "b". Clear() with no name then empties "b" too.
        MessageSystem.Clear("a");
        Messenger<float>.Broadcast("a", 1);
        Messenger<bool, float>.Broadcast("a", true, 1);
        Messenger<float>.Broadcast("b", 1);
        Assert.Equal(new[] { "fb" }, got);
        MessageSystem.Clear();
        Messenger<float>.Broadcast("b", 1);
        Assert.Single(got);
    }

    [Fact]
    public void GlobalMessengerTakesOnlyStaticMethods()
    {
        // The lambda reads the instance field got, so it is bound to this test object and refused;
        // Ping, a static method, is accepted.
        Assert.Throws<ArgumentException>(() => GlobalMessenger.AddListener("g", () => got.Add("g")));
        Assert.Throws<ArgumentNullException>(() => GlobalMessenger.AddListener("g", null));
        pings = 0;
        GlobalMessenger.AddListener("g", Ping);
        // Ping still fires after MessageSystem.Clear(), so that clear does not reach
        // GlobalMessenger.
        MessageSystem.Clear();
        GlobalMessenger.Broadcast("g");
        Assert.Equal(1, pings);
        Assert.True(GlobalMessenger.RemoveListener("g", Ping));
        GlobalMessenger.Broadcast("g");
        Assert.Equal(1, pings);
    }
}
