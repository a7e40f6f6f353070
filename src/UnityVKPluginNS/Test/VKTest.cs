/*
 * Test MonoBehaviour that draws an immediate-mode GUI for walking through the SDK: init, login,
 * fetch the user's info, then send API requests and open a share dialog. Each OnGUI pass chooses
 * its sections from SDK state (initialized, logged in) and from whether the avatar has loaded, so
 * a loaded avatar is what unlocks the request buttons. SDK events and request callbacks all go
 * through AddMessage into a bounded log shown at the bottom. The friend ID arrays filled from
 * apps.getFriendsList answers enable the selection grids for requests and invites, and logout
 * clears them together with the avatar.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using SimpleJSON;

namespace UnityVKPluginNS.Test
{
	public class VKTest : MonoBehaviour
	{
		/// <summary>
		/// Cap on log entries; AddMessage drops the oldest entry once this many are held.
		/// </summary>
		private const int MAX_MESSAGES = 15;
		/// <summary>
		/// Permission scopes passed to both Init and Authorize.
		/// </summary>
		private static readonly string[] PERMS = new string[]{ "email", "friends", "wall", "groups", "photos", "nohttps"};

		public string AppID;
		public string groupID;

		public Camera screenshotCamera;

		/// <summary>
		/// Stays null until LoadPhoto succeeds. OnGUI treats a non-null value as "user info
		/// fetched", and logout resets it.
		/// </summary>
		private Texture2D mUserAvatar;

		private Vector2 mScrollPos;

		private bool mGetAppFriends;
		/// <summary>
		/// Filled by OnFriendsGetList when the "request" list type was asked for; a non-null value
		/// makes OnGUI draw the send-request grid.
		/// </summary>
		private string[] mAppFriendsIDs;
		private int mSelectedAppFriendIndex;
		
		/// <summary>
		/// Filled when the "invite" list type was asked for; a non-null value makes OnGUI draw the
		/// invite grid.
		/// </summary>
		private string[] mInviteFriendsIDs;
		private int mSelectedInviteFriendsIndex;
		private bool mGetInviteList;

		private Queue<string> mMessages;
		private string mDisplayMessages;

		private void Awake()
		{
			mMessages = new Queue<string>();

			// Subscribing in Awake means the handlers are in place before the init button can be
			// pressed.
			VKSdk.instance.OnTokenHasExpired += OnTokenHasExpired;
			VKSdk.instance.OnReceivedNewToken += OnReceivedNewToken;
			VKSdk.instance.OnInitComplete += OnInitComplete;
			VKSdk.instance.OnAuthComplete += OnAuthComplete;
		}

		private void OnApplicationPause(bool paused)
		{
			AddMessage("OnAppliationPause: " + paused);
		}
		
		private void OnGUI()
		{
			Matrix4x4 cachedMatrix = GUI.matrix;
			Matrix4x4 scaleMatrix = Matrix4x4.Scale(new Vector3(2.0f, 2.0f, 2.0f));

			// Everything is drawn at double scale on top of any existing GUI transform. The scroll
			// view below is sized to half the screen in scaled units, so at 2x it covers the whole
			// screen.
			GUI.matrix = cachedMatrix * scaleMatrix;

			mScrollPos = GUILayout.BeginScrollView(
				mScrollPos, 
				GUILayout.Width(Screen.width / 2.0f),
				GUILayout.Height(Screen.height / 2.0f)
				);


			GUILayout.BeginVertical();
			
			// Only one branch is drawn per frame: init before initialization, login before
			// authorization, the user-info step until the avatar loads, and the full request set
			// after that.
			if(VKSdk.instance.initialized)
			{
				if(VKSdk.instance.isLoggedIn)
				{
					if(mUserAvatar == null)
					{
						DrawGetUserInfoSection();
					}
					else
					{
						DrawGetFriendsSection();
						DrawWallPost();
						DrawFriendsGetList();
						DrawDeleteAppRequests();
						DrawGroupPart();
						
						if(mAppFriendsIDs != null)
						{
							DrawAppFriendsRequest();
						}

						if(mInviteFriendsIDs != null)
						{
							DrawInviteFriendsRequest();
						}
					}

					if(GUILayout.Button("logout"))
					{
						AddMessage("call logout");

						VKSdk.instance.ForceLogout();
						// Clearing local state makes the next login start again at the
						// get-user-info step.
						mUserAvatar = null;
						mAppFriendsIDs = null;
						mInviteFriendsIDs = null;
					}
				}
				else
				{
					DrawLoginSection();
				}
			}
			else
			{
				if(GUILayout.Button("init"))
				{
					AddMessage("call init");

					VKSdk.instance.Init(AppID, PERMS);
				}
			}
			
			if(mUserAvatar != null)
			{
				GUILayout.Box(mUserAvatar);
			}
		
			if(!string.IsNullOrEmpty(mDisplayMessages))
			{
				// Disabling the GUI makes the log area read-only. It is re-enabled straight away
				// so controls drawn later stay usable.
				GUI.enabled = false;
				GUILayout.TextArea(mDisplayMessages);
				GUI.enabled = true;
			}

			GUILayout.EndVertical();
			GUILayout.EndScrollView();
		}

		/// <summary>
		/// Keeps at most MAX_MESSAGES entries, so with 15 queued a 16th drops the oldest first.
		/// Each entry gets a seconds-since-startup prefix, e.g. "[12.5]:call init", and the display
		/// text is rebuilt from the whole queue on every call.
		/// </summary>
		private void AddMessage(string message)
		{
			if(mMessages.Count >= MAX_MESSAGES)
			{
				mMessages.Dequeue();
			}
			
			message = string.Format("[{0}]:{1}", Time.realtimeSinceStartup, message);

			mMessages.Enqueue(message);

			StringBuilder builder = new StringBuilder();

			foreach(string msg in mMessages)
			{
				builder.AppendLine(msg);
			}

			mDisplayMessages = builder.ToString();
		}

		private void DrawLoginSection()
		{
			GUILayout.BeginHorizontal();

			if(GUILayout.Button("login"))
			{
				VKSdk.instance.Authorize(PERMS);
			}

			GUILayout.EndHorizontal();
		}

		/// <summary>
		/// Logs the init outcome, with the token's details when the SDK supplies one.
		/// </summary>
		private void OnInitComplete(bool success, VKAccessToken token)
		{
			StringBuilder builder = new StringBuilder();

			builder.AppendLine("[OnInitComplete]");
			builder.AppendLine("success: " + success);

			if(token != null)
			{
				token.ToString(builder);
			}
			else
			{
				builder.AppendLine("token is null");
			}

			AddMessage(builder.ToString());
		}

		private void OnAuthComplete(bool success, VKAccessToken token)
		{
			StringBuilder builder = new StringBuilder();
			
			builder.AppendLine("[OnAuthComplete]");
			builder.AppendLine("success: " + success);

			if(token != null)
			{
				token.ToString(builder);
			}
			else
			{
				builder.AppendLine("token is null");
			}

			AddMessage(builder.ToString());
		}


		/// <summary>
		/// Logs the details of the token the SDK reports as expired.
		/// </summary>
		private void OnTokenHasExpired(VKAccessToken token)
		{
			StringBuilder builder = new StringBuilder();
			
			builder.AppendLine("[OnTokenHasExpired]");

			token.ToString(builder);
				
			AddMessage(builder.ToString());
		}

		private void OnReceivedNewToken(VKAccessToken token)
		{
			StringBuilder builder = new StringBuilder();
			
			builder.AppendLine("[OnReceivedNewToken]");

			token.ToString(builder);
				
			AddMessage(builder.ToString());
		}

		private void DrawGetUserInfoSection()
		{
			if(GUILayout.Button("get user info"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				// photo_200 is the field TryLoadUserPhoto later reads to fetch the avatar.
				requestParams.Add("fields", "sex,bdate,photo_200");

				VKSdk.instance.Request("users.get", requestParams, OnGetUserInfo);
			}
		}

		private void OnGetUserInfo(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGetUserInfo]", response, error);

			if(response != null)
			{
				TryLoadUserPhoto(response.json);
			}
		}

		/// <summary>
		/// Expects the users.get answer to be a JSON array and takes the photo URL from its first
		/// element. When the answer is not an array, or the URL is empty, no download starts and
		/// the avatar stays null.
		/// </summary>
		private void TryLoadUserPhoto(JSONNode json)
		{
			if (json == null) return;

			Debug.Log("[VKTest] TryLoadUserPhoto()");

			JSONArray jsonArr = json.AsArray;

			if (jsonArr == null)
			{
				Debug.Log("[VKTest] jsonArr is null");
				return;
			}

			string url = jsonArr[0]["photo_200"].Value;

			if (!string.IsNullOrEmpty(url))
			{
				StartCoroutine(LoadPhoto(url));
			}
		}

		/// <summary>
		/// Waits for the download, and only on a clean result sets the avatar, which unlocks the
		/// rest of the GUI. On error the avatar stays null, so the "get user info" button remains
		/// available to retry.
		/// </summary>
		private IEnumerator LoadPhoto(string url)
		{
			Debug.Log("[VKTest] LoadPhoto()");
			WWW www = new WWW(url);

			yield return www;

			if(string.IsNullOrEmpty(www.error))
			{
				mUserAvatar = www.texture;
			}
			www.Dispose();
		}

		private void DrawGetFriendsSection()
		{
			GUILayout.BeginHorizontal();

			// The toggle decides which of two API methods the single "get" button calls.
			mGetAppFriends = GUILayout.Toggle(mGetAppFriends, "get app friends");
			if(GUILayout.Button("get"))
			{
				if(mGetAppFriends)
				{
					VKSdk.instance.Request("friends.getAppUsers", null, OnGetAppFriends);
				}
				else
				{
					Dictionary<string, string> requestParams = new Dictionary<string, string>
					{
						{ "fields", "sex, bdate, photo_200, has_mobile" }
					};

					VKSdk.instance.Request("friends.get", requestParams, OnGetFriends);
				}
			}

			GUILayout.EndHorizontal();
		}

		private void OnGetAppFriends(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGetAppFriends]", response, error);
		}

		private void OnGetFriends(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGetFriends]", response, error);
		}

		/// <summary>
		/// All request callbacks share this path, so every answer or error ends up as one log
		/// entry.
		/// </summary>
		private void LogRequestCallback(string callbackName, VKResponse response, VKError error)
		{
			AddMessage(VKUtils.GenerateResponseMessage(callbackName, response, error));
		}

		private void DrawDeleteAppRequests()
		{
			if(GUILayout.Button("delete app requests"))
			{
				VKSdk.instance.Request("apps.deleteAppRequests", null, OnDeleteAppRequests);
			}
		}

		private void OnDeleteAppRequests(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnDeleteAppRequests]", response, error);
		}

		private void DrawGroupPart()
		{
			if(GUILayout.Button("group join"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("group_id", groupID);

				VKSdk.instance.Request("groups.join", requestParams, OnGroupPart);
			}

			if(GUILayout.Button("group is member"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("group_id", groupID);
				// The user ID comes from the current access token; this section is only drawn
				// while logged in.
				requestParams.Add("user_id", VKSdk.instance.accessToken.userId);

				VKSdk.instance.Request("groups.isMember", requestParams, OnGroupPart);
			}
		}
		
		private void OnGroupPart(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnGroupPart]", response, error);
		}

		private void DrawFriendsGetList()
		{
			GUILayout.BeginHorizontal();

			mGetInviteList = GUILayout.Toggle(mGetInviteList, "get invite list");

			if(GUILayout.Button("friends get list"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();

				// The toggle picks the list type, and its value at the press decides which array
				// the answer fills.
				bool inviteList = mGetInviteList;
				requestParams.Add("type", mGetInviteList ? "invite" : "request");

				VKSdk.instance.Request("apps.getFriendsList", requestParams, (response, error) => OnFriendsGetList(response, error, inviteList));
			}

			GUILayout.EndHorizontal();
		}

		/// <summary>
		/// Reads the "items" array of the answer into whichever ID list was requested. The
		/// selection index is reset to 0 so it stays within the new array.
		/// </summary>
		private void OnFriendsGetList(VKResponse response, VKError error, bool inviteList)
		{
			LogRequestCallback("[OnFriendsGetList]", response, error);

			if(response == null) return;

			JSONArray friendsJson = response.json["items"].AsArray;

			if(inviteList)
			{
				FillFriendsIDs(ref mInviteFriendsIDs, friendsJson);
				mSelectedInviteFriendsIndex = 0;
			}
			else
			{
				FillFriendsIDs(ref mAppFriendsIDs, friendsJson);
				mSelectedAppFriendIndex = 0;
			}
		}

		/// <summary>
		/// A missing or empty items array leaves the target array as it was, so a grid keeps its
		/// old IDs or stays hidden. Otherwise each element's string value becomes one ID, e.g.
		/// items [123, 456] gives {"123", "456"}.
		/// </summary>
		private void FillFriendsIDs(ref string[] friendIDs, JSONArray friendsJson)
		{
			if(friendsJson == null || friendsJson.Count == 0) return;

			AddMessage(friendsJson.ToString());

			friendIDs = new string[friendsJson.Count];

			for(int i = 0; i < friendsJson.Count; i++)
			{
				friendIDs[i] = friendsJson[i].Value;
			}
		}

		private void DrawInviteFriendsRequest()
		{
			// Three columns per row; the returned index selects which ID the button below sends
			// to.
			mSelectedInviteFriendsIndex = GUILayout.SelectionGrid(mSelectedInviteFriendsIndex, mInviteFriendsIDs, 3);

			if(GUILayout.Button("invite"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();

				requestParams.Add("user_id", mInviteFriendsIDs[mSelectedInviteFriendsIndex]);
				requestParams.Add("type", "invite");
				requestParams.Add("text", "Invite");
				requestParams.Add("name", "uniq_request");
				requestParams.Add("key", "uniq_request");

				VKSdk.instance.Request("apps.sendRequest", requestParams, OnFriendsRequest);
			}
		}

		private void DrawAppFriendsRequest()
		{
			mSelectedAppFriendIndex = GUILayout.SelectionGrid(mSelectedAppFriendIndex, mAppFriendsIDs, 3);

			if(GUILayout.Button("send request"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();

				requestParams.Add("user_id", mAppFriendsIDs[mSelectedAppFriendIndex]);
				requestParams.Add("text", "Eager to get started? This page gives a good introduction in how to get started with Requests.");
				requestParams.Add("name", "uniq_request");
				requestParams.Add("key", "uniq_request");

				VKSdk.instance.Request("apps.sendRequest", requestParams, OnFriendsRequest);
			}
		}
		
		private void OnFriendsRequest(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnFriendsRequest]", response, error);
		}

		/// <summary>
		/// Saves a screenshot to persistent storage and hands its file path to the share dialog.
		/// When capture fails, ScreenshotMaker has already logged the exception and no dialog
		/// opens.
		/// </summary>
		private void DrawWallPost()
		{
			if(GUILayout.Button("save photo"))
			{
				Dictionary<string, string> requestParams = new Dictionary<string, string>();

				string testScreenshotPath = Path.Combine(Application.persistentDataPath, "testScreenshot.png");

				bool screenshotCreated = ScreenshotMaker.SaveScreenToFile(screenshotCamera, testScreenshotPath);


				if(screenshotCreated)
				{
					requestParams.Add("photoFile", testScreenshotPath);
					requestParams.Add("link", "http://gamestudio.example/");
					requestParams.Add("linkCaption", "gamestudio");
					requestParams.Add("text", "join us");
					requestParams.Add("title", "title");

					VKSdk.instance.OpenShareDialog(requestParams, OnSharedDialogResult);
				}
			}
		}
		
		/// <summary>
		/// Unsubscribes itself from the static completion event first, so one subscription handles
		/// exactly one upload result. On success it opens a share dialog with the uploaded photo's
		/// attachment string.
		/// </summary>
		private void OnPhotoSaved(VKWallPhotoSaver saver)
		{
			VKWallPhotoSaver.OnComplete -= OnPhotoSaved;

			StringBuilder builder = new StringBuilder();

			builder.AppendLine("[OnPhotoSaved]");

			if(saver.isCompletedSuccessful)
			{
				builder.AppendFormat("Completed successful: {0}\n", saver.attachmentStr);

				Dictionary<string, string> requestParams = new Dictionary<string, string>();
				requestParams.Add("photo", saver.attachmentStr);
				requestParams.Add("link", "http://gamestudio.example/");
				requestParams.Add("linkCaption", "gamestudio");
				requestParams.Add("text", "join us");
				requestParams.Add("title", "title");
				
				VKSdk.instance.OpenShareDialog(requestParams, OnSharedDialogResult);
			}
			else
			{
				builder.AppendLine("error");
			}

			if(saver.error != null)
			{
				saver.error.ToString(builder);
			}

			AddMessage(builder.ToString());
		}

		/// <summary>
		/// Posts to the logged-in user's own wall, attaching what the photo saver produced.
		/// </summary>
		private void MakeWallPost(VKWallPhotoSaver saver)
		{
			Dictionary<string, string> requestParams = new Dictionary<string, string>();
			requestParams.Add("owner_id", VKSdk.instance.accessToken.userId);
			requestParams.Add("message", "from Unity with love");
			requestParams.Add("attachments", saver.attachmentStr);

			VKSdk.instance.Request("wall.post", requestParams, OnWallPostComplete);
		}

		private void OnSharedDialogResult(VKShareDialogResult result)
		{
			AddMessage(result.ToString());
		}
		
		private void OnWallPostComplete(VKResponse response, VKError error)
		{
			LogRequestCallback("[OnWallPostComplete]", response, error);
		}
	}
}
