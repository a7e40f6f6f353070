/*
 * Calls VK API methods over plain HTTP with a Unity WWW request and reports results through two
 * events keyed by a request ID the caller supplies. Request fills a URL template and runs the
 * download as a coroutine on the SDK's MonoBehaviour. Send then parses the JSON reply: a
 * "response" node goes to OnApiResponse, while a transport error, an "error" node or any other
 * reply goes to OnApiError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS
{
	public class VKMockRequests
	{
		/// <summary>
		/// The parameters placeholder sits directly before access_token, which is why each
		/// parameter pair below ends with '&amp;'.
		/// </summary>
		private const string REQUEST_URL = "https://api.vk.com/method/[METHOD_NAME]?[PARAMETERS]access_token=[ACCESS_TOKEN]&v=5.40";
		
		private Action<int, VKResponse> mApiResponse;
		/// <summary>
		/// Raises when die server successfully process the sent API request
		/// </summary>
		public event Action<int, VKResponse> OnApiResponse { add { mApiResponse += value; } remove { mApiResponse -= value; } }

		private Action<int, VKError> mApiError;
		/// <summary>
		/// Raises when the server was fail to processed the sent API request
		/// </summary>
		public event Action<int, VKError> OnApiError { add { mApiError += value; } remove { mApiError -= value; } }
		
		public void Request(string token, string method, IDictionary<string, string> parameters, int requestID)
		{
			StringBuilder urlStringBuilder = new StringBuilder(REQUEST_URL);

			urlStringBuilder.Replace("[METHOD_NAME]", method);
			urlStringBuilder.Replace("[ACCESS_TOKEN]", token);

			StringBuilder parametersStrBuilder = new StringBuilder();

			if(parameters != null)
			{
				// Values are percent-escaped but keys are not. For example {"fields": "sex,bdate"}
				// becomes "fields=sex%2Cbdate&", giving "...?fields=sex%2Cbdate&access_token=...".
				foreach(KeyValuePair<string, string> param in parameters)
				{
					parametersStrBuilder.Append(param.Key);
					parametersStrBuilder.Append('=');
					parametersStrBuilder.Append(Uri.EscapeDataString(param.Value));
					parametersStrBuilder.Append('&');
				}
			}
		
			urlStringBuilder.Replace("[PARAMETERS]", parametersStrBuilder.ToString());

			// The coroutine runs on the SDK's MonoBehaviour because this class is not a component
			// and cannot start coroutines itself.
			VKSdk.instance.monoBehaviour.StartCoroutine(Send(urlStringBuilder.ToString(), requestID));
		}
		
		private IEnumerator Send(string url, int requestID)
		{
			WWW www = new WWW(url);

			yield return www;

			// Stays null on every failure path. The success event is raised after the finally
			// block, outside the try, so an exception thrown by a response handler is not turned
			// into an API error.
			VKResponse response = null;
			try
			{
				if(!string.IsNullOrEmpty(www.error))
				{
					throw new Exception(www.error);
				}

				JSONNode json = JSON.Parse(www.text);
				JSONNode responseJson = json.GetValueOrNull("response");

				if (responseJson != null)
				{
					response = new VKResponse(null, responseJson);
				}
				else
				{
					JSONNode errorJson = json.GetValueOrNull("error");

					if(errorJson == null)
					{
						throw new Exception("invalid response: " + www.text);
					}
					else
					{
						throw new Exception(errorJson.ToString());
					}
				}
			}
			catch(Exception e)
			{
				// Every failure is reduced to a VKError with code 0 and the exception's message,
				// so the transport text or the raw error JSON is the only detail a handler
				// receives.
				VKError error = new VKError(0, null, null, e.Message);

				mApiError(requestID, error);
			}
			finally
			{
				www.Dispose();
			}

			if(response != null)
			{
				mApiResponse(requestID, response);
			}
		}
	}
}
