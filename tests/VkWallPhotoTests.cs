/*
 * Drives VKWallPhotoSaver through login, upload and save against the server, catching the end
 * through its static OnComplete event. Save initializes with the photos permission, logs in with a
 * pasted fragment, starts loading four bytes and waits for the event.
 */
using System;
using System.Net.Http;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

public class VkWallPhotoTests : VkMockHost
{
    VKWallPhotoSaver mDone;

    public VkWallPhotoTests()
    {
        VKWallPhotoSaver.OnComplete += OnComplete;
    }

    public override void Dispose()
    {
        // The event is static and outlives this test, so the handler is removed before the base
        // cleanup.
        VKWallPhotoSaver.OnComplete -= OnComplete;
        base.Dispose();
    }

    void OnComplete(VKWallPhotoSaver saver) { mDone = saver; }

    VKWallPhotoSaver Save(string fragment)
    {
        VKSdk.instance.Init("1", new[] { "photos" });
        VKSdk.instance.Authorize(new[] { "photos" });
        EngineHost.Step();
        EngineHost.Type(0, fragment);
        EngineHost.Click("login");
        EngineHost.Step();
        Assert.True(VKSdk.instance.isLoggedIn);
        var saver = new VKWallPhotoSaver(new byte[] { 137, 80, 78, 71 });
        saver.StartLoading();
        Assert.True(EngineHost.RunUntil(() => mDone != null));
        Assert.Same(saver, mDone);
        return saver;
    }

    [Fact]
    public void UploadsAndSavesThePhotoOnceOnly()
    {
        // Gets a fragment the server itself issued, whereas the error test uses a token it never
        // issued.
        string fragment = new HttpClient().GetStringAsync(mServer.BaseAddress + "/authorize?client_id=1").Result;
        var saver = Save(fragment);
        Assert.True(saver.isCompletedSuccessful);
        Assert.Null(saver.error);
        Assert.Matches("^photo1_[0-9]+$", saver.attachmentStr);

        string attachment = saver.attachmentStr;
        // A second StartLoading is refused with a warning and leaves the result unchanged.
        saver.StartLoading();
        Assert.True(saver.isCompletedSuccessful);
        Assert.Equal(attachment, saver.attachmentStr);
        Assert.Contains("StartLoading() can be called only once!", mOut.ToString());
    }

    [Fact]
    public void ApiErrorEndsWithTheError()
    {
        var saver = Save("access_token=never-issued&expires_in=0&user_id=1");
        Assert.False(saver.isCompletedSuccessful);
        Assert.Contains("User authorization failed", saver.error.errorMessage);
        // attachmentStr is just "photo_" when the save did not succeed.
        Assert.Equal("photo_", saver.attachmentStr);
    }
}
