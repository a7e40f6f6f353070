/*
 * Uploads one picture to a VK wall photo server in three chained steps and produces an attachment
 * string for it. StartLoading asks the API for an upload URL, and OnGetWallUploadServer posts the
 * bytes there in a coroutine run on the VKSdk MonoBehaviour. The server, hash and photo values
 * from the upload reply feed photos.saveWallPhoto, and OnSavePhotoComplete stores the resulting
 * photo and owner IDs. mState moves forward one step at a time, and each step refuses to run from
 * any other state. Caught failures and the final success all end in ToCompleteState, which raises
 * the static OnComplete event shared by all instances.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace UnityVKPluginNS
{
    public class VKWallPhotoSaver
    {
        private const string KEY_UPLOAD_URL = "upload_url";
        private const string KEY_PHOTO = "photo";
        private const string KEY_SERVER = "server";
        private const string KEY_HASH = "hash";
        private const string KEY_ID = "id";
        private const string KEY_OWNER_ID = "owner_id";

        /// <summary>
        /// Formatted with the owner ID first, then the photo ID: owner 12 and photo 34 give
        /// "photo12_34".
        /// </summary>
        private const string ATTACHMENTS_STR = "photo{0}_{1}";
        private enum EState
        {
            Idle,
            GetWallUploadServer,
            UploadPhoto,
            SavePhoto,
            Completed,
            CompletedWithError,
        }

        private EState mState;
        private VKError mError;

        private byte[] mPictureData;
        private string mUploadUrl;

        private string mSaveKeyPhoto;
        private string mSaveKeyServer;
        private string mSaveKeyHash;

        private string mPhotoID;
        private string mOwnerID;

        public VKWallPhotoSaver(byte[] picture)
        {
            mPictureData = picture;
        }

        /// <summary>
        /// One static delegate serves all savers; a handler receives the saver that finished and
        /// has to compare it with its own.
        /// </summary>
        private static Action<VKWallPhotoSaver> sOnComplete;

        public static event Action<VKWallPhotoSaver> OnComplete
        {
            add
            {
                lock (typeof(VKWallPhotoSaver))
                {
                    sOnComplete += value;
                }
            }
            remove
            {
                lock (typeof(VKWallPhotoSaver))
                {
                    sOnComplete -= value;
                }
            }
        }

        public bool isCompletedSuccessful
        {
            get 
            {
                // False both while the saver is still running and after an error. error holds API
                // failures only, and it stays null when the upload itself or parsing failed.
                return mState == EState.Completed;
            }
        }

        public VKError error
        {
            get
            {
                return mError;
            }
        }

        public string attachmentStr
        {
            get
            {
                // Meaningful only after successful completion; before that, both IDs are null and
                // the result is "photo_".
                return string.Format(ATTACHMENTS_STR, mOwnerID, mPhotoID);
            }
        }

        public void StartLoading()
        {
            // Any state other than Idle, including a finished one, refuses to start, so each saver
            // runs only once.
            if (mState != EState.Idle)
            {
                Debug.LogError("[VKWallPhotoSaver] StartLoading() can be called only once!");
                return;
            }
            mState = EState.GetWallUploadServer;
            VKSdk.instance.Request("photos.getWallUploadServer", null, OnGetWallUploadServer);
        }

        private void OnGetWallUploadServer(VKResponse response, VKError error)
        {
            DebugLog("OnGetWallUploadServer()");
            if (mState != EState.GetWallUploadServer)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected OnGetWallUploadServer() callback");
                return;
            }
            try
            {
                CheckApiCallbackOrThrowException(response, error);
                // The upload URL must be a non-empty string in the response JSON; otherwise the
                // saver completes with an error.
                mUploadUrl = response.json[KEY_UPLOAD_URL].Value;
                if (string.IsNullOrEmpty(mUploadUrl))
                {
                    throw new Exception("[VKWallPhotoSaver] OnGetWallUploadServer() null upload url");
                }
                UploadPhoto();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                this.ToCompleteState(true);
            }
        }

        private void UploadPhoto()
        {
            DebugLog("UploadPhoto()");
            if (mState != EState.GetWallUploadServer)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected UploadPhoto() call");
                return;
            }
            mState = EState.UploadPhoto;
            DebugLog("UploadPhoto2()");
            // The coroutine runs on the SDK's persistent MonoBehaviour because this class is not a
            // component.
            VKSdk.instance.monoBehaviour.StartCoroutine(StartUploading());
        }

        private IEnumerator StartUploading()
        {
            DebugLog("StartUploading()");
            WWWForm form = new WWWForm();
            // The bytes are sent as a multipart form field named "photo", and the form makes WWW
            // send a POST.
            form.AddBinaryData(KEY_PHOTO, mPictureData);
            WWW www = new WWW(mUploadUrl, form);
            // Waits here until the upload finishes; the state stays UploadPhoto in the meantime.
            yield return www;
            DebugLog("StartUploading2()");
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    var json = JSON.Parse(www.text);
                    mSaveKeyServer = GetStrValueOrThrowException(json, KEY_SERVER);
                    mSaveKeyHash = GetStrValueOrThrowException(json, KEY_HASH);
                    mSaveKeyPhoto = GetStrValueOrThrowException(json, KEY_PHOTO);
                    // All three values must be non-empty. SavePhotoPost is called while the state
                    // is still UploadPhoto, which that method requires.
                    SavePhotoPost();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    this.ToCompleteState(true);
                }
            }
            else
            {
                Debug.LogError("[VKWallPhotoSaver] StartUploading() www error: " + www.error);
                this.ToCompleteState(true);
            }
            www.Dispose();
        }

        private void SavePhotoPost()
        {
            DebugLog("SavePhotoPost()");
            if (mState != EState.UploadPhoto)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected SavePhotoPost() call");
                return;
            }
            mState = EState.SavePhoto;
            var parameters = new Dictionary<string, string>();
            parameters.Add(KEY_PHOTO, mSaveKeyPhoto);
            parameters.Add(KEY_SERVER, mSaveKeyServer);
            parameters.Add(KEY_HASH, mSaveKeyHash);
            VKSdk.instance.Request("photos.saveWallPhoto", parameters, OnSavePhotoComplete);
        }

        private void OnSavePhotoComplete(VKResponse response, VKError error)
        {
            DebugLog("OnSavePhotoComplete()");
            if (mState != EState.SavePhoto)
            {
                Debug.LogError("[VKWallPhotoSaver] unexcpected OnSavePhotoComplete() callback");
                return;
            }
            try
            {
                CheckApiCallbackOrThrowException(response, error);
                // The save call's result is indexed as an array, and only its first element is
                // read.
                JSONNode photoData = response.json[0];
                mPhotoID = GetStrValueOrThrowException(photoData, KEY_ID);
                mOwnerID = GetStrValueOrThrowException(photoData, KEY_OWNER_ID);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                this.ToCompleteState(true);
                return;
            }
            // Called outside the try block, so an exception thrown by an OnComplete handler is not
            // caught here and cannot trigger a second completion with an error.
            ToCompleteState(false);
        }

        private void ToCompleteState(bool error)
        {
            mState = error ? EState.CompletedWithError : EState.Completed;
            if (sOnComplete != null)
            {
                sOnComplete(this);
            }
        }

        private void CheckApiCallbackOrThrowException(VKResponse response, VKError error)
        {
            if (error != null)
            {
                // Only API errors are kept for the error property; the other checks throw without
                // setting it.
                mError = error;
                throw new Exception("[VKWallPhotoSaver] api error: " + error.ToString());
            }
            if (response == null)
            {
                throw new Exception("[VKWallPhotoSaver] null response");
            }
            if (response.json == null)
            {
                throw new Exception("[VKWallPhotoSaver] null json");
            }
        }

        private static string GetStrValueOrThrowException(JSONNode json, string key)
        {
            string value = json[key].Value;
            // Empty values are rejected, so callers get either a non-empty string or an exception.
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception("[VKWallPhotoSaver] key not found in json: " + key);
            }
            return value;
        }

        private static void DebugLog(string message)
        {
            Debug.Log(string.Format("[VKwallPhotoSaver] {0}", message));
        }


    }
}
