/*
 * Checks the cancelable callbacks. A callback added to a CancelableBehaviour's bunch is canceled
 * when its GameObject is destroyed. Each Add form fires at most one of its two handlers, and only
 * once. Cancel on a bunch silences every item registered before it.
 */
using System.Collections.Generic;
using ALNOMEX;
using UnityEngine;
using Xunit;

public class CallbackTests
{
    public CallbackTests() { EngineHost.Reset(); }

    [Fact]
    public void DestroyingTheOwnerSilencesItsPendingCallback()
    {
        var go = new GameObject("Shop");
        var log = new List<bool>();
        var cback = go.AddComponent<CancelableBehaviour>().bunch.Add(ok => log.Add(ok));
        // The completion is due after 0.01 s, but the owner is destroyed at once, before any frame
        // runs.
        Timer.Delay(0.01f, () => cback.Complete(true));
        Object.Destroy(go);
        Assert.True(cback.isCanceled);
        // Runs frames for 0.1 s, well past the delay, so a completion that was not silenced would
        // have shown up in the log.
        EngineHost.RunUntil(() => false, 0.1f);
        Assert.Empty(log);
    }

    [Fact]
    public void EachFormFiresOneHandlerOnceThenDropsBoth()
    {
        var bunch = new CancelableBunch();
        var log = new List<string>();
        var a = bunch.Add(() => log.Add("s"), () => log.Add("f"));
        a.Succeed(); a.Succeed(); a.Fail();
        var b = bunch.Add<int>(r => log.Add("s" + r), () => log.Add("f"));
        b.Fail(); b.Succeed(1); b.Fail();
        var c = bunch.Add<int, string>((r, s) => log.Add(r + s), () => log.Add("f"));
        c.Succeed(2, "x"); c.Fail();
        var d = bunch.Add<int, string>(r => log.Add("s" + r), e => log.Add(e));
        d.Fail("e"); d.Succeed(3);
        var e = bunch.Add<string>(() => log.Add("s"), er => log.Add(er));
        e.Succeed(); e.Fail("x");
        var f = bunch.Add(ok => log.Add(ok ? "t" : "n"));
        f.Complete(false); f.Complete(true);
        // Only the first call on each item counts: a gives "s", b gives "f", c gives "2x", d gives
        // "e", e gives "s", and f gives "n".
        Assert.Equal(new[] { "s", "f", "2x", "e", "s", "n" }, log);
    }

    [Fact]
    public void CancelSilencesEveryItemAndBlocksRegisteringUntilAnAddReopens()
    {
        var bunch = new CancelableBunch();
        bunch.Cancel();
        // Canceling an empty bunch does not mark it canceled.
        Assert.False(bunch.isCanceled);
        var fired = new List<string>();
        var a = bunch.Add(() => fired.Add("a"), () => fired.Add("a!"));
        var b = bunch.Add<string, int>(s => fired.Add(s), n => fired.Add("b!"));
        var token = new Cancelable<int>(7);
        bunch.Add(token);
        bunch.Cancel();
        a.Succeed(); b.Fail(1);
        Assert.Empty(fired);
        Assert.True(a.isCanceled && b.isCanceled && token.isCanceled && bunch.isCanceled);
        // A canceled token keeps its value.
        Assert.Equal(7, token.Value);

        // The bunch is canceled here, so this item is not registered; the next Cancel leaves it
        // live and it still fires.
        var late = bunch.Add(ok => fired.Add("late"));
        bunch.Cancel();
        Assert.False(late.isCanceled);
        late.Complete(true);

        // Adding a Cancelable token reopens the bunch, and items added after that are registered
        // and canceled again.
        bunch.Add(new Cancelable<int>());
        Assert.False(bunch.isCanceled);
        var next = bunch.Add(() => fired.Add("next"), null);
        bunch.Cancel();
        next.Succeed();
        Assert.True(next.isCanceled);
        Assert.Equal(new[] { "late" }, fired);
    }
}
