/*
 * Shows a full-screen IMGUI login form where a VK access token and user ID are typed or pasted by
 * hand, in place of a native login. ShowLogin selects the LoginState view and gives it the
 * authorization URL. Unity's OnGUI then draws that view every frame until its login button fires
 * OnComplete. That completion clears the current view, which hides the form, and raises
 * OnLoginClick. Listeners then read token and userID, which pass straight through to the
 * LoginState fields. Entered tokens are kept in PlayerPrefs so the restore button can reuse them
 * for a limited time.
 */
using System;
using UnityEngine;
using PlayerPrefs = System.PlayerPrefs;

namespace UnityVKPluginNS
{
    public class VKMockInterface : MonoBehaviour
    {
        /// <summary>
        /// Created once in Awake and reused by every ShowLogin call, so typed values stay in the
        /// fields between logins.
        /// </summary>
        private LoginState mLoginState;

        private ViewState mCurState;

        public event Action OnLoginClick;

        /// <summary>
        /// Base for screens drawn inside the mock window; a subclass draws with GUILayout and calls
        /// CallComplete when its work is done.
        /// </summary>
        private abstract class ViewState
        {
            public event Action OnComplete;

            public abstract void OnGUI();

            protected GUILayoutOption minHeightOption
            {
                get
                {
                    // Integer division: on a screen 1080 pixels high, buttons and fields get a
                    // minimum height of 108.
                    return GUILayout.MinHeight(Screen.height / 10);
                }
            }

            protected void CallComplete()
            {
                if (OnComplete != null)
                {
                    OnComplete();
                }
            }
        }

        private class LoginState : ViewState
        {
            private const string KEY_TOKEN = "vk.mock.token";
            private const string KEY_USER_ID = "vk.mock.user.id";
            private const string KEY_SAVED_TIME = "vk.mock.time";

            private string mLoginURL;

            private string mToken;
            private string mUserID;

            public LoginState()
            {
                mToken = string.Empty;
                mUserID = string.Empty;
            }

            public void SetLoginURL(string value)
            {
                mLoginURL = value;
            }

            public string token
            {
                get
                {
                    return mToken;
                }
            }

            public string userID
            {
                get
                {
                    return mUserID;
                }
            }

            /// <summary>
            /// Runs for every GUI event, so each text field reassigns its backing field on every
            /// call, and the parsing below runs again until the text no longer holds both markers.
            /// </summary>
            public override void OnGUI()
            {

                GUILayout.BeginVertical(GUI.skin.box);

                if (GUILayout.Button("get token", minHeightOption))
                {
                    Application.OpenURL(mLoginURL);
                }


                if (GUILayout.Button("try restore token", minHeightOption))
                {
                    long savedTime = 0;
                    // If the saved time is missing or can't be parsed, savedTime stays 0 and the
                    // span is thousands of years long, so nothing is restored.
                    long.TryParse(PlayerPrefs.GetString(KEY_SAVED_TIME), out savedTime);
                    var currentTime = DateTime.Now;
                    TimeSpan total = new TimeSpan(currentTime.Ticks - savedTime);
                    // Saved values are reused only if they were stored less than 23 hours ago;
                    // otherwise the button does nothing.
                    if (total.TotalHours < 23)
                    {
                        mToken = PlayerPrefs.GetString(KEY_TOKEN);
                        mUserID = PlayerPrefs.GetString(KEY_USER_ID);
                    }
                }

                GUILayout.Label("token or full answer string (token and userID will be parsed automaticaly):");
                mToken = GUILayout.TextField(mToken, minHeightOption);
                GUILayout.Label("user ID:");

                // Splits a pasted redirect fragment. For
                // "access_token=abc&expires_in=86400&user_id=42", the token keeps the text up to
                // the first "&" after its key, giving "abc". The user ID keeps the text after
                // "user_id=", giving "42"; a trailing "&email=..." is cut off first. On the next
                // frame the field shows only "abc".
                if (mToken.Contains("access_token=") && mToken.Contains("user_id="))
                {
                    string tokenValue = mToken.Remove(0, mToken.IndexOf("access_token="));
                    tokenValue = tokenValue.Remove(tokenValue.IndexOf("&"), tokenValue.Length - tokenValue.IndexOf("&"));
                    tokenValue = tokenValue.Replace("access_token=", string.Empty);

                    string userIDValue = mToken.Remove(0, mToken.IndexOf("user_id="));
                    if (userIDValue.Contains("&email="))
                    {
                        userIDValue = userIDValue.Remove(userIDValue.IndexOf("&email="));
                    }
                    userIDValue = userIDValue.Replace("user_id=", string.Empty);

                    mToken = tokenValue;
                    mUserID = userIDValue;
                }

                mUserID = GUILayout.TextField(mUserID, minHeightOption);

                // Same parsing when the fragment is pasted into the user id field.
                if (mUserID.Contains("access_token=") && mUserID.Contains("user_id="))
                {
                    string tokenValue = mUserID.Remove(0, mUserID.IndexOf("access_token="));
                    tokenValue = tokenValue.Remove(tokenValue.IndexOf("&"), tokenValue.Length - tokenValue.IndexOf("&"));
                    tokenValue = tokenValue.Replace("access_token=", string.Empty);

                    string userIDValue = mUserID.Remove(0, mUserID.IndexOf("user_id="));
                    if (userIDValue.Contains("&email="))
                    {
                        userIDValue = userIDValue.Remove(userIDValue.IndexOf("&email="));
                    }
                    userIDValue = userIDValue.Replace("user_id=", string.Empty);

                    mToken = tokenValue;
                    mUserID = userIDValue;
                }

                // The login button appears only when both values are non-empty.
                if (!string.IsNullOrEmpty(mToken) && !string.IsNullOrEmpty(mUserID))
                {
                    if (GUILayout.Button("login", minHeightOption))
                    {
                        // Storage is rewritten only for a new token, so logging in again with a
                        // restored token keeps its first saved time, and the 23-hour window still
                        // counts from then.
                        if (mToken != PlayerPrefs.GetString(KEY_TOKEN))
                        {
                            PlayerPrefs.SetString(KEY_TOKEN, mToken);
                            PlayerPrefs.SetString(KEY_USER_ID, mUserID);
                            PlayerPrefs.SetString(KEY_SAVED_TIME, DateTime.Now.Ticks.ToString());
                        }
                        CallComplete();
                    }
                }
                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// The completion handler is attached here, before ShowLogin can make the view visible.
        /// </summary>
        private void Awake()
        {
            mLoginState = new LoginState();
            mLoginState.OnComplete += OnLoginFinishClick;
        }

        private void OnGUI()
        {
            if (mCurState != null)
            {
                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
                mCurState.OnGUI();
                GUILayout.EndArea();
            }
        }

        public void ShowLogin(string loginURL)
        {
            mCurState = mLoginState;
            mLoginState.SetLoginURL(loginURL);
        }

        /// <summary>
        /// Clearing mCurState hides the form on the next GUI pass; listeners then read token and
        /// userID from the still-populated LoginState.
        /// </summary>
        private void OnLoginFinishClick()
        {
            mCurState = null;

            if (OnLoginClick != null)
            {
                OnLoginClick();
            }
        }

        public string token
        {
            get
            {
                return mLoginState.token;
            }
        }

        public string userID
        {
            get
            {
                return mLoginState.userID;
            }
        }


    }
}
