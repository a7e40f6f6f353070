using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS
{
    /// <summary>
    /// The platform of a native SDK. Each call goes out as one JSON string; the native side answers
    /// by calling the OnNative* method of the event by name with one JSON string, as
    /// UnitySendMessage does. API and share answers carry the "requestID" of their call, and a
    /// token is {"access_token", "user_id", "email"}.
    /// </summary>
    public abstract class VKCommunicator : MonoBehaviour, IVKPlatform
    {
        public event Action<int, VKError> OnApiError;
        public event Action<int, VKResponse> OnApiResponse;
        public event Action<bool, VKAccessToken> OnAuthComplete;
        public event Action<int, VKShareDialogResult> OnShareDialogResult;
        public event Action<VKAccessToken> OnTokenHasExpired;
        public event Action<VKAccessToken> OnReceivedNewToken;
        public event Action<bool, VKAccessToken> OnInitComplete;

        public abstract bool InstaledFromCatalog { get; }

        private void Awake()
        {
            InternalAwake();
        }

        protected abstract void InternalAwake();

        protected abstract void CallNativeInit(string jsonStr);

        protected abstract void CallNativeAuthorize(string jsonStr);

        protected abstract void CallNativeCallAPI(string jsonStr);

        protected abstract void CallNativeForceLogout();

        protected abstract void CallNativeOpenShareDialog(string jsonStr);

        /// <summary>
        /// Sends {"permissions": [names], "appID": id}.
        /// </summary>
        public void Init(string appID, string[] permissions)
        {
            JSONClass json = PermissionsToJson(permissions);
            json["appID"] = appID;
            CallNativeInit(json.ToString());
        }

        public void ForceLogout()
        {
            CallNativeForceLogout();
        }

        /// <summary>
        /// Sends {"permissions": [names]}.
        /// </summary>
        public void Authorize(string[] permissions)
        {
            CallNativeAuthorize(PermissionsToJson(permissions).ToString());
        }

        /// <summary>
        /// Sends {"requestID": n, "parameters": {name: value}, "method": name}.
        /// </summary>
        public void Request(string method, IDictionary<string, string> parameters, int requestID)
        {
            JSONClass json = ParametersToJson(parameters, requestID);
            json["method"] = method;
            CallNativeCallAPI(json.ToString());
        }

        /// <summary>
        /// Sends {"requestID": n, "parameters": {name: value}}.
        /// </summary>
        public void OpenShareDialog(IDictionary<string, string> parameters, int requestID)
        {
            CallNativeOpenShareDialog(ParametersToJson(parameters, requestID).ToString());
        }

        /// <summary>
        /// Gets {"success": bool, "token": token}, without token when there is none.
        /// </summary>
        public void OnNativeInitComplete(string jsonStr)
        {
            JSONNode json = JSON.Parse(jsonStr);
            if (OnInitComplete != null)
            {
                OnInitComplete(json["success"].AsBool, ParseToken(json["token"]));
            }
        }

        /// <summary>
        /// Gets {"success": bool, "token": token}, without token when there is none.
        /// </summary>
        public void OnNativeAuthComplete(string jsonStr)
        {
            JSONNode json = JSON.Parse(jsonStr);
            if (OnAuthComplete != null)
            {
                OnAuthComplete(json["success"].AsBool, ParseToken(json["token"]));
            }
        }

        /// <summary>
        /// Gets {"requestID": n, "request": the request as it was sent, "json": the API's
        /// "response" value}.
        /// </summary>
        public void OnNativeApiResponse(string jsonStr)
        {
            JSONClass json = JSON.Parse(jsonStr).AsObject;
            if (OnApiResponse != null)
            {
                OnApiResponse(json["requestID"].AsInt, VKResponse.ParseResponse(json));
            }
        }

        /// <summary>
        /// Gets {"requestID": n, "error": a VK error object as VKError.ParseError reads it}.
        /// </summary>
        public void OnNativeApiError(string jsonStr)
        {
            JSONNode json = JSON.Parse(jsonStr);
            if (OnApiError != null)
            {
                OnApiError(json["requestID"].AsInt, VKError.ParseError(json["error"].AsObject));
            }
        }

        /// <summary>
        /// Gets {"requestID": n, "postID": id, "status": text, "error": a VK error object}, without
        /// error when there is none.
        /// </summary>
        public void OnNativeShareDialogResult(string jsonStr)
        {
            JSONNode json = JSON.Parse(jsonStr);
            if (OnShareDialogResult != null)
            {
                OnShareDialogResult(json["requestID"].AsInt, VKShareDialogResult.Parse(json));
            }
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        public void OnNativeTokenHasExpired(string jsonStr)
        {
            if (OnTokenHasExpired != null)
            {
                OnTokenHasExpired(ParseToken(JSON.Parse(jsonStr)));
            }
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        public void OnNativeReceivedNewToken(string jsonStr)
        {
            if (OnReceivedNewToken != null)
            {
                OnReceivedNewToken(ParseToken(JSON.Parse(jsonStr)));
            }
        }

        private static VKAccessToken ParseToken(JSONNode json)
        {
            JSONClass token = json.AsObject;
            return token == null ? null : new VKAccessToken(token["access_token"], token["user_id"], token["email"]);
        }

        private static JSONClass PermissionsToJson(string[] permissions)
        {
            JSONArray list = new JSONArray();
            foreach (string permission in permissions)
            {
                list.Add(permission);
            }
            JSONClass json = new JSONClass();
            json["permissions"] = list;
            return json;
        }

        /// <summary>
        /// Null parameters go as {}.
        /// </summary>
        private static JSONClass ParametersToJson(IDictionary<string, string> parameters, int requestID)
        {
            JSONClass list = new JSONClass();
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    list[parameter.Key] = parameter.Value;
                }
            }
            JSONClass json = new JSONClass();
            json["requestID"] = new JSONData(requestID);
            json["parameters"] = list;
            return json;
        }
    }
}
