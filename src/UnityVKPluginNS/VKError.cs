using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
    /// <summary>
    /// A failed call: its code and message, the request it answers when known, and the error
    /// object as it came (both null for an error made on this side).
    /// </summary>
    public class VKError
    {
        public readonly int errorCode;
        public readonly VKRequest request;
        public readonly JSONClass json;
        public readonly string errorMessage;

        public VKError(int errorCode, VKRequest request, JSONClass json, string errorMessage)
        {
            this.errorCode = errorCode;
            this.request = request;
            this.json = json;
            this.errorMessage = errorMessage;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKError]");
            sb.Append("errorCode = ");
            sb.Append(errorCode);
            sb.AppendLine();
            sb.Append("errorMessage = ");
            sb.AppendLine(errorMessage);
            sb.AppendLine("request");
            if (request == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                request.ToString(sb);
            }
        }

        /// <summary>
        /// Reads a VK error object {"error_code": n, "error_msg": text, "request_params": [{"key",
        /// "value"}]}; the request is rebuilt from request_params, whose "method" entry names it,
        /// and stays null without them.
        /// </summary>
        public static VKError ParseError(JSONClass json)
        {
            VKRequest request = null;
            JSONArray requestParams = json["request_params"].AsArray;
            if (requestParams != null)
            {
                JSONClass parameters = new JSONClass();
                for (int i = 0; i < requestParams.Count; i++)
                {
                    parameters[requestParams[i]["key"]] = requestParams[i]["value"];
                }
                request = new VKRequest(parameters["method"], parameters);
            }
            return new VKError(json["error_code"].AsInt, request, json, json["error_msg"]);
        }
    }
}
