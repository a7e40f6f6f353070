/*
 * Sends command packs to an HTTP backend as JSON POST requests through Unity's WWW, running each
 * request as a coroutine on one persistent MonoBehaviour. Create returns a BackendUnityAPI, which
 * builds the per-call address and passes the commands, timeout and session id to the shared
 * Backend component. Backend.InvokeAsync starts the Worker coroutine and returns an AsyncResult at
 * once. Worker polls the request each frame, turns the outcome into a BackEndResult through
 * parseResponse and then marks the AsyncResult complete. Callers may block on the AsyncResult's
 * wait handle, which spins until completion, timeout, or an application pause or quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MiniJSON;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Globalization;

namespace ALNOMEX {
    public class BackendProviderUnityEngine : IBackendProvider {


        #region Unity multi-threading with IEnumerator

        /// <summary>
        /// Hidden component that runs the request coroutines; init creates one instance and every
        /// backend the provider makes shares it.
        /// </summary>
        private class Backend : MonoBehaviour {
            private enum ApplicationState {
                Normal,
                Paused,
                Quit,
            }

            /// <summary>
            /// Static so every wait handle can read it without a reference to the component. Unity
            /// updates it through the two hooks below, and any value other than Normal makes
            /// pending waits give up.
            /// </summary>
            private static ApplicationState mApplicationState = ApplicationState.Normal;

            #region Monobehaviour Application Hooks

            void OnApplicationPause(bool paused) {
                mApplicationState = paused ? ApplicationState.Paused : ApplicationState.Normal;
            }

            void OnApplicationQuit() {
                mApplicationState = ApplicationState.Quit;
            }

            #endregion

            #region Result builders

            /// <summary>
            /// Builds the POST body as a JSON object holding the local send time in round-trip
            /// format and the commands, encoded as UTF-8. The session id is sent as an sid cookie,
            /// and the Cookie header is left off when there is no session.
            /// </summary>
            private static WWW createRequest(CommandsPack commands, bool commandTypeAsync, string sessionId, Uri address) {
                var doc = new JsonObject();
                doc["time"] = DateTime.Now.ToString("o", NumberFormatInfo.InvariantInfo);
                doc["commands"] = commands;
                var data = Encoding.UTF8.GetBytes(doc.ToString());


                var headers = new Dictionary<string, string>();
                headers.Add("Content-Type", "application/json");
                if (!sessionId.IsNullOrEmpty()) {
                    headers.Add("Cookie", string.Format("sid={0}", sessionId));
                }

                return new WWW(address.ToString(), data, headers);
            }

            /// <summary>
            /// Maps a finished request to one BackEndResult, checking in order. A null request
            /// (Worker's deadline signal) becomes a time-out error, and a WWW error string becomes
            /// a network error. Text that fails to parse, parses to null or parses to a non-object
            /// becomes a format error. Only a JSON object reaches the success result. For example,
            /// a body of [1,2] is not an IDictionary and yields ERR_RESPONCE_FORMAT_NOT_OBJECT
            /// naming its runtime type.
            /// </summary>
            private void parseResponse(WWW request, Action<BackEndResult> onResult) {
                if (request == null) {
                    onResult.Fire(new BackEndResult(CommandStatus.Error, CommandCode.ERR_NETWORK_ERROR, "Time out!"));
                    return;
                } else if (!request.error.IsNullOrEmpty()) {
                    onResult.Fire(new BackEndResult(CommandStatus.Error, CommandCode.ERR_NETWORK_ERROR, request.error));
                    return;
                }

                string responseText = request.text;

                object response = null;
                try {
                    response = MiniJSON.Json.Deserialize(responseText);
                } catch (Exception e) {
                    onResult.Fire(new BackEndResult(CommandStatus.Error, CommandCode.ERR_RESPONCE_FORMAT_NOT_JSON, e.Message));
                    return;
                }

                if (response == null) {
                    onResult.Fire(new BackEndResult(CommandStatus.Error, CommandCode.ERR_RESPONCE_FORMAT_NOT_OBJECT, "JSON parser returns null."));
                    return;
                }

                var container = response as IDictionary;
                if (container == null) {
                    onResult.Fire(new BackEndResult(CommandStatus.Error, CommandCode.ERR_RESPONCE_FORMAT_NOT_OBJECT, "Invalid return type: " + response.GetType()));
                    return;
                }

                onResult.Fire(new BackEndResult(container));
            }

            #endregion

            /// <summary>
            /// Starts the request and returns without waiting. The one millisecond timeout becomes
            /// both the coroutine deadline and the handle's default wait, so 5000 gives five
            /// seconds for each.
            /// </summary>
            public IAsyncResult InvokeAsync(CommandsPack commands, Action<BackEndResult> onResult, bool commandTypeAsync, int timeout, string sessionId, Uri address) {
                var totalTime = TimeSpan.FromMilliseconds(timeout);
                var asyncResult = new AsyncResult(totalTime);
                StartCoroutine(Worker(asyncResult, commands, onResult, commandTypeAsync, totalTime, sessionId, address));
                return asyncResult;
            }

            #region Inner Types

            private class AsyncResult : IAsyncResult {
                private class AsyncResultSpinWaitHandle : WaitHandle {
                    private IAsyncResult mResult;
                    private TimeSpan mDefaultTimeout;

                    public AsyncResultSpinWaitHandle(IAsyncResult result, TimeSpan timeout) {
                        mResult = result;
                        mDefaultTimeout = timeout;
                    }

                    /// <summary>
                    /// Polls the completion flag about every millisecond, returning true once
                    /// Worker sets it. Returns false when the time runs out or the application is
                    /// paused or quitting. A timeout of -1 ms equals Timeout.InfiniteTimeSpan and
                    /// waits with no limit, so WaitOne(-1) never times out.
                    /// </summary>
                    public override bool WaitOne(TimeSpan timeout) {
                        var sw = new Stopwatch();
                        sw.Start();
                        while (!mResult.IsCompleted) {
                            if (timeout != Timeout.InfiniteTimeSpan && sw.Elapsed > timeout) {
                                return false;
                            }

                            if (Backend.mApplicationState != ApplicationState.Normal) {
                                return false;
                            }

                            Thread.Sleep(1);
                        }
                        return true;
                    }

                    public override bool WaitOne(Int32 millisecondsTimeout) {
                        return WaitOne(TimeSpan.FromMilliseconds(millisecondsTimeout));
                    }

                    /// <summary>
                    /// Waits for the timeout given when the request was started.
                    /// </summary>
                    public override bool WaitOne() {
                        return WaitOne(mDefaultTimeout);
                    }

                    /// <summary>
                    /// The exitContext flag is ignored; these two overloads only forward the
                    /// timeout.
                    /// </summary>
                    public override bool WaitOne(Int32 millisecondsTimeout, bool exitContext) {
                        return WaitOne(millisecondsTimeout);
                    }

                    public override bool WaitOne(TimeSpan timeout, bool exitContext) {
                        return WaitOne(timeout);
                    }

                }

                private bool mCompleted;
                private AsyncResultSpinWaitHandle mWaitHandle;

                public AsyncResult(TimeSpan timeout) {
                    mWaitHandle = new AsyncResultSpinWaitHandle(this, timeout);
                }

                public object AsyncState { get { return null; } }
                public WaitHandle AsyncWaitHandle { get { return mWaitHandle; } }
                public bool CompletedSynchronously { get { return false; } }
                /// <summary>
                /// Settable so Worker can flag completion; the wait handle's polling loop reads it.
                /// </summary>
                public bool IsCompleted { get { return mCompleted; } set { mCompleted = value; } }
            }

            #endregion

            /// <summary>
            /// Runs as a Unity coroutine, advancing one frame per yield until the request is done
            /// or the stopwatch passes the timeout.
            /// </summary>
            private IEnumerator Worker(AsyncResult asyncResult,
                    CommandsPack commands, Action<BackEndResult> onResult, bool commandTypeAsync, TimeSpan timeout, string sessionId, Uri address) {
                var requestStopwatch = Stopwatch.StartNew();
                try {
                    var request = createRequest(commands, commandTypeAsync, sessionId, address);
                    while (!request.isDone) {
                        // The timeout is measured from the moment the request is made, in game
                        // frames.
                        if (requestStopwatch.Elapsed > timeout) {
                            // On the deadline the request is disposed and null is passed on, which
                            // parseResponse reports as the time-out error.
                            request.Dispose();
                            parseResponse(null, onResult);
                            yield break;
                        }
                        yield return null;
                    }
                    // Parsed before disposal, because the response text is read from the request
                    // object.
                    parseResponse(request, onResult);
                    request.Dispose();
                } finally {
                    // Runs on normal completion, on the deadline's yield break and on an
                    // exception, so threads spinning on the wait handle see the request as
                    // finished.
                    asyncResult.IsCompleted = true;
                }
            }
        }

        #endregion

        #region BackEnd

        private class BackendUnityAPI : AbstractBackend {
            private readonly Uri mAddress;
            private readonly int mTimeout;

            public BackendUnityAPI(string address, int timeout) {
                mAddress = new Uri(address);
                if (!mAddress.Query.IsNullOrEmpty())
                    throw new ArgumentException("Query not supported in address", "address");
                mTimeout = timeout;
            }

            protected override double syncCallTimeOutSeconds { get { return 1; } }

            /// <summary>
            /// Each call builds its own address from the base address and the commands, then
            /// forwards to the shared component with this backend's timeout and current session id.
            /// </summary>
            public override IAsyncResult InvokeAsync(CommandsPack commands, Action<BackEndResult> onResult, bool commandTypeAsync) {
                Uri address = BuildAddress(mAddress, commands, commandTypeAsync);
                return mBackend.InvokeAsync(commands, onResult, commandTypeAsync, mTimeout, SessionIdentifier, address);
            }
        }

        #endregion

        /// <summary>
        /// Created once when the provider's statics initialize and shared by every backend it
        /// creates.
        /// </summary>
        private static Backend mBackend = init();

        private static Backend init() {
            // DontDestroyOnLoad keeps this object, and the coroutines running on its component,
            // alive across scene loads.
            var backendContainer = new GameObject("back end containing object");
            GameObject.DontDestroyOnLoad(backendContainer);
            var result = backendContainer.AddComponent<Backend>();
            GameObject.DontDestroyOnLoad(result);
            return result;
        }

        public IBackend Create(string address, int timeout) {
            return new BackendUnityAPI(address, timeout);
        }
    }
}
