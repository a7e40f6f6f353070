using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Deferred invocation utility.
/// </summary>
public static class Timer {
	/// <summary>
	/// Predicate delegate without predicate parameter.
	/// </summary>
	public delegate bool NoParamPredicate();

    /// <summary>
    /// Generic controllable timer interface.
    /// </summary>
    public interface IControl {
        /// <summary>
        /// Stops the timer if it is running.
        /// </summary>
        void Stop();
        /// <summary>
        /// Restarts the timer. If timer is not running, starts it.
        /// </summary>
        void Restart();
    }

    /// <summary>
    /// Restarting waits out the whole delay again; once the action has run, it does not run it
    /// again.
    /// </summary>
    private class Control : IControl {
        private MonoBehaviour component;
        private IEnumerator routine;
        private bool stopped = true;
        private float seconds;
        private System.Action action;
        private bool fired;

        public Control(MonoBehaviour component, float seconds, System.Action action) {
            this.component = component;
            this.seconds = seconds;
            this.action = action;
        }

        private void Fire() {
            fired = true;
            action();
        }

        public void Stop() {
            if (!stopped) {
                stopped = true;
                // Skipped when already stopped, so Stop is idempotent.
                component.StopCoroutine(routine);
            }
        }

        public void Restart() {
            Stop();
            if (!fired) {
                routine = DelayCoroutine(seconds, Fire);
            }
            component.StartCoroutine(routine);
            stopped = false;
        }
    }

	private static IEnumerator DelayCoroutine(float seconds, System.Action action) {
        // Waits for the end of the current frame before the delay starts, so even a zero delay
        // defers the action.
        yield return new WaitForEndOfFrame();
		yield return new WaitForSeconds(seconds);
		action();
	}

    private static IEnumerator WaitForEndOfFrameCoroutine(System.Action action) {
        yield return new WaitForEndOfFrame();
        action();
    }

	/// <summary>
	/// Invoke action after specified delay.
	/// </summary>
    /// <param name="component">Component.</param>
	/// <param name="seconds">Duration in seconds.</param>
	/// <param name="action">Action.</param>
	public static void Delay(MonoBehaviour component, float seconds, System.Action action) {
        if (action == null) {
            return;
        }
		component.StartCoroutine(DelayCoroutine(seconds, action));
	}

	/// <summary>
	/// Invoke action next frame.
	/// </summary>
	/// <param name="action">Action.</param>
	public static void Delay(System.Action action) {
		// A delay of 0 still waits for the end of frame, as the next frame.
		Delay(0, action);
	}

	/// <summary>
	/// Invoke action after specified delay.
	/// </summary>
	/// <param name="seconds">Duration in seconds.</param>
	/// <param name="action">Action.</param>
	public static void Delay(float seconds, System.Action action) {
        // Runs on PersistentGameObject.Instance, so the delay outlives the calling object.
        Delay(PersistentGameObject.Instance, seconds, action);
	}

	/// <summary>
	/// Only polls the condition; nothing is invoked when it turns false.
	/// </summary>
	public static void WaitWhile(MonoBehaviour component, NoParamPredicate condition, float checkInterval = 0) {
		component.StartCoroutine(WaitWhileEnumerator(condition, checkInterval));
	}

	public static void WaitWhile(NoParamPredicate condition, float checkInterval = 0) {
        WaitWhile(PersistentGameObject.Instance, condition, checkInterval);
	}

	private static IEnumerator WaitWhileEnumerator(NoParamPredicate condition, float checkInterval = 0) {
		// The condition is checked before the first wait, so a false condition ends at once.
		while(condition()) {
			if (checkInterval > 0) {
				yield return new WaitForSeconds(checkInterval);
			} else {
				yield return new WaitForEndOfFrame();
			}
		}
	}

    public static void WaitForEndOfFrame(MonoBehaviour component, Action action) {
        if (action == null) {
            return;
        }
        component.StartCoroutine(WaitForEndOfFrameCoroutine(action));
    }

    public static void WaitForEndOfFrame(Action action) {
        WaitForEndOfFrame(PersistentGameObject.Instance, action);
    }

    /// <summary>
    /// Invoke action after specified delay, allow suspend timer. To run the whole delay again call Restart().
    /// Calling Restart() for a running timer is safe.
    /// </summary>
    /// <returns>Timer control.</returns>
    /// <param name="component">Component.</param>
    /// <param name="seconds">Duration in seconds.</param>
    /// <param name="action">Action.</param>
    public static IControl DelayControlled(MonoBehaviour component, float seconds, System.Action action) {
            // Returns null rather than a control when there is no action, so callers must
            // null-check.
            if (action == null) {
                    return null;
            }
            var control = new Control(component, seconds, action);
            control.Restart();
            return control;
    }

    /// <summary>
    /// Invoke action after specified delay, allow suspend timer. To run the whole delay again call Restart().
    /// Calling Restart() for a running timer is safe.
    /// </summary>
    /// <returns>Timer control.</returns>
    /// <param name="seconds">Duration in seconds.</param>
    /// <param name="action">Action.</param>
    public static IControl DelayControlled(float seconds, System.Action action) {
        return DelayControlled(PersistentGameObject.Instance, seconds, action);
    }


}
