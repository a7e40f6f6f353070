/*
 * Bridge to a VK platform layer: callers invoke Init, Authorize, Request or OpenShareDialog, and
 * outcomes arrive later through the events rather than as return values. Request and
 * OpenShareDialog take an integer requestID, and the API and share-dialog events carry an int
 * beside their payload.
 */
using System;
using System.Collections.Generic;

namespace UnityVKPluginNS
{
	public interface IVKPlatform
	{
		event Action<int, VKError> OnApiError;

		event Action<int, VKResponse> OnApiResponse;

		event Action<bool, VKAccessToken> OnAuthComplete;

		event Action<int, VKShareDialogResult> OnShareDialogResult;

		event Action<VKAccessToken> OnTokenHasExpired;

		event Action<VKAccessToken> OnReceivedNewToken;

		event Action<bool, VKAccessToken> OnInitComplete;

		bool InstaledFromCatalog { get; }

		void Init(string appID, string[] permissions);

		void ForceLogout();

		void Authorize(string[] permissions);

		void Request(string method, IDictionary<string, string> parameters, int requestID);

		void OpenShareDialog(IDictionary<string, string> parameters, int requestID);
	}
}
