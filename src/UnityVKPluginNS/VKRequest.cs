using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
    /// <summary>
    /// The API call that a response or an error answers: its method and parameters.
    /// </summary>
    public class VKRequest
    {
        public readonly string method;
        public readonly JSONClass parameters;

        public VKRequest(string method, JSONClass parameters)
        {
            this.method = method;
            this.parameters = parameters;
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKRequest]");
            sb.Append("method = ");
            sb.AppendLine(method);
            sb.AppendLine("parameters = ");
            if (parameters == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                parameters.ToFormattedString(sb, string.Empty);
                sb.AppendLine();
            }
        }

        /// <summary>
        /// Reads {"method": name, "parameters": {name: value}}, the form in which VKCommunicator
        /// sends a request; parameters stay null when they are missing.
        /// </summary>
        public static VKRequest ParseRequest(JSONClass json)
        {
            return new VKRequest(json["method"], json["parameters"].AsObject);
        }
    }
}
