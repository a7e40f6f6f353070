// Shared part of the stand-in HTTP servers (the game's backend server, the VK API): an HttpListener on a
// free 127.0.0.1 port that answers each request on its own task until disposed.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Servers
{
    public abstract class StandInServer : IDisposable
    {
        readonly HttpListener mListener = new HttpListener();

        /// <summary>For example "http://127.0.0.1:5123" (no trailing slash).</summary>
        public string BaseAddress { get; }

        protected StandInServer()
        {
            // A port seen free by a probe can be taken before the listener binds it, so a few tries.
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                mListener.Prefixes.Clear();
                mListener.Prefixes.Add(BaseAddress + "/");
                try { mListener.Start(); break; }
                catch (HttpListenerException) when (attempt < 5) { }
            }
            Task.Run(Loop);
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await mListener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(async () =>
                {
                    try { await Handle(context); }
                    catch (Exception e) { try { await Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { } }
                    finally { try { context.Response.Close(); } catch (Exception) { } }
                });
            }
        }

        /// <summary>Answers one request; the response is closed after it.</summary>
        protected abstract Task Handle(HttpListenerContext context);

        protected static async Task Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            await context.Response.OutputStream.WriteAsync(body);
        }

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        protected static Task ReplyJson(HttpListenerContext context, JsonNode json)
        {
            return Reply(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json == null ? "null" : json.ToJsonString(JsonOptions)));
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
