/*
 * Implements IVKPlatform without native code: authorization goes through the VKMockInterface form
 * and API calls go to VKMockRequests. The constructor attaches the form to the VKSdk game object
 * and relays request results back out through OnApiResponse and OnApiError. Authorize shows the
 * form with a filled-in authorization URL. When the user presses login, OnLoginComplete turns the
 * typed values into mCurrentToken and raises OnAuthComplete. Request needs that token, and
 * ForceLogout drops it. Share dialogs always report cancellation, and OnTokenHasExpired and
 * OnReceivedNewToken are never raised here.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityVKPluginNS
{
    public class VKMockPlatform : IVKPlatform
    {

        /// <summary>
        /// Template whose [APP_ID] and [SCOPE] markers are replaced by Authorize; the token returns
        /// in the redirect fragment that the form parses.
        /// </summary>
        private const string AUTH_URL = "https://oauth.vk.com/authorize?client_id=[APP_ID]&display=page&redirect_uri=" +
                                        "https://oauth.vk.com/blank.html&scope=[SCOPE]&response_type=token&v=5.40"; 
        private string mAppID;



        private VKMockInterface mInterface;

        private VKMockRequests mRequests;

        private VKAccessToken mCurrentToken;

        public event Action<VKAccessToken> OnTokenHasExpired;
        public event Action<VKAccessToken> OnReceivedNewToken;

        public event Action<int, VKResponse> OnApiResponse;

        public event Action<int, VKError> OnApiError;

        public event Action<int, VKShareDialogResult> OnShareDialogResult;

        public event Action<bool, VKAccessToken> OnInitComplete;

        public event Action<bool, VKAccessToken> OnAuthComplete;

        public VKMockPlatform()
        {
            // Calls VKSdk.instance while VKSdk's constructor is still running. This works because
            // VKSdk stores sInstance and creates its MonoBehaviour before it constructs this
            // platform.
            mInterface = VKSdk.instance.monoBehaviour.gameObject.AddComponent<VKMockInterface>();
            mInterface.OnLoginClick += OnLoginComplete;
            mRequests = new VKMockRequests();
            mRequests.OnApiError += HandleApiError;
            mRequests.OnApiResponse += HandleApiResponse;
        }

        private bool internalInitComplete
        {
            get
            {
                return mInterface != null;
            }
        }

        public void OpenShareDialog(IDictionary<string, string> parameters, int requestID)
        {
            if (OnShareDialogResult != null)
            {
                // Always reports the status "cancelled" with an empty post ID and no error,
                // whatever the parameters are.
                var result = new  VKShareDialogResult(string.Empty, "cancelled", null);
                OnShareDialogResult(requestID, result);
            }
        }


        public void Init(string appID, string[] permissions)
        {
            // The permissions passed here are not used; Authorize takes its own list. Init
            // finishes synchronously and reports success with whatever token is current, which is
            // null before any login.
            mAppID = appID;
            FinishInitCommand();
        }

        public void ForceLogout()
        {
            mCurrentToken = null;
        }

        public void Authorize(string[] permissions)
        {
            StringBuilder sb = new StringBuilder(AUTH_URL);
            sb.Replace("[APP_ID]", mAppID);
            // Permissions become a comma-separated scope; for example, {"wall","photos"} gives
            // "wall,photos".
            sb.Replace("[SCOPE]", string.Join(",", permissions));
            mInterface.ShowLogin(sb.ToString());
        }

        public void Request(string method, IDictionary<string, string> parameters, int requestID)
        {
            // Without a valid token, the request fails at once with error code 0 and never reaches
            // mRequests.
            if (mCurrentToken == null || mCurrentToken.isInvalid)
            {
                if (OnApiError != null)
                {
                    OnApiError(requestID, new VKError(0, null, null, "[VKMockPlatform] user not authorized!"));
                }
                return;
            }

            mRequests.Request(mCurrentToken.accessToken, method, parameters,requestID);
        }

        private void FinishInitCommand()
        {
            if (OnInitComplete != null)
            {
                OnInitComplete(true, mCurrentToken);
            }
        }

        private void OnLoginComplete()
        {
            mCurrentToken = new VKAccessToken(mInterface.token, mInterface.userID, null);
            // An invalid token is discarded, so OnAuthComplete then reports false with a null
            // token.
            if(mCurrentToken.isInvalid)
            {
                mCurrentToken = null;
            }
            if(OnAuthComplete != null)
            {
                OnAuthComplete(mCurrentToken != null, mCurrentToken);
            }
        }

        private void HandleApiResponse(int requestID, VKResponse response)
        {
            if (OnApiResponse != null)
            {
                OnApiResponse(requestID, response);
            }
        }

        private void HandleApiError(int requestID, VKError error)
        {
            if (OnApiError != null)
            {
                OnApiError(requestID, error);
            }
        }

        public virtual bool InstaledFromCatalog
        {
            get
            {
                return false;
            }
        }
    }
}
