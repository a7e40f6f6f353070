// Stands in for the Unity engine: WWW and WWWForm, real HTTP (System.Net.Http) and file:// reads done off the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IHostWait
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false });
        readonly Task task;
        byte[] mBytes;
        string mError;
        AssetBundle mBundle;

        public WWW(string url) : this(url, (HttpContent)null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.ToContent(), null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, postData == null ? null : new ByteArrayContent(postData), headers) { }

        WWW(string url, HttpContent content, Dictionary<string, string> headers)
        {
            url = EngineHost.MapUrl(url);
            task = Task.Run(() => Fetch(url, content, headers));
        }

        async Task Fetch(string url, HttpContent content, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    mBytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    return;
                }
                var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (var response = await client.SendAsync(request))
                {
                    mBytes = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { mError = e.Message; }
        }

        bool IHostWait.keepWaiting { get { return !isDone; } }
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return mError; } }
        public byte[] bytes { get { return mBytes ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Unity's Dispose aborts an unfinished download and frees the request; here it does
        /// nothing and the background fetch runs to its end.
        /// </summary>
        public void Dispose() { }

        /// <summary>Size from the PNG header; other data gives Unity's 8x8 placeholder size.</summary>
        public Texture2D texture
        {
            get
            {
                var b = bytes;
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20), TextureFormat.RGBA32, false)
                           : new Texture2D(8, 8, TextureFormat.RGBA32, false);
            }
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        /// <summary>The bundle read from the bytes (a zip), or null when they are not one.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                try { return mBundle ?? (mBundle = new AssetBundle(bytes)); }
                catch (InvalidDataException) { return null; }
            }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
        }

        internal HttpContent ToContent()
        {
            var content = new MultipartFormDataContent();
            foreach (var f in files)
            {
                var part = new ByteArrayContent(f.Value);
                part.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"" + f.Key + "\"; filename=\"file.dat\"");
                part.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                content.Add(part);
            }
            return content;
        }
    }
}
