/*
 * Fires named callbacks once a given number of seconds has passed since construction or the last
 * Reset, driving them from one coroutine on a MonoBehaviour. Add and Reset restart the wait:
 * StartTimeout first runs CheckTimeout to fire every due event, then starts a coroutine that
 * sleeps until the nearest pending event. When the coroutine wakes, it repeats the same step. All
 * events share one time stamp, so Reset makes every event pending again.
 */
#define AQUALOG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IdleService {
    
    class Event {
        public string name;
        public float time;
        public Action<float> onTimeout;
        public int repeat;
        public bool issued;
    }

    public IdleService( MonoBehaviour component = null ) {
        // Without a component, coroutines run on PersistentGameObject.Instance.
        this.component = component ?? PersistentGameObject.Instance;
    }

    List<Event> events = new List<Event>();
    MonoBehaviour component;
    Coroutine coroutine;
    DateTime stamp = DateTime.UtcNow;

    public void Reset()
    {
        stamp = DateTime.UtcNow;
        StopTimeout();
        events.ForEach( e => e.issued = false);
        StartTimeout();
    }

    public bool Has(string name)
    {
        return events.Find( e => e.name == name ) != null;
    }

    public void Add( string name, float time, Action<float> onTimeout, int repeat = 0 ) {
        if (time <= 0) {
            throw new Exception("Invalid time value="+time);
        }
        // Names are unique: adding an existing name replaces that event.
        events.RemoveAll( e => e.name == name );

        events.Add( new Event {
            name = name,
            time = time,
            onTimeout = onTimeout,
            repeat = repeat
        } );

        StopTimeout();
        StartTimeout();
    }

    public bool Remove( string name )
    {
        int index = events.FindIndex( e => e.name == name );
        if (index < 0) {
            return false;
        }
        events.RemoveAt( index );
        return true;
    }

    float elapsed { get { return (float)(DateTime.UtcNow-stamp).TotalSeconds; } }

    private void StopTimeout() {
        if (coroutine != null) {
            component.StopCoroutine( coroutine );
            coroutine = null;
        }
    }
    
    private float CalcDuration(float elapsed )
    {
        float min = float.MaxValue;
        foreach (var e in events) {
            if (e.issued) continue;
            // Gives the seconds left until the nearest pending event; for events at 5 and 10
            // seconds with 3 elapsed, this returns 2. With none pending it stays float.MaxValue,
            // and no coroutine starts.
            min = Math.Min( e.time - elapsed, min );
        }
        return min;
    }

    private void StartTimeout() {
        if (events.Count > 0 && coroutine == null) {
            float elapsed = CheckTimeout();
            // A callback that calls Add has started the coroutine already.
            if (events.Count > 0 && coroutine == null) {
                float duration = CalcDuration( elapsed);
                if (duration < float.MaxValue) {
                    coroutine = component.StartCoroutine( StartTimeoutCo( duration ) );
                }
            }
        }
    }

    private float CheckTimeout() {
        var elapsed = this.elapsed;
        // Walks backwards so RemoveAt does not skip the next event.
        for (int i = events.Count - 1; i >= 0; i--) {
            var e = events[i];
            if (e.issued || elapsed < e.time) continue;

            Action<float> callback = e.onTimeout;
            // A positive repeat counts firings across resets: repeat 2 fires once, fires again
            // after a Reset, then is removed. Zero keeps the event forever, firing once per Reset.
            if (e.repeat > 0) {
                e.issued = true;
                e.repeat--;
                if (e.repeat == 0) {
                    events.RemoveAt( i );
                }
            } else {
                e.issued = true;
            }

            // Exceptions are logged so one failing callback does not stop the remaining events.
            try {
                callback.Fire( elapsed );
            } catch (Exception ex) {
                ALNOMEX.Log.Error( ex.Message + (ex.InnerException == null ? string.Empty : "\n InnerException:\n" + ex.InnerException.StackTrace) );
            }
        } 

        return elapsed;
    } 

    IEnumerator StartTimeoutCo(float seconds)
    {
        yield return new WaitForSeconds( seconds );
        // Cleared first, since StartTimeout starts nothing while a coroutine is recorded.
        coroutine = null;
        StartTimeout();
    }
}
