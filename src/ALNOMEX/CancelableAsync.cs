/*
 * Wraps success and failure delegates in callback objects that can be cancelled, and groups them
 * so a whole set can be cancelled together. Each callback invokes its delegate through Fire on
 * Succeed or Fail and then clears both delegates, as Cancel also does. Only the first completion
 * or cancellation therefore has delegates to act on. CancelableBunch creates and tracks callbacks,
 * and CancelableBehaviour cancels its bunch when its GameObject is destroyed. AsyncUtilsExtensions
 * turns a bool into Succeed or Fail.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Diagnostics;

namespace ALNOMEX
{
    /// <summary>
    /// Base for every callback type here. The two type parameters are the success and failure
    /// delegate types, constrained to classes so they can be set to null.
    /// </summary>
    public abstract class BaseAsyncCallback<TSuccess, TFail> : ICancelable
      where TSuccess : class
      where TFail : class

    {
        public BaseAsyncCallback(TSuccess onSuccess, TFail onFail)
        {
            this.onSuccess = onSuccess;
            this.onFail = onFail;
        }

        public bool isCanceled { get; private set; }

        /// <summary>
        /// Sets the flag before clearing, so isCanceled stays true after the delegates are gone.
        /// </summary>
        public void Cancel()
        {
            isCanceled = true;
            Clear();
        }

        protected TSuccess onSuccess { get; private set; }
        protected TFail onFail { get; private set; }

        protected void Clear()
        {
            this.onSuccess = null;
            this.onFail = null;
        }
    }

    public class AsyncCallback : BaseAsyncCallback<Action, Action>, ICancelable, IAsyncCallback
    {
        public AsyncCallback(Action onSuccess, Action onFail) : base(onSuccess, onFail)
        {
        }

        /// <summary>
        /// Clears after firing, so a second Succeed or a later Fail passes null delegates to Fire.
        /// </summary>
        public void Succeed()
        {
            onSuccess.Fire();
            Clear();
        }

        public void Fail()
        {
            onFail.Fire();
            Clear();
        }
    }
    public class AsyncCallback<TResult> : BaseAsyncCallback<Action<TResult>, Action>, ICancelable, IAsyncCallback<TResult>
    {
        public AsyncCallback(Action<TResult> onSuccess, Action onFail) : base(onSuccess, onFail)
        {
        }

        public void Succeed(TResult result)
        {
            onSuccess.Fire(result);
            Clear();
        }

        public void Fail()
        {
            onFail.Fire();
            Clear();
        }
    }

    /// <summary>
    /// Same as AsyncCallback&lt;TResult&gt;, except that the success delegate takes two results.
    /// </summary>
    public class AsyncCallbackS2<TResult, TResult2> : BaseAsyncCallback<Action<TResult, TResult2>, Action>, ICancelable, IAsyncCallbackS2<TResult, TResult2>
    {
        public AsyncCallbackS2(Action<TResult, TResult2> onSuccess, Action onFail) : base(onSuccess, onFail)
        {
        }

        public void Succeed(TResult result, TResult2 result2)
        {
            onSuccess.Fire(result, result2);
            Clear();
        }

        public void Fail()
        {
            onFail.Fire();
            Clear();
        }
    }
    /// <summary>
    /// Variant whose failure delegate receives an error value.
    /// </summary>
    public class AsyncCallback<TResult, TError> : BaseAsyncCallback<Action<TResult>, Action<TError>>, ICancelable, IAsyncCallback<TResult, TError>
    {
        public AsyncCallback(Action<TResult> onSuccess, Action<TError> onFail) : base(onSuccess, onFail)
        {
        }

        public void Succeed(TResult result)
        {
            onSuccess.Fire(result);
            Clear();
        }

        public void Fail(TError error)
        {
            onFail.Fire(error);
            Clear();
        }
    }

    /// <summary>
    /// Variant with no success result and a typed error on failure.
    /// </summary>
    public class AsyncCallbackNoResult<TError> : BaseAsyncCallback<Action, Action<TError>>, ICancelable, IAsyncCallbackNoResult<TError>
    {
        public AsyncCallbackNoResult(Action onSuccess, Action<TError> onFail) : base(onSuccess, onFail)
        {
        }

        public void Succeed()
        {
            onSuccess.Fire();
            Clear();
        }

        public void Fail(TError error)
        {
            onFail.Fire(error);
            Clear();
        }
    }

    public class CancelableBunch : ICancelable, ICancelableBunch
    {
        /// <summary>
        /// Created on the first Add, so a bunch that has never had an item holds a null list.
        /// </summary>
        List<ICancelable> items;

        public CancelableBunch()
        {

        }

        public CancelableBunch(ICancelable item)
        {
            Add(item);
        }

        public bool isCanceled { get; private set; }
        /// <summary>
        /// Cancels every registered callback and empties the list. isCanceled becomes true only
        /// once the list exists, so cancelling a bunch that never had items leaves it false.
        /// </summary>
        public void Cancel()
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.Cancel();
                }
                items.Clear();
                isCanceled = true;
            }
        }

        public void Add(ICancelable item)
        {
            if (items == null) items = new List<ICancelable>(1);
            items.Add(item);
            // Adding an item directly resets isCanceled, which re-enables registration through the
            // delegate overloads.
            isCanceled = false;
        }

        public IAsyncCallback Add(Action<bool> onComplete)
        {
            // The bool tells onComplete which branch ran: true on Succeed, false on Fail.
            var cback = new AsyncCallback(() => onComplete(true), () => onComplete(false));
            // After Cancel the callback is still returned but not tracked, so a later Cancel of
            // the bunch does not reach it.
            if (!isCanceled)
                Add(cback);
            return cback;
        }

        public IAsyncCallback Add(Action onSuccess, Action onFail)
        {
            var cback = new AsyncCallback(onSuccess, onFail);
            if (!isCanceled)
                Add(cback);
            return cback;
        }

        public IAsyncCallback<TResult> Add<TResult>(Action<TResult> onSuccess, Action onFail)
        {
            var cback = new AsyncCallback<TResult>(onSuccess, onFail);
            if (!isCanceled)
                Add(cback);
            return cback;
        }
        public IAsyncCallbackS2<TResult, TResult2> Add<TResult, TResult2>(Action<TResult, TResult2> onSuccess, Action onFail)
        {
            var cback = new AsyncCallbackS2<TResult, TResult2>(onSuccess, onFail);
            if (!isCanceled)
                Add(cback);
            return cback;
        }

        public IAsyncCallback<TResult, TError> Add<TResult, TError>(Action<TResult> onSuccess, Action<TError> onFail)
        {
            var cback = new AsyncCallback<TResult, TError>(onSuccess, onFail);
            if (!isCanceled)
                Add(cback);
            return cback;
        }

        public IAsyncCallbackNoResult<TError> Add<TError>(Action onSuccess, Action<TError> onFail)
        {
            var cback = new AsyncCallbackNoResult<TError>(onSuccess, onFail);
            if (!isCanceled)
                Add(cback);
            return cback;
        }
    }

    public class CancelableBehaviour : MonoBehaviour
    {
        CancelableBunch mBunch = new CancelableBunch();
        public CancelableBunch bunch
        {
            get { return mBunch; }
        }

        /// <summary>
        /// Unity calls this when the component or its GameObject is destroyed, so every callback
        /// added to the bunch is cancelled at that point.
        /// </summary>
        void OnDestroy()
        {
            bunch.Cancel();
        }
    }

}

namespace ALNOMEX.UsageExamples.CancelableBehaviourExample
{ // это только пример - не используйте это в коде!

    class LongLifeTimeService
    {
        public static void DoSomething(IAsyncCallback callback)
        {
            // do smth ...
        }
        public static void DoSomething2(Action onSuccess, Action onFail)
        {
            // do smth ...
        }
    }

    class SomeComponent : MonoBehaviour
    {
        CancelableBunch cb;
        void Awake()
        {
            // Adding CancelableBehaviour ties the bunch's lifetime to this GameObject.
            cb = gameObject.AddComponent<CancelableBehaviour>().bunch;
        }

        void SomeAction()
        {
            var cback = cb.Add(
                () => Log.Trace("Ok"),
                () => Log.Trace("Failed")
                );

            LongLifeTimeService.DoSomething(cback);
            // The same callback goes to both services; whichever completes first fires it and
            // clears its delegates.
            LongLifeTimeService.DoSomething2(cback.Succeed, cback.Fail);
        }
    }
}

public static class AsyncUtilsExtensions
{
    /// <summary>
    /// Calls Succeed when success is true and Fail otherwise.
    /// </summary>
    public static void Complete(this ALNOMEX.IAsyncCallback ac, bool success)
    {
        if (success)
        {
            ac.Succeed();
        }
        else
        {
            ac.Fail();
        }
    }
}
