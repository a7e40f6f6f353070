/*
 * Captures console output to check the Log API: level chosen by category, thread tag, ring reads
 * newest or oldest first, a cap of 100 entries, contexts written on dispose, queued exceptions and
 * ILogHelper logging. AQUALOG is defined for this file.
 */
#define AQUALOG
using System;
using System.Collections.Generic;
using System.IO;
using ALNOMEX;
using Xunit;

public class LoggingTests
{
    class Shop : ILogHelper { }


    /// <summary>
    /// Messages from any thread other than managed thread 1 carry " #" and the thread id, so the
    /// expected text adds that suffix when xUnit runs on another thread.
    /// </summary>
    static string Tag { get { return Environment.CurrentManagedThreadId == 1 ? "" : " #" + Environment.CurrentManagedThreadId; } }

    static string[] Lines(string s) { return s.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries); }

    static string[] Capture(Action a)
    {
        var old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { a(); } finally { Console.SetOut(old); }
        return Lines(w.ToString());
    }

    [Fact]
    public void MessagesReachDeviceLogAndRing()
    {
        var o = Capture(() =>
        {
            Log.Write("Net", "sent {0}", 3);
            // The "Error" category logs at error level. "{x}" with no arguments is written
            // literally and is not formatted.
            Log.Write("Error", "{x}");
            Log.Trace("t{0}", 1);
            Log.Warning("w");
            Log.Error("e{0}", 2);
        });
        Assert.EndsWith(".LogInfo(Unity, [Net]" + Tag + ":  sent 3)", o[0]);
        Assert.EndsWith(".LogError(Unity, [Error]" + Tag + ":  {x})", o[1]);
        Assert.EndsWith(".LogInfo(Unity, t1)", o[2]);
        Assert.EndsWith(".LogWarning(Unity, w)", o[3]);
        Assert.EndsWith(".LogError(Unity, e2)", o[4]);
        // GetLog(true) lists the newest entry first. Only the first five are checked because the
        // ring is shared with other tests.
        Assert.Equal(new[] { "e2", "w", "t1", "[Error]" + Tag + ":  {x}", "[Net]" + Tag + ":  sent 3" }, Lines(Log.GetLog(true))[..5]);
    }

    [Fact]
    public void RingKeepsLast100()
    {
        // After 105 entries the oldest five, n0 to n4, are gone, and GetLog() lists the rest
        // oldest first.
        Capture(() => { for (int i = 0; i < 105; i++) Log.Trace("n" + i); });
        var lines = Lines(Log.GetLog());
        Assert.Equal(100, lines.Length);
        Assert.Equal("n5", lines[0]);
        Assert.Equal("n104", lines[99]);
    }

    [Fact]
    public void RingCanBeReadWhileAWorkerLogs()
    {
        Capture(() =>
        {
            var worker = new System.Threading.Thread(() => { for (int i = 0; i < 100000; i++) Log.Trace("w"); });
            worker.Start();
            while (worker.IsAlive) Log.GetLog();
        });
        Assert.Equal(100, Lines(Log.GetLog()).Length);
    }

    [Fact]
    public void ContextIsWrittenOnLeave()
    {
        var o = Capture(() =>
        {
            using (var c = Log.Enter("Warning")) { c.Append("a"); c.AppendFormat("{0}", 1); }
            Log.WarningIfFail(() => true, "ok");
            // Only the failing predicate logs, so two lines appear: the context text joined as
            // "a1" when the using block ends, and then "bad 7".
            Log.WarningIfFail(() => false, "bad {0}", 7);
        });
        Assert.Equal(2, o.Length);
        Assert.EndsWith(".LogWarning(Unity, [Warning]" + Tag + ":  a1)", o[0]);
        Assert.EndsWith(".LogWarning(Unity, bad 7)", o[1]);
        Assert.Equal(new[] { "bad 7", "[Warning]" + Tag + ":  a1" }, Lines(Log.GetLog(true))[..2]);
    }

    [Fact]
    public void ExceptionsQueueUntilInitialized()
    {
        var got = new List<string>();
        ExceptionLogger.Initialize((e, s) => { });
        ExceptionLogger.Initialize(null);
        // With no handler set, both reports wait in a queue; the no-op handler set and removed
        // earlier gets neither. Setting a handler delivers them in order, each with False, and
        // then "c" arrives with True.
        Log.ReportException(new Exception("a"), true);
        ExceptionLogger.Log(new Exception("b"));
        Assert.Empty(got);
        ExceptionLogger.Initialize((e, s) => got.Add(e.Message + s));
        ExceptionLogger.Log(new Exception("c"), true);
        ExceptionLogger.Initialize(null);
        Assert.Equal(new[] { "aFalse", "bFalse", "cTrue" }, got);
    }

    [Fact]
    public void HelperLogsUnderItsTypeName()
    {
        var o = Capture(() => { new Shop().trace("bought {0}", "x"); new Shop().error("no {0}", "y"); });
        Assert.EndsWith(".LogInfo(Unity, [Shop]" + Tag + ":  bought x)", o[0]);
        Assert.EndsWith(".LogError(Unity, Shop: no y)", o[1]);
    }
}
