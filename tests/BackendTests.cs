/*
 * Exercises the backend client made by BackendProviderUnityEngine against a local
 * GameBackendServer, sending one CommandsPack that carries a non-ASCII string and a long count.
 * Call starts InvokeAsync and pumps engine frames until the callback fills in the result. The
 * answers checked carry the echoed commands, a time, the session id, the request path and the
 * content type. The tests cover query building, a blocking Invoke from the main thread and from a
 * worker, malformed or late answers, a stopped server, and a base address that already has a
 * query.
 */
using System;
using System.Diagnostics;
using System.Threading;
using ALNOMEX;
using Servers;
using UnityEngine;
using Xunit;

public class BackendTests : IDisposable
{
    readonly GameBackendServer server = new GameBackendServer();
    readonly CommandsPack pack = new CommandsPack { new JsonObject { ["cmd"] = "buy", ["item"] = "меч", ["count"] = 2L } };

    public BackendTests()
    {
        EngineHost.Reset();
        EngineHost.SendApplicationPause(false);
    }

    public void Dispose() { server.Dispose(); }

    /// <summary>
    /// The timeout is in milliseconds; the address gets "/api" added, and the client adds its own
    /// query to it.
    /// </summary>
    IBackend Create(int timeout = 5000) { return new BackendProviderUnityEngine().Create(server.BaseAddress + "/api", timeout); }

    BackEndResult Call(IBackend backend, bool async = true)
    {
        BackEndResult result = null;
        backend.InvokeAsync(pack, r => result = r, async);
        EngineHost.RunUntil(() => result != null);
        return result;
    }

    [Theory]
    [InlineData("s1", "u 1", true, "/api?async=1&uid=u%201")]
    [InlineData(null, null, false, "/api?async=0")]
    public void InvokeAsyncPostsPackAndGivesAnswer(string sid, string uid, bool async, string path)
    {
        var backend = Create();
        backend.SessionIdentifier = sid;
        backend.UserIdentifier = uid;
        var r = Call(backend, async);
        Assert.Equal(CommandStatus.Ok, r.Status);
        Assert.Equal(CommandCode.ERR_SUCCESS, r.Code);
        Assert.Equal(pack.ToString(false), MiniJSON.Json.Serialize(r.Answer["commands"]));
        // The server's time stamp must lie within ten seconds before now.
        Assert.InRange(DateTime.Now - DateTime.Parse((string)r.Answer["time"]), TimeSpan.Zero, TimeSpan.FromSeconds(10));
        Assert.Equal(sid, r.Answer["sid"]);
        Assert.Equal(path, r.Answer["path"]);
        Assert.Equal("application/json", r.Answer["contentType"]);
    }

    [Fact]
    public void InvokeFromWorkerThreadGivesAnswer()
    {
        var backend = Create();
        Call(backend); // warms the HTTP path: Invoke waits one second only
        var sent = server.LastRequest;
        BackEndResult r = null;
        var worker = new Thread(() => r = backend.Invoke(pack));
        worker.Start();
        // Waits up to five seconds for the worker's request to reach the server, then pumps frames
        // until the worker's Invoke returns.
        SpinWait.SpinUntil(() => server.LastRequest != sent, 5000);
        EngineHost.RunUntil(() => !worker.IsAlive);
        Assert.Equal(CommandStatus.Ok, r.Status);
        Assert.Equal("/api?async=0", r.Answer["path"]);
        // The handle of a pending async call is waited on from a second thread with no timeout
        // while the main thread pumps frames; done is true only if the handle was signaled.
        var pending = backend.InvokeAsync(pack, answer => r = answer, true);
        bool done = false;
        worker = new Thread(() => done = pending.AsyncWaitHandle.WaitOne(Timeout.Infinite));
        worker.Start();
        EngineHost.RunUntil(() => !worker.IsAlive);
        Assert.True(done);
    }

    [Fact]
    public void InvokeOnMainThreadEndsAtOneSecond()
    {
        var clock = Stopwatch.StartNew();
        var r = Create().Invoke(pack);
        // The server answers at once here, yet a blocking Invoke on the main thread is expected to
        // return a time-out error after between one and three seconds.
        Assert.InRange(clock.Elapsed.TotalSeconds, 1, 3);
        Assert.Equal(CommandCode.ERR_NETWORK_ERROR, r.Code);
        Assert.Equal("Time out!", r.Message);
    }

    [Theory]
    [InlineData(GameBackendServer.AnswerKind.NotJson, 0, CommandCode.ERR_RESPONCE_FORMAT_NOT_JSON, "Invalid JSON at 0: value expected")]
    [InlineData(GameBackendServer.AnswerKind.Null, 0, CommandCode.ERR_RESPONCE_FORMAT_NOT_OBJECT, "JSON parser returns null.")]
    [InlineData(GameBackendServer.AnswerKind.Array, 0, CommandCode.ERR_RESPONCE_FORMAT_NOT_OBJECT, "Invalid return type: System.Collections.Generic.List`1[System.Object]")]
    [InlineData(GameBackendServer.AnswerKind.Object, 3000, CommandCode.ERR_NETWORK_ERROR, "Time out!")]
    public void BadAnswerGivesError(GameBackendServer.AnswerKind kind, int delayMs, CommandCode code, string message)
    {
        server.Answer = kind;
        server.Delay = TimeSpan.FromMilliseconds(delayMs);
        // A 500 ms timeout against a 3000 ms delay forces the time-out case; the other cases get
        // 5000 ms, so a time-out can't hide the format error.
        var r = Call(Create(delayMs == 0 ? 5000 : 500));
        Assert.Equal(CommandStatus.Error, r.Status);
        Assert.Equal(code, r.Code);
        Assert.Equal(message, r.Message);
        Assert.Null(r.Answer);
    }

    [Fact]
    public void NoServerGivesTransportError()
    {
        server.Dispose();
        var r = Call(Create());
        Assert.Equal(CommandCode.ERR_NETWORK_ERROR, r.Code);
        // After Dispose nothing listens on the address, so the connection error text is expected
        // to mention "refused".
        Assert.Contains("refused", r.Message);
    }

    [Fact]
    public void AddressWithQueryIsRefused()
    {
        // A base address that already has a query is rejected, since the client appends its own
        // ?async=... query.
        Assert.Throws<ArgumentException>(() => new BackendProviderUnityEngine().Create(server.BaseAddress + "/api?v=1", 1000));
    }
}
