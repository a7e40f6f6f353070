/*
 * Tests for VKSdk on the Android path. Each outgoing call shows up on the console as one line
 * naming the bridge method and its JSON, and answers are fed back by calling VKCommunicator's
 * handler methods with JSON. The constructor resets the SDK through VkMockHost and redirects
 * Console.Out into mOut. Dispose puts the old writer back, since xUnit disposes each test instance
 * after its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

public class VkAndroidTests : IDisposable
{
    /// <summary>
    /// The prefix that begins every printed bridge call.
    /// </summary>
    const string Java = "AndroidJavaClass com.gallator.vk.unity.VKUnityCommunicator.";
    readonly StringWriter mOut = new StringWriter();
    readonly TextWriter mOldOut = Console.Out;
    readonly VKSdk mSdk;

    public VkAndroidTests()
    {
        VkMockHost.ResetSdk(true);
        mSdk = VKSdk.instance;
        Console.SetOut(mOut);
    }

    public void Dispose() { Console.SetOut(mOldOut); }

    /// <summary>
    /// Calls the named public method of the VKCommunicator on the SDK's MonoBehaviour by
    /// reflection, passing the JSON as its only argument, the way a native answer arrives.
    /// </summary>
    void Native(string method, string json)
    {
        var communicator = mSdk.monoBehaviour.GetComponent<VKCommunicator>();
        communicator.GetType().GetMethod(method).Invoke(communicator, new object[] { json });
    }

    [Fact]
    public void CallsReachTheDeviceAsNativeCallsWithJson()
    {
        mSdk.Init("42", new[] { "friends", "photos" });
        mSdk.Authorize(new[] { "wall" });
        mSdk.Request("users.get", new Dictionary<string, string> { ["user_ids"] = "1" });
        mSdk.OpenShareDialog(new Dictionary<string, string> { ["message"] = "hi" });
        mSdk.ForceLogout();
        // Request and share calls carry a requestID counted up from 1 across both, while Init,
        // Authorize and ForceLogout carry none. \r is stripped so the check does not depend on the
        // platform's line ending.
        Assert.Equal(Java + "UnityCall_Init({\"permissions\":[\"friends\",\"photos\"],\"appID\":\"42\"})\n"
            + Java + "UnityCall_Authorize({\"permissions\":[\"wall\"]})\n"
            + Java + "UnityCall_CallAPI({\"requestID\":1,\"parameters\":{\"user_ids\":\"1\"},\"method\":\"users.get\"})\n"
            + Java + "UnityCall_OpenShareDialog({\"requestID\":2,\"parameters\":{\"message\":\"hi\"}})\n"
            + Java + "UnityCall_ForceLogout()\n", mOut.ToString().Replace("\r", ""));
    }

    [Fact]
    public void NativeAnswersFireEventsAndCallbacksWithParsedValues()
    {
        var seen = new List<string>();
        mSdk.OnInitComplete += (ok, t) => seen.Add("init " + ok + " " + t?.accessToken);
        mSdk.OnAuthComplete += (ok, t) => seen.Add("auth " + ok + " " + t.accessToken + " " + t.userId + " " + t.email);
        mSdk.OnTokenHasExpired += t => seen.Add("expired " + t.accessToken + " " + mSdk.isLoggedIn);
        mSdk.OnReceivedNewToken += t => seen.Add("new " + t.accessToken);
        mSdk.Request("users.get", null, (r, e) => seen.Add("response " + r.json[0]["id"].AsInt + " " + r.request.method + " " + r.request.parameters["user_ids"].Value + " " + (e == null)));
        mSdk.Request("wall.post", null, (r, e) => seen.Add("error " + e.errorCode + " " + e.errorMessage + " " + e.request.method + " " + (r == null)));
        mSdk.OpenShareDialog(null, s => seen.Add("share " + s.postID + " " + s.status + " " + s.error.errorCode));

        Native("OnNativeInitComplete", "{\"success\":false}");
        // A failed init leaves initialized false and raises OnInitComplete with no token, which is
        // why the handler uses t?.
        Assert.False(mSdk.initialized);
        mSdk.Init("42", new string[0]);
        Assert.Contains("UnityCall_Init", mOut.ToString());
        Native("OnNativeInitComplete", "{\"success\":true,\"token\":{\"access_token\":\"A\",\"user_id\":\"5\"}}");
        Native("OnNativeAuthComplete", "{\"success\":true,\"token\":{\"access_token\":\"B\",\"user_id\":\"5\",\"email\":\"a@b.c\"}}");
        // Answers are matched to callbacks by requestID: 2 reaches the wall.post callback with a
        // null response, and the method name comes from the error's request_params.
        Native("OnNativeApiError", "{\"requestID\":2,\"error\":{\"error_code\":100,\"error_msg\":\"bad\",\"request_params\":[{\"key\":\"method\",\"value\":\"wall.post\"}]}}");
        // The response's request, including user_ids 7, is read from the answer JSON and not from
        // the null parameters passed to Request.
        Native("OnNativeApiResponse", "{\"requestID\":1,\"request\":{\"method\":\"users.get\",\"parameters\":{\"user_ids\":\"7\"}},\"json\":[{\"id\":7}]}");
        // The first answer for ID 1 already used its callback, so this second one only logs
        // request not found.
        Native("OnNativeApiResponse", "{\"requestID\":1,\"json\":[]}");
        Native("OnNativeShareDialogResult", "{\"requestID\":3,\"postID\":\"9\",\"status\":\"success\",\"error\":{\"error_code\":10}}");
        Assert.True(mSdk.initialized);
        Assert.Equal("B", mSdk.accessToken.accessToken);
        // While OnTokenHasExpired runs, isLoggedIn is already false. The new token that follows
        // makes it true and replaces the access token.
        Native("OnNativeTokenHasExpired", "{\"access_token\":\"B\",\"user_id\":\"5\"}");
        Native("OnNativeReceivedNewToken", "{\"access_token\":\"C\",\"user_id\":\"5\"}");

        Assert.Equal(new[] { "init False ", "init True A", "auth True B 5 a@b.c", "error 100 bad wall.post True",
            "response 7 users.get 7 True", "share 9 success 10", "expired B False", "new C" }, seen);
        Assert.Contains("[VKSdk] request not found: 1", mOut.ToString());
        Assert.True(mSdk.isLoggedIn);
        Assert.Equal("C", mSdk.accessToken.accessToken);
    }
}
