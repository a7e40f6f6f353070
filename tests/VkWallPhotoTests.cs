using System;
using System.IO;
using System.Net.Http;
using Servers;
using UnityEngine;
using UnityVKPluginNS;
using Xunit;

public class VkWallPhotoTests : IDisposable
{
    readonly VkApiServer mServer = new VkApiServer();
    readonly StringWriter mOut = new StringWriter();
    readonly TextWriter mOldOut = Console.Out;
    readonly VKSdk mSdk = VkAndroidTests.FreshSdk(false);
    VKWallPhotoSaver mDone;

    public VkWallPhotoTests()
    {
        EngineHost.MapHost("https://api.vk.com", mServer.BaseAddress);
        VKWallPhotoSaver.OnComplete += OnComplete;
        Console.SetOut(mOut);
    }

    public void Dispose()
    {
        VKWallPhotoSaver.OnComplete -= OnComplete;
        Console.SetOut(mOldOut);
        mServer.Dispose();
    }

    void OnComplete(VKWallPhotoSaver saver) { mDone = saver; }

    VKWallPhotoSaver Save(string fragment)
    {
        mSdk.Init("1", new[] { "photos" });
        mSdk.Authorize(new[] { "photos" });
        EngineHost.Step();
        EngineHost.Type(0, fragment);
        EngineHost.Click("login");
        EngineHost.Step();
        Assert.True(mSdk.isLoggedIn);
        var saver = new VKWallPhotoSaver(new byte[] { 137, 80, 78, 71 });
        saver.StartLoading();
        Assert.True(EngineHost.RunUntil(() => mDone != null));
        Assert.Same(saver, mDone);
        return saver;
    }

    [Fact]
    public void UploadsAndSavesThePhotoOnceOnly()
    {
        string fragment = new HttpClient().GetStringAsync(mServer.BaseAddress + "/authorize?client_id=1").Result;
        var saver = Save(fragment);
        Assert.True(saver.isCompletedSuccessful);
        Assert.Null(saver.error);
        Assert.Matches("^photo1_[0-9]+$", saver.attachmentStr);

        string attachment = saver.attachmentStr;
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
        Assert.Equal("photo_", saver.attachmentStr);
    }
}
