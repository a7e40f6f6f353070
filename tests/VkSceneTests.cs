/*
 * Runs the VK plugin against a local VkApiServer by pointing the api and oauth hosts at its base
 * address and capturing console output, then drives the engine's simulated UI by typing, clicking
 * and stepping frames. VkMockHost prepares each test: it clears PlayerPrefs, drops the VKSdk
 * singleton by reflection, maps both hosts and redirects Console.Out, and on Dispose it restores
 * the console and disposes the server. VkMockPlatformTests calls the SDK directly to check tokens,
 * saved-token restore, request errors and a refused second Init. VkSceneTests builds a VKTest
 * component and reads its on-screen log after each button press.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using Servers;
using UnityEngine;
using UnityVKPluginNS;
using UnityVKPluginNS.Test;
using Xunit;
using static System.Buffers.Binary.BinaryPrimitives;

public abstract class VkMockHost : IDisposable
{
    /// <summary>
    /// Used for both Init and Authorize, so the authorize URL asserted later carries
    /// scope=friends,wall in this order.
    /// </summary>
    protected static readonly string[] Perms = { "friends", "wall" };
    protected readonly VkApiServer mServer = new VkApiServer();
    protected readonly StringWriter mOut = new StringWriter();
    /// <summary>
    /// Captured before the constructor calls SetOut, so Dispose can put the real console back.
    /// </summary>
    readonly TextWriter mStdout = Console.Out;

    protected VkMockHost()
    {
        // Cleared first so a token saved by an earlier test cannot be picked up by "try restore
        // token".
        System.PlayerPrefs.Clear();
        ResetSdk(false);
        // Both hosts point at one server, so the authorize page and the API answer from the same
        // base address.
        EngineHost.MapHost("https://api.vk.com", mServer.BaseAddress);
        EngineHost.MapHost("https://oauth.vk.com", mServer.BaseAddress);
        // From here on, everything written to Console is collected in mOut, which Fragment and the
        // warning assertions search.
        Console.SetOut(mOut);
    }

    public virtual void Dispose()
    {
        // The console is restored before the server is disposed, so later output goes to the real
        // stdout again.
        Console.SetOut(mStdout);
        mServer.Dispose();
    }

    /// <summary>A new scene, where the next VKSdk.instance is a new SDK (a process-wide singleton with no reset of its own).</summary>
    internal static void ResetSdk(bool android)
    {
        var field = typeof(VKSdk).GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static);
        var old = (VKSdk)field.GetValue(null);
        // Destroys the GameObject behind the previous SDK before the reference is cleared; on the
        // first call there is none.
        if (old != null) UnityEngine.Object.Destroy(old.monoBehaviour.gameObject);
        field.SetValue(null, null);
        EngineHost.Reset();
        // Set after Reset, so the platform is Android only when asked for.
        if (android) EngineHost.Platform = RuntimePlatform.Android;
    }

    /// <summary>
    /// Each helper steps one frame after the input so the UI reacts before the next assertion; nth
    /// picks among controls with the same text.
    /// </summary>
    protected static void Click(string text, int nth = 0)
    {
        EngineHost.Click(text, nth);
        EngineHost.Step();
    }

    protected static void Type(int field, string text)
    {
        EngineHost.Type(field, text);
        EngineHost.Step();
    }

    /// <summary>What the stand-in answers at the authorize URL that "get token" printed.</summary>
    protected string Fragment()
    {
        // Takes the first "OpenURL: " line and rewrites the oauth host to the server's address,
        // since HttpClient does not go through EngineHost's host map.
        string url = Regex.Match(mOut.ToString(), @"OpenURL: (\S+)").Groups[1].Value;
        return new HttpClient().GetStringAsync(url.Replace("https://oauth.vk.com", mServer.BaseAddress)).Result;
    }
}

public class VkMockPlatformTests : VkMockHost
{
    /// <summary>
    /// Keeps the token only on success, types token and user id into fields 0 and 1, and returns
    /// null if login failed.
    /// </summary>
    static VKAccessToken LoginWith(string token, string userId)
    {
        VKAccessToken got = null;
        VKSdk.instance.OnAuthComplete += (success, t) => got = success ? t : null;
        VKSdk.instance.Authorize(Perms);
        Type(0, token);
        Type(1, userId);
        Click("login");
        return got;
    }

    [Fact]
    public void LoginTakesFragmentAndRestoresSavedTokenAfterLogout()
    {
        VKSdk.instance.Init("7", Perms);
        VKSdk.instance.Authorize(Perms);
        Click("get token");
        Assert.Contains("OpenURL: https://oauth.vk.com/authorize?client_id=7&display=page&redirect_uri=https://oauth.vk.com/blank.html&scope=friends,wall&response_type=token", mOut.ToString());
        string fragment = Fragment();
        // The issued token is the run of word characters between "access_token=" and the next '&'.
        string issued = Regex.Match(fragment, "access_token=(\\w+)&").Groups[1].Value;
        VKAccessToken token = null;
        VKSdk.instance.OnAuthComplete += (success, t) => token = success ? t : null;
        Type(0, fragment);
        Click("login");
        Assert.Equal((issued, "1"), (token.accessToken, token.userId));
        Assert.True(VKSdk.instance.isLoggedIn);
        // One more frame is needed before the screen stops showing the token window.
        EngineHost.Step();
        Assert.DoesNotContain("get token", EngineHost.Screen());

        VKSdk.instance.ForceLogout();
        Assert.False(VKSdk.instance.isLoggedIn);
        VKSdk.instance.Authorize(Perms);
        // Field 0 is emptied so login uses the token saved by the first login, not a pasted one.
        Type(0, "");
        Click("try restore token");
        Click("login");
        Assert.Equal(issued, VKSdk.instance.accessToken.accessToken);

        string name = null;
        // RunUntil pumps frames until the callback fires and returns false if it gives up, failing
        // the assertion.
        VKSdk.instance.Request("users.get", null, (r, e) => name = r.json[0]["first_name"]);
        Assert.True(EngineHost.RunUntil(() => name != null));
        Assert.Equal("Ivan", name);

        VKError echo = null;
        // The server answers apps.sendRequest with an error echoing its parameters, which shows
        // that '&', '=' and Cyrillic text arrive intact.
        VKSdk.instance.Request("apps.sendRequest", new Dictionary<string, string> { ["user_id"] = "6", ["text"] = "Tom & Jerry = друзья" }, (r, e) => echo = e);
        Assert.True(EngineHost.RunUntil(() => echo != null));
        Assert.Contains("{\"key\":\"text\",\"value\":\"Tom & Jerry = друзья\"}", echo.errorMessage);
    }

    /// <summary>
    /// Covers the fragment pasted into the token field with an extra email pair, and pasted into
    /// the user id field.
    /// </summary>
    [Theory]
    [InlineData(0, "access_token=A1&expires_in=0&user_id=5&email=a@b.c")]
    [InlineData(1, "access_token=A1&expires_in=0&user_id=5")]
    public void FragmentPastedInEitherFieldGivesTokenAndUser(int field, string fragment)
    {
        VKSdk.instance.Init("7", Perms);
        VKSdk.instance.Authorize(Perms);
        VKAccessToken token = null;
        VKSdk.instance.OnAuthComplete += (success, t) => token = t;
        Type(field, fragment);
        Click("login");
        Assert.Equal(("A1", "5"), (token.accessToken, token.userId));
    }

    [Fact]
    public void NoLoginButtonWithoutTokenOrWithStaleSavedOne()
    {
        System.PlayerPrefs.SetString("vk.mock.token", "old");
        System.PlayerPrefs.SetString("vk.mock.user.id", "1");
        // The saved time is 24 hours old, so the saved token counts as stale and restoring it
        // brings no login button.
        System.PlayerPrefs.SetString("vk.mock.time", DateTime.Now.AddHours(-24).Ticks.ToString());
        VKSdk.instance.Init("7", Perms);
        VKSdk.instance.Authorize(Perms);
        Type(1, "1");
        Assert.DoesNotContain("[button] login", EngineHost.Screen());
        Click("try restore token");
        Assert.DoesNotContain("[button] login", EngineHost.Screen());
    }

    /// <summary>
    /// Covers three failures: no login at all, a token the server never issued, and an API host
    /// remapped to a missing path; each ends with errorCode 0 and the text in errorMessage.
    /// </summary>
    [Theory]
    [InlineData(null, "", "user not authorized!")]
    [InlineData("forged", "", "\"error_code\":5,\"error_msg\":\"User authorization failed: invalid access_token.\"")]
    [InlineData("A1", "/none", "404 Not Found")]
    public void FailedRequestReachesCallbackAsError(string token, string path, string message)
    {
        // The path suffix is appended to the API host's mapping; an empty path leaves it
        // unchanged.
        EngineHost.MapHost("https://api.vk.com", mServer.BaseAddress + path);
        VKSdk.instance.Init("7", Perms);
        if (token != null) Assert.NotNull(LoginWith(token, "1"));
        VKError error = null;
        VKSdk.instance.Request("users.get", null, (r, e) => error = e);
        Assert.True(EngineHost.RunUntil(() => error != null));
        Assert.Equal(0, error.errorCode);
        Assert.Contains(message, error.errorMessage);
    }

    [Fact]
    public void SecondInitAfterSuccessIsRefused()
    {
        int inits = 0;
        // Counts completions: the second Init, with another app id, only logs a warning.
        VKSdk.instance.OnInitComplete += (success, t) => inits++;
        VKSdk.instance.Init("7", Perms);
        VKSdk.instance.Init("8", Perms);
        Assert.Equal(1, inits);
        Assert.Contains("Warning: [VKSdk] already initialized", mOut.ToString());
    }
}

public class VkSceneTests : VkMockHost
{
    /// <summary>
    /// Reads the text of the first disabled area on screen and turns escaped "\n" sequences into
    /// real newlines.
    /// </summary>
    static string Log() { return Regex.Match(EngineHost.Screen(), @"\[area#\d+ disabled\] (.*)").Groups[1].Value.Replace("\\n", "\n"); }

    /// <summary>Clicks, then waits for the scene's log to change and returns its newest entries since.</summary>
    static string Answer(string click, int nth = 0)
    {
        string before = Log();
        Click(click, nth);
        Assert.True(EngineHost.RunUntil(() => Log() != before), click);
        // Cuts the log at its last "[number]:" timestamp, so only the newest entry is returned;
        // the click text labels a timeout failure.
        return Log().Substring(Regex.Matches(Log(), @"\[[\d.E-]+\]:")[^1].Index);
    }

    [Fact]
    public void SceneRunsEachCallFromInitToLogout()
    {
        var test = new GameObject("VKTest").AddComponent<VKTest>();
        test.AppID = "7";
        test.groupID = "9";
        // The camera gives "save photo" something to render into the screenshot.
        test.screenshotCamera = new GameObject("Camera").AddComponent<Camera>();
        Assert.Contains("success: True", Answer("init"));
        Click("login");
        Click("get token");
        Type(1, Fragment());
        // nth 1 picks the second "login" button, the one in the token window opened by the scene's
        // first login.
        Assert.Contains("[OnAuthComplete]\nsuccess: True", Answer("login", 1));
        Assert.Contains("\"photo_200\": \"" + mServer.BaseAddress + "/photo/1.png\"", Answer("get user info"));
        // The user's photo URL from the server is loaded and then shown as a 200x200 box.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Screen().Contains("[box] 200x200")));

        Assert.Contains("\"count\": 4", Answer("get"));
        Click("get app friends");
        Assert.Contains("[OnGetAppFriends]\n[VKResponse]\njson = \n[\n\t2,\n\t3\n]", Answer("get"));
        Assert.Contains("[2,3]", Answer("friends get list"));
        Click("get invite list");
        Assert.Contains("[4,5]", Answer("friends get list"));
        Assert.Contains("[grid] |2*| 3", EngineHost.Screen());
        // Selects friend 3 in the grid before send request and invite, which answer with request
        // ids 101 and 102.
        Click("3");
        Assert.Contains("[OnFriendsRequest]\n[VKResponse]\njson = \n101\n", Answer("send request"));
        Assert.Contains("json = \n102\n", Answer("invite"));
        Assert.Contains("[OnDeleteAppRequests]\n[VKResponse]\njson = \n1\n", Answer("delete app requests"));
        // Membership reads 0 before the join and 1 after it.
        Assert.Contains("json = \n0\n", Answer("group is member"));
        Assert.Contains("json = \n1\n", Answer("group join"));
        Assert.Contains("json = \n1\n", Answer("group is member"));

        string shot = Path.Combine(Application.persistentDataPath, "testScreenshot.png");
        // Deleted first so the read below proves that this run wrote the file, even though the
        // status is cancelled.
        File.Delete(shot);
        Assert.Contains("status = cancelled", Answer("save photo"));
        byte[] png = File.ReadAllBytes(shot);
        // Compares the big-endian words at offsets 0, 16 and 20 with a fixed start value and 640
        // and 480.
        Assert.Equal((0x89504E47u, 640, 480), (ReadUInt32BigEndian(png), ReadInt32BigEndian(png.AsSpan(16)), ReadInt32BigEndian(png.AsSpan(20))));

        Assert.Contains("call logout", Answer("logout"));
        Assert.False(VKSdk.instance.isLoggedIn);
        // After logout the scene shows its login button again.
        Assert.True(EngineHost.RunUntil(() => EngineHost.Screen().Contains("[button] login")));
    }
}
