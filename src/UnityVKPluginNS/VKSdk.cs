/*
 * A lazily created singleton that picks a platform backend and routes its events to the caller. On
 * Android it adds a VKAndroidCommunicator component to a persistent game object; on other
 * platforms it builds a VKMockPlatform. Request and OpenShareDialog tag every call with a new
 * integer ID and keep the caller's callback in mCallbacks under that ID. When the platform answers
 * with the same ID, PickCallback removes the callback and returns it for invocation. Init, auth
 * and token events from the platform update the stored access token before they are forwarded, so
 * isLoggedIn and accessToken are already current inside subscriber handlers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityVKPluginNS.Android;

namespace UnityVKPluginNS
{
    public class VKSdk
    {
        /// <summary>
        /// Set by the constructor itself; the instance getter only calls new.
        /// </summary>
        private static VKSdk sInstance;

        private readonly IVKPlatform mPlatform;
        private readonly GameObject mGameObject;
        private readonly VKMonoBehaviour mMonoBehaviour;

        private VKAccessToken mAccessToken;
        /// <summary>
        /// A counter shared by requests and share dialogs. It is incremented before use, so the
        /// first ID handed out is 1.
        /// </summary>
        private int mCallbackCounter;
        /// <summary>
        /// Keyed by request ID. Values are Action&lt;VKResponse, VKError&gt; or
        /// Action&lt;VKShareDialogResult&gt;, which PickCallback tells apart.
        /// </summary>
        private Dictionary<int, object> mCallbacks; 
        private bool mInitialized;

        // callbacks
        private Action<VKAccessToken> mOnTokenHasExpired;
        private Action<VKAccessToken> mOnReceivedNewToken;
        private Action<bool, VKAccessToken> mOnInitComplete;
        private Action<bool, VKAccessToken> mOnAuthComplete;

        private VKSdk()
        {
            // Assigned first so that code reached from below, such as the VKMockPlatform
            // constructor reading VKSdk.instance.monoBehaviour, gets this object instead of
            // creating a second one.
            sInstance = this;

            mCallbacks = new Dictionary<int, object>();

            mGameObject = new GameObject("VKMonoBehaviour");
            // Keeps the host object, its MonoBehaviour and any Android communicator alive across
            // scene loads.
            UnityEngine.Object.DontDestroyOnLoad(mGameObject);
            mMonoBehaviour = mGameObject.AddComponent<VKMonoBehaviour>();
            // The native communicator on Android; elsewhere the editor's mock platform.
            mPlatform = Application.platform == RuntimePlatform.Android
                ? (IVKPlatform)mGameObject.AddComponent<VKAndroidCommunicator>()
                : new VKMockPlatform();

            mPlatform.OnApiError += HandleOnApiError;
            mPlatform.OnApiResponse += HandleOnApiResponse;
            mPlatform.OnReceivedNewToken += HandleOnReceivedNewToken;
            mPlatform.OnTokenHasExpired += HandleOnTokenHasExpired;
            mPlatform.OnShareDialogResult += HandleOnShareDialogResult;

            mPlatform.OnInitComplete += HandleOnInitComplete;
            mPlatform.OnAuthComplete += HandleOnAuthComplete;
        }

        #region events


        public event Action<VKAccessToken> OnTokenHasExpired
        {
            add
            {
                // Subscriptions to the four public events are added and removed under a lock on
                // this instance; the handlers below invoke them without taking the lock.
                lock (this)
                {
                    mOnTokenHasExpired += value;
                }
            }
            remove
            {
                lock (this)
                {
                    mOnTokenHasExpired -= value;
                }
            }
        }
        public event Action<VKAccessToken> OnReceivedNewToken
        {
            add
            {
                lock (this)
                {
                    mOnReceivedNewToken += value;
                }
            }
            remove
            {
                lock (this)
                {
                    mOnReceivedNewToken -= value;
                }
            }
        }

        public event Action<bool, VKAccessToken> OnInitComplete
        {
            add
            {
                lock (this)
                {
                    mOnInitComplete += value;
                }
            }
            remove
            {
                lock (this)
                {
                    mOnInitComplete -= value;
                }
            }
        }

        public event Action<bool, VKAccessToken> OnAuthComplete
        {
            add
            {
                lock (this)
                {
                    mOnAuthComplete += value;
                }
            }
            remove
            {
                lock (this)
                {
                    mOnAuthComplete -= value;
                }
            }
        }

        #endregion

        public static VKSdk instance
        {
            get
            {
                if (sInstance == null)
                {
                    // The constructor assigns sInstance, so the result of new is not needed here.
                    new VKSdk();
                }
                return sInstance;
            }
        }

        public VKMonoBehaviour monoBehaviour
        {
            get
            {
                return mMonoBehaviour;
            }
        }

        /// <summary>
        /// Init the VKSdk. You have to call this method before any calls;
        /// </summary>
        /// <param name="appID">Identifier of your application.</param>
        /// <param name="permissions">List of permissions for your application.</param>
        public void Init(string appID, string[] permissions)
        {
            // A second Init only warns once an earlier one has succeeded. After a failed init,
            // initialized stays false and Init can run again.
            if (initialized)
            {
                Debug.LogWarning("[VKSdk] already initialized");
                return;
            }
            // initialized is not set here but when the platform raises OnInitComplete; the mock
            // platform does that before this call returns.
            mPlatform.Init(appID, permissions);
        }

        /// <summary>
        /// Check if VKSdk is Initialized
        /// </summary>
        public bool initialized
        {
            get
            {
                return mInitialized;
            }
        }

        /// <summary>
        /// Call this method if you need AccessToken with more permissions.
        /// </summary>
        /// <param name="permissions">List of permissions.</param>
        public void Authorize(string[] permissions)
        {
            mPlatform.Authorize(permissions);
        }

        /// <summary>
        /// Force app to forget your session.
        /// </summary>
        public void ForceLogout()
        {
            mPlatform.ForceLogout();
            // Also cleared here, because isLoggedIn and accessToken read this field rather than
            // the platform's token.
            mAccessToken = null;
        }

        /// <summary>
        /// Check if User is logged in
        /// </summary>
        public bool isLoggedIn
        {
            get 
            {
                return mAccessToken != null;
            }
        }

        /// <summary>
        /// Get current AccessToken for application.
        /// VKAccessToken shows you permissions that were granted.
        /// </summary>
        public VKAccessToken accessToken
        {
            get  
            {
                return mAccessToken;
            }
        }

        /// <summary>
        /// Request for Api Method. See: http://vk.com/dev/methods
        /// </summary>
        ///  <param name="method">Method name.</param>
        /// <param name="parameters">Method parameters.</param>
        /// <param name="callback">Callback for result.</param>
        public void Request(string method, IDictionary<string, string> parameters = null, Action<VKResponse, VKError> callback = null)
        {
            // An ID is used up even when there is no callback; the answer for that ID then only
            // logs "request not found". For example, a Request followed by an OpenShareDialog gets
            // IDs 1 and 2.
            mCallbackCounter++;
            if (callback != null)
            {
                mCallbacks.Add(mCallbackCounter, callback);
            }
            mPlatform.Request(method, parameters, mCallbackCounter);
        }

        /// <summary>
        /// Open WebShare dialog in web browser or official vk application.
        /// </summary>
        ///  <param name="parameters">ALl parameters must be valid and urlencoded.
        /// <para> At least one of: url, message or attachmentID parameter required</para></param>
        /// <param name="callback">Callback for result.</param>
        public void OpenShareDialog(IDictionary<string, string> parameters, Action<VKShareDialogResult> callback = null)
        {
            mCallbackCounter++;
            if (callback != null)
            {
                mCallbacks.Add(mCallbackCounter, callback);
            }
            mPlatform.OpenShareDialog(parameters, mCallbackCounter);
        }

        /// <summary>
        /// clear all callbacks and never call them if they appear after this call;
        /// </summary>
        public void ClearAllCallbacks()
        {
            // Answers that arrive later for cleared IDs are dropped with a warning by
            // PickCallback. The counter is not reset, so later IDs keep counting upward.
            mCallbacks.Clear();
        }

        private void HandleOnInitComplete(bool success, VKAccessToken token)
        {
            // Only this handler sets initialized; a failed init leaves it false.
            mInitialized = success;
            SetNewToken(token);

            if (mOnInitComplete != null)
            {
                mOnInitComplete(success, token);
            }
        }

        private void HandleOnAuthComplete(bool success, VKAccessToken token)
        {
            SetNewToken(token);

            if (mOnAuthComplete != null)
            {
                mOnAuthComplete(success, token);
            }
        }

        private void HandleOnTokenHasExpired(VKAccessToken token)
        {
            // The token is dropped before subscribers run, so isLoggedIn is already false inside
            // their handlers; they receive the expired token as the argument.
            SetNewToken(null);

            if (mOnTokenHasExpired != null)
            {
                mOnTokenHasExpired(token);
            }
        }

        private void HandleOnReceivedNewToken(VKAccessToken token)
        {
            SetNewToken(token);

            if (mOnReceivedNewToken != null)
            {
                mOnReceivedNewToken(token);
            }
        }

        private void HandleOnApiResponse(int requestID, VKResponse response)
        {
            // API responses and errors look up the same callback type, so whichever arrives first
            // for an ID uses up its callback.
            Action<VKResponse, VKError> callback = this.PickCallback<Action<VKResponse, VKError>>(requestID);
            if (callback != null)
            {
                callback(response, null);
            }
        }

        private void HandleOnApiError(int requestID, VKError error)
        {
            Action<VKResponse, VKError> callback = this.PickCallback<Action<VKResponse, VKError>>(requestID);
            if (callback != null)
            {
                callback(null, error);
            }
        }

        private void HandleOnShareDialogResult(int requestID, VKShareDialogResult result)
        {
            Action<VKShareDialogResult> callback = this.PickCallback<Action<VKShareDialogResult>>(requestID);
            if (callback != null)
            {
                callback(result);
            }
        }

        private void SetNewToken(VKAccessToken token)
        {
            mAccessToken = token;
        }

        /// <summary>
        /// Removes the entry even when its type does not match, so each ID is answered at most
        /// once. A type mismatch or a missing ID returns null with a warning, and the caller then
        /// skips invocation.
        /// </summary>
        private TCallback PickCallback<TCallback>(int requestID) where TCallback : class
        {
            TCallback callback = null;

            object callbackObject;
            if (mCallbacks.TryGetValue(requestID, out callbackObject))
            {
                callback = callbackObject as TCallback;
                if (callback == null)
                {
                    Debug.LogWarning("[VKSdk] wrong type of callback: " + requestID);
                }
                mCallbacks.Remove(requestID);
            }
            else
            {
                Debug.LogWarning("[VKSdk] request not found: " + requestID);
            }

            return callback;
        }

        public bool instaledFromCatalog
        {
            get {
                // Passed through from the platform; the mock platform returns false.
                return mPlatform.InstaledFromCatalog;
            }
        }
    }
}
