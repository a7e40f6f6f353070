// Stand-in for the VK API (https://api.vk.com/method/NAME) and its OAuth sign-in (https://oauth.vk.com/authorize),
// with the photo upload address and the photo files it hands out. Its state lives in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Servers
{
    /// <summary>
    /// Stands in for the VK API, its sign-in and its wall photo upload, all from users,
    /// friendships, group members, tokens and keys kept in memory. A token from /authorize is what
    /// the /method/ calls then accept. For a wall photo, photos.getWallUploadServer gives an upload
    /// key, one POST to /upload spends that key and returns a photo key and hash, and
    /// photos.saveWallPhoto spends that photo key once.
    /// </summary>
    public sealed class VkApiServer : StandInServer
    {
        /// <summary>The person who signs in at /authorize.</summary>
        public const long SignedInUserId = 1;
        const int UploadServerId = 1, WallAlbumId = -14;

        sealed record User(long Id, string FirstName, string LastName, int Sex, string Bdate, int HasMobile);
        sealed record AppRequest(long Id, long From, long To, string Type, string Text, string Key);
        sealed record Upload(long Owner, string Hash);

        readonly object mLock = new object();
        readonly Dictionary<long, User> mUsers = new[]
        {
            new User(1, "Ivan", "Petrov", 2, "12.3.1990", 1),
            new User(2, "Anna", "Smirnova", 1, "5.7", 1),
            new User(3, "Oleg", "Sidorov", 2, "21.11.1985", 0),
            new User(4, "Maria", "Ivanova", 1, "30.1.1995", 1),
            new User(5, "Pavel", "Kuznetsov", 2, "8.8", 0),
        }.ToDictionary(u => u.Id);
        readonly HashSet<(long, long)> mFriends = new HashSet<(long, long)>();
        readonly HashSet<long> mAppUsers = new HashSet<long> { 1, 2, 3 };
        readonly Dictionary<long, HashSet<long>> mGroupMembers = new Dictionary<long, HashSet<long>> { [1] = new HashSet<long> { 2 } };
        readonly List<AppRequest> mRequests = new List<AppRequest> { new AppRequest(1, 2, 1, "request", "Come and play", "welcome") };
        readonly Dictionary<string, long> mTokens = new Dictionary<string, long>();
        readonly Dictionary<string, long> mUploadKeys = new Dictionary<string, long>();
        readonly Dictionary<string, Upload> mUploads = new Dictionary<string, Upload>();
        long mNextId = 100;
        readonly byte[] mAvatar = new UnityEngine.Texture2D(200, 200, UnityEngine.TextureFormat.RGB24, false).EncodeToPNG();

        public VkApiServer()
        {
            foreach (var (a, b) in new[] { (1, 2), (1, 3), (1, 4), (1, 5), (2, 3) })
            {
                mFriends.Add((a, b));
                mFriends.Add((b, a));
            }
        }

        protected override async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var query = request.QueryString;
            string path = request.Url.AbsolutePath;
            if (path.StartsWith("/method/"))
            {
                JsonNode answer;
                lock (mLock) answer = CallMethod(path.Substring("/method/".Length), query);
                await ReplyJson(context, answer);
            }
            else if (path == "/authorize")
            {
                if (!long.TryParse(query["client_id"], out long appId) || appId <= 0)
                {
                    await ReplyJson(context, new JsonObject { ["error"] = "invalid_client", ["error_description"] = "client_id is incorrect" });
                    return;
                }
                // Tokens never expire in this stub, although the fragment says expires_in=86400,
                // whereas VK tokens run out.
                string token = NewKey(32);
                lock (mLock) mTokens[token] = SignedInUserId;
                // What VK puts after '#' in the redirect address; the person pastes it into the login screen.
                string fragment = string.Format("access_token={0}&expires_in=86400&user_id={1}", token, SignedInUserId);
                await Reply(context, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(fragment));
            }
            else if (path == "/upload" && request.HttpMethod == "POST")
            {
                var body = new MemoryStream();
                await request.InputStream.CopyToAsync(body);
                byte[] photo = FilePart(request.ContentType, body.ToArray(), "photo");
                long owner;
                bool known;
                lock (mLock) known = mUploadKeys.Remove(query["key"] ?? "", out owner);
                if (!known || photo == null || photo.Length == 0)
                {
                    await Reply(context, 400, "text/plain", Encoding.UTF8.GetBytes(known ? "no photo file" : "unknown upload key"));
                    return;
                }
                string photoKey = NewKey(8);
                string hash = Convert.ToHexStringLower(MD5.HashData(photo.Concat(Encoding.ASCII.GetBytes(photoKey)).ToArray()));
                lock (mLock) mUploads[photoKey] = new Upload(owner, hash);
                await ReplyJson(context, new JsonObject { ["server"] = UploadServerId, ["photo"] = photoKey, ["hash"] = hash });
            }
            else if (path.StartsWith("/photo/") && long.TryParse(path.Substring(7).Replace(".png", ""), out long userId) && mUsers.ContainsKey(userId))
            {
                await Reply(context, 200, "image/png", mAvatar);
            }
            else
            {
                await Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        /// <summary>
        /// VK refuses calls without the v version parameter, but this stub ignores v and every
        /// parameter a method does not read.
        /// </summary>
        JsonNode CallMethod(string method, NameValueCollection query)
        {
            string token = query["access_token"];
            if (token == null || !mTokens.TryGetValue(token, out long me))
                return Error(5, "User authorization failed: " + (token == null ? "no access_token passed." : "invalid access_token."), method, query);
            switch (method)
            {
                case "users.get":
                {
                    var ids = query["user_ids"] == null ? new[] { me.ToString() } : query["user_ids"].Split(',');
                    var users = new JsonArray();
                    foreach (var id in ids)
                    {
                        if (!long.TryParse(id.Trim(), out long userId) || !mUsers.ContainsKey(userId))
                            return Error(113, "Invalid user id", method, query);
                        users.Add(UserJson(userId, query["fields"]));
                    }
                    return Response(users);
                }
                case "friends.get":
                {
                    if (!UserParam(query, me, out long userId))
                        return Error(113, "Invalid user id", method, query);
                    var items = new JsonArray(FriendsOf(userId).Select(f => query["fields"] == null ? (JsonNode)f : UserJson(f, query["fields"])).ToArray());
                    return Response(new JsonObject { ["count"] = items.Count, ["items"] = items });
                }
                case "friends.getAppUsers":
                    return Response(new JsonArray(FriendsOf(me).Where(mAppUsers.Contains).Select(f => (JsonNode)f).ToArray()));
                case "apps.getFriendsList":
                {
                    // "request": friends who use the app; "invite": friends who do not yet.
                    bool invite = query["type"] == "invite";
                    var items = new JsonArray(FriendsOf(me).Where(f => mAppUsers.Contains(f) != invite).Select(f => (JsonNode)f).ToArray());
                    return Response(new JsonObject { ["count"] = items.Count, ["items"] = items });
                }
                case "apps.sendRequest":
                {
                    if (!long.TryParse(query["user_id"], out long to) || !mUsers.ContainsKey(to))
                        return Error(113, "Invalid user id", method, query);
                    var sent = new AppRequest(++mNextId, me, to, query["type"] ?? "request", query["text"], query["key"]);
                    mRequests.Add(sent);
                    return Response(sent.Id);
                }
                case "apps.deleteAppRequests":
                    mRequests.RemoveAll(r => r.To == me);
                    return Response(1);
                case "groups.join":
                {
                    if (!long.TryParse(query["group_id"], out long groupId) || groupId <= 0)
                        return Error(100, "One of the parameters specified was missing or invalid: group_id is undefined", method, query);
                    if (!mGroupMembers.TryGetValue(groupId, out var members))
                        mGroupMembers[groupId] = members = new HashSet<long>();
                    members.Add(me);
                    return Response(1);
                }
                case "groups.isMember":
                {
                    if (!long.TryParse(query["group_id"], out long groupId) || groupId <= 0)
                        return Error(100, "One of the parameters specified was missing or invalid: group_id is undefined", method, query);
                    if (!UserParam(query, me, out long userId))
                        return Error(113, "Invalid user id", method, query);
                    return Response(mGroupMembers.TryGetValue(groupId, out var members) && members.Contains(userId) ? 1 : 0);
                }
                case "wall.post":
                    if (string.IsNullOrEmpty(query["message"]) && string.IsNullOrEmpty(query["attachments"]))
                        return Error(100, "One of the parameters specified was missing or invalid: message is empty or invalid", method, query);
                    // The post is kept nowhere, unlike on VK. Only a new id comes back, and
                    // message and attachments are checked only for not both being empty.
                    return Response(new JsonObject { ["post_id"] = ++mNextId });
                case "photos.getWallUploadServer":
                {
                    string key = NewKey(16);
                    mUploadKeys[key] = me;
                    return Response(new JsonObject { ["upload_url"] = BaseAddress + "/upload?key=" + key, ["album_id"] = WallAlbumId, ["user_id"] = me });
                }
                case "photos.saveWallPhoto":
                {
                    string photo = query["photo"] ?? "";
                    if (!mUploads.TryGetValue(photo, out var upload) || upload.Owner != me || upload.Hash != query["hash"] || query["server"] != UploadServerId.ToString())
                        return Error(121, "Invalid hash", method, query);
                    mUploads.Remove(photo);
                    return Response(new JsonArray(new JsonObject
                    {
                        ["id"] = ++mNextId, ["album_id"] = WallAlbumId, ["owner_id"] = me,
                        ["date"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["text"] = "",
                    }));
                }
                default:
                    return Error(3, "Unknown method passed.", method, query);
            }
        }

        IEnumerable<long> FriendsOf(long userId)
        {
            return mFriends.Where(f => f.Item1 == userId).Select(f => f.Item2).OrderBy(f => f);
        }

        /// <summary>The user_id parameter, or the token's user when it is absent.</summary>
        bool UserParam(NameValueCollection query, long me, out long userId)
        {
            userId = me;
            return query["user_id"] == null || long.TryParse(query["user_id"], out userId) && mUsers.ContainsKey(userId);
        }

        /// <summary>id and names always; sex, bdate, photo_200 and has_mobile when "fields" names them.</summary>
        JsonObject UserJson(long id, string fields)
        {
            var user = mUsers[id];
            var json = new JsonObject { ["id"] = user.Id, ["first_name"] = user.FirstName, ["last_name"] = user.LastName };
            foreach (var field in (fields ?? "").Split(',').Select(f => f.Trim()))
            {
                if (field == "sex") json["sex"] = user.Sex;
                else if (field == "bdate") json["bdate"] = user.Bdate;
                else if (field == "photo_200") json["photo_200"] = BaseAddress + "/photo/" + user.Id + ".png";
                else if (field == "has_mobile") json["has_mobile"] = user.HasMobile;
            }
            return json;
        }

        static JsonNode Response(JsonNode response)
        {
            return new JsonObject { ["response"] = response };
        }

        static JsonNode Error(int code, string message, string method, NameValueCollection query)
        {
            var parameters = new JsonArray(
                new JsonObject { ["key"] = "oauth", ["value"] = "1" },
                new JsonObject { ["key"] = "method", ["value"] = method });
            foreach (string key in query.AllKeys)
                if (key != null && key != "access_token")
                    parameters.Add(new JsonObject { ["key"] = key, ["value"] = query[key] });
            return new JsonObject { ["error"] = new JsonObject { ["error_code"] = code, ["error_msg"] = message, ["request_params"] = parameters } };
        }

        static string NewKey(int bytes)
        {
            return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(bytes));
        }

        /// <summary>The content of the multipart/form-data part named field, or null.</summary>
        static byte[] FilePart(string contentType, byte[] body, string field)
        {
            var boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success) return null;
            byte[] marker = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            int at = body.AsSpan().IndexOf(marker);
            while (at >= 0)
            {
                int start = at + marker.Length;
                int next = body.AsSpan(start).IndexOf(marker);
                if (next < 0) return null;
                var part = body.AsSpan(start, next);
                int headersEnd = part.IndexOf("\r\n\r\n"u8);
                if (headersEnd >= 0 && Regex.IsMatch(Encoding.UTF8.GetString(part.Slice(0, headersEnd)), "\\bname=\"?" + field + "\"?(;|\r|$)"))
                    return part.Slice(headersEnd + 4, part.Length - headersEnd - 6).ToArray(); // drops the CRLF before the next marker
                at = start + next;
            }
            return null;
        }
    }
}
