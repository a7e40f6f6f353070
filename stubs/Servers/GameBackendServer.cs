// Stand-in for the game's backend server: takes posted {"time", "commands"} packs and answers each with a
// JSON object built from what was posted, or, when a test asks, slowly or in a form the client must refuse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Servers
{
    public sealed class GameBackendServer : StandInServer
    {
        public enum AnswerKind { Object, NotJson, Null, Array }

        /// <summary>One request as it arrived; Path holds the path and query.</summary>
        public sealed record Request(string Method, string Path, IReadOnlyDictionary<string, string> Headers, string Body);

        /// <summary>Waited before each answer.</summary>
        public TimeSpan Delay { get; set; }

        /// <summary>Object: {"time", "commands", "sid", "path", "contentType"}; NotJson: that object inside an HTML page;
        /// Null: JSON null; Array: that object inside a JSON array.</summary>
        public AnswerKind Answer { get; set; }

        /// <summary>The last request received, or null.</summary>
        public Request LastRequest { get; private set; }

        protected override async Task Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = await reader.ReadToEndAsync();
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in request.Headers.AllKeys) headers[name] = request.Headers[name];
            LastRequest = new Request(request.HttpMethod, request.RawUrl, headers, body);

            await Task.Delay(Delay);

            JsonObject pack;
            try { pack = JsonNode.Parse(body) as JsonObject; }
            catch (JsonException) { pack = null; }
            if (pack == null)
            {
                await Reply(context, 400, "text/plain", Encoding.UTF8.GetBytes("expected a JSON object {\"time\", \"commands\"}"));
                return;
            }
            var sid = request.Cookies["sid"];
            var answer = new JsonObject
            {
                ["time"] = pack["time"]?.DeepClone(),
                ["commands"] = pack["commands"]?.DeepClone(),
                ["sid"] = sid?.Value,
                ["path"] = request.RawUrl,
                ["contentType"] = request.ContentType,
            };
            switch (Answer)
            {
                case AnswerKind.NotJson:
                    await Reply(context, 200, "text/html", Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(answer.ToJsonString()) + "</body></html>"));
                    break;
                case AnswerKind.Null: await ReplyJson(context, null); break;
                case AnswerKind.Array: await ReplyJson(context, new JsonArray(answer)); break;
                default: await ReplyJson(context, answer); break;
            }
        }
    }
}
