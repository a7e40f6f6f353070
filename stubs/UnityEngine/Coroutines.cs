// Stands in for the Unity engine: coroutines and what they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;   // what the last step yielded
        internal int frame;     // the frame of the last step (for WaitForEndOfFrame: the frame it resumes in)
        internal double until;  // WaitForSeconds: the clock time it resumes at
        internal bool done;

        internal Coroutine() { }
    }

    /// <summary>Real seconds.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes after this frame's GUI pass.</summary>
    public sealed class WaitForEndOfFrame { }

    /// <summary>Something a coroutine can yield to wait while keepWaiting is true (a WWW).</summary>
    internal interface IHostWait
    {
        bool keepWaiting { get; }
    }

    /// <summary>
    /// Runs the coroutines of every behaviour. A yielded null (or anything else not listed) waits one frame;
    /// WaitForSeconds waits real time; WaitForEndOfFrame resumes at the end of the frame; a nested IEnumerator
    /// is started as a coroutine of its own, and it or a yielded Coroutine is waited for: the waiting one goes on as soon as it ends.
    /// </summary>
    internal static class Scheduler
    {
        static readonly List<Coroutine> running = new List<Coroutine>();
        internal static int frame;
        internal static bool beforeEndOfFrame; // inside EngineHost.Step, before its end-of-frame resumptions

        /// <summary>The first step runs at once, as in Unity; an enumerator stopped before resumes where it was.</summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in running)
                if (match(c)) c.done = true;
        }


        /// <summary>Resumes each coroutine whose wait is over: the frame's pass, or its end-of-frame pass.</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (c.owner == null) c.done = true; // its object was destroyed
                else if (Ready(c, endOfFrame)) Advance(c);
            }
            running.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.wait is WaitForEndOfFrame) return endOfFrame && c.frame <= frame;
            if (endOfFrame) return false;
            if (c.wait is Coroutine other) return other.done;
            if (c.wait is IHostWait hostWait) return !hostWait.keepWaiting;
            return c.frame < frame && (!(c.wait is WaitForSeconds) || Time.clock.Elapsed.TotalSeconds >= c.until);
        }

        /// <summary>One step; an exception is logged and ends the coroutine.</summary>
        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                foreach (var waiting in running.ToArray()) // as in Unity, whoever waits for it goes on at once
                    if (waiting.wait == c && !waiting.done) Advance(waiting);
            }
            if (c.done) return;
            var y = c.routine.Current;
            c.wait = y is IEnumerator nested ? Start(c.owner, nested) : y;
            c.frame = y is WaitForEndOfFrame && !beforeEndOfFrame ? frame + 1 : frame;
            c.until = Time.clock.Elapsed.TotalSeconds + (y is WaitForSeconds w ? w.seconds : 0);
        }
    }
}
