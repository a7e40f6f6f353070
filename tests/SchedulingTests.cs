/*
 * Tests for the persistent host object, the timers, the idle-event service and the per-frame
 * helpers, driven frame by frame through EngineHost.Step and RunUntil. The PersistentGameObject
 * instance survives EngineHost.Reset, so the constructor also finds any leftover instance and
 * destroys it before each test. Most assertions count how often a callback has run after a given
 * number of steps, which fixes the frame on which each helper fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class SchedulingTests
{
    public SchedulingTests()
    {
        EngineHost.Reset();
        var old = Object.FindObjectOfType(typeof(PersistentGameObject)) as PersistentGameObject;
        if (old != null) Object.Destroy(old.gameObject);
    }

    class Probe : MonoBehaviour { }

    [Fact]
    public void PersistentObjectIsOneSurvivingInstanceThatRelaysPauseAndQuit()
    {
        var inst = PersistentGameObject.Instance;
        EngineHost.Reset();
        // The instance outlives EngineHost.Reset.
        Assert.Same(inst, PersistentGameObject.Instance);
        var log = new List<string>();
        Action<bool> onPause = p => log.Add("pause " + p);
        Action onQuit = () => log.Add("quit");
        PersistentGameObject.OnPause += onPause;
        PersistentGameObject.OnQuit += onQuit;
        EngineHost.SendApplicationPause(true);
        EngineHost.SendApplicationQuit();
        // The handlers are removed because the events are static and would otherwise carry into
        // later tests.
        PersistentGameObject.OnPause -= onPause;
        PersistentGameObject.OnQuit -= onQuit;
        // Pause carries its flag, and the events fire in the order the engine messages were sent.
        Assert.Equal(new[] { "pause True", "quit" }, log);
    }

    [Fact]
    public void AnInstanceAlreadyInTheSceneIsUsed()
    {
        var mine = new GameObject("Boot").AddComponent<PersistentGameObject>();
        Assert.Same(mine, PersistentGameObject.Instance);
        // Components requested through GetOrAddComponent are placed on the persistent object's own
        // GameObject.
        Assert.Same(mine.gameObject, PersistentGameObject.GetOrAddComponent<Probe>().gameObject);
        EngineHost.Reset();
        // An instance added to an ordinary scene object does not survive Reset, so a different one
        // is returned afterwards.
        Assert.NotSame(mine, PersistentGameObject.Instance);
    }

    [Fact]
    public void ComponentsAreSharedWithoutAnIdAndOnePerId()
    {
        var shared = PersistentGameObject.GetOrAddComponent<Probe>();
        // Without an id, the generic and Type overloads return the same shared component.
        Assert.Same(shared, PersistentGameObject.GetOrAddComponent(typeof(Probe)));
        var a = PersistentGameObject.GetOrAddComponent<Probe>("a");
        Assert.NotSame(shared, a);
        Assert.Same(a, PersistentGameObject.GetOrAddComponent(typeof(Probe), "a"));
        Assert.NotSame(a, PersistentGameObject.GetOrAddComponent(typeof(Probe), "b"));
        // Id "a" is already held by a Probe, so asking for another type under it gives null.
        Assert.Null(PersistentGameObject.GetOrAddComponent<UpdateHelper>("a"));
    }

    [Fact]
    public void DelayWaitsPastTheFrameEndAndTheSeconds()
    {
        var host = new GameObject("Host").AddComponent<Probe>();
        int ran = 0, ranLater = 0;
        // A delay with no host or time runs after the frame ends: not on the first step, but by
        // the second.
        Timer.Delay(() => ran++);
        Timer.Delay(host, 0.3f, () => ranLater++);
        EngineHost.Step();
        Assert.Equal(0, ran);
        EngineHost.Step();
        // Two steps fall well short of 0.3 s, so the timed delay has not run yet.
        Assert.Equal((1, 0), (ran, ranLater));
        Assert.True(EngineHost.RunUntil(() => ranLater == 1, 2f));
        Assert.Equal(1, ran);
    }

    [Fact]
    public void ControlledDelayStopsAndRestartsRunningOnce()
    {
        int ran = 0;
        var timer = Timer.DelayControlled(0.02f, () => ran++);
        // Stopping before the 0.02 s pass keeps the action from running, even after 0.05 s.
        timer.Stop();
        EngineHost.RunUntil(() => false, 0.05f);
        Assert.Equal(0, ran);
        timer.Restart();
        // Restart does not run the action at once; it runs only after the delay.
        Assert.Equal(0, ran);
        Assert.True(EngineHost.RunUntil(() => ran > 0, 1f));
        timer.Restart();
        timer.Stop();
        // Once the action has run, Restart does not schedule it again, so ran stays at 1.
        timer.Restart();
        EngineHost.RunUntil(() => false, 0.05f);
        Assert.Equal(1, ran);
        var later = Timer.DelayControlled(0.3f, () => ran++);
        EngineHost.Step();
        EngineHost.Step();
        // Restart on a pending timer starts the countdown over, so one more step does not fire it.
        later.Restart();
        EngineHost.Step();
        Assert.Equal(1, ran);
        // A null action returns null instead of a timer.
        Assert.Null(Timer.DelayControlled(0.02f, null));
    }

    [Fact]
    public void WaitWhilePollsEachFrameAndEndOfFrameActionRunsAtFrameEnd()
    {
        int polls = 0, ends = 0;
        // The predicate is checked once at the call and then once per frame until it returns
        // false. Calls 1, 2 and 3 happen, the third returns false, and polling stops, so four
        // steps still leave polls at 3.
        Timer.WaitWhile(() => ++polls < 3);
        Timer.WaitForEndOfFrame(() => ends++);
        Assert.Equal((1, 0), (polls, ends));
        for (int i = 0; i < 4; i++) EngineHost.Step();
        Assert.Equal((3, 1), (polls, ends));
    }

    [Fact]
    public void IdleEventsFireOncePerIdlePeriodAndRepeatsEnd()
    {
        var idle = new IdleService();
        // An idle time of zero is refused with an Exception.
        Assert.Throws<Exception>(() => idle.Add("bad", 0, t => { }));
        var log = new List<string>();
        idle.Add("hint", 9f, t => log.Add("old"));
        // Adding a key that already exists replaces it, so the 9 s handler never logs.
        idle.Add("hint", 0.25f, t => log.Add("hint"));
        // The last argument lets "twice" fire in two idle periods, after which it is gone.
        idle.Add("twice", 0.25f, t => log.Add("twice"), 2);
        idle.Add("gone", 0.25f, t => log.Add("gone"));
        Assert.True(idle.Remove("gone"));
        Assert.False(idle.Has("gone"));
        // A throwing handler does not stop the others, and its exception text ends up in
        // ALNOMEX.Log.
        idle.Add("boom", 0.05f, t => throw new InvalidOperationException("boom"));
        Assert.Empty(log);
        EngineHost.RunUntil(() => false, 0.4f);
        Assert.Equal(new[] { "twice", "hint" }, log);
        Assert.Contains("boom", ALNOMEX.Log.GetLog());
        // Reset starts a new idle period, so hint and twice fire again. After that, twice has used
        // its count of 2 and is removed.
        idle.Reset();
        EngineHost.RunUntil(() => false, 0.4f);
        Assert.Equal(new[] { "twice", "hint", "twice", "hint" }, log);
        Assert.False(idle.Has("twice"));
    }

    [Fact]
    public void UpdateHandlersRunEachFrameAndHelperCoroutinesStop()
    {
        int frames = 0, steps = 0;
        Action tick = () => frames++;
        UpdateHelper.OnUpdate += tick;
        EngineHost.Step();
        EngineHost.Step();
        UpdateHelper.OnUpdate -= tick;
        EngineHost.Step();
        // Only the two steps made while subscribed are counted.
        Assert.Equal(2, frames);

        IEnumerator Loop() { while (true) { steps++; yield return null; } }
        var loop = Loop();
        // The coroutine's first step runs when it starts and one more runs on the next frame.
        // Stopping it keeps later frames from advancing it, so steps stays at 2.
        CoroutineHelper.StartCoroutineWrapper(loop);
        EngineHost.Step();
        CoroutineHelper.StopCoroutineWrapper(loop);
        EngineHost.Step();
        Assert.Equal(2, steps);
    }
}
