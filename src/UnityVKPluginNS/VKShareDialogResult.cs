/*
 * The result of a share dialog, made of a post ID, a status text and an optional error, with a
 * dump writer and a parser that reads it from JSON.
 */
using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
    public class VKShareDialogResult
    {
        public readonly string postID;
        public readonly string status;
        public readonly VKError error;

        public VKShareDialogResult(string postID, string status, VKError error)
        {
            this.postID = postID;
            this.status = status;
            this.error = error;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKShareDialogResult]");
            sb.Append("postID = ");
            sb.AppendLine(postID);
            sb.Append("status = ");
            sb.AppendLine(status);
            // The error section always gets its heading, followed by the error's own dump or the
            // word null.
            sb.AppendLine("error");
            if(error != null)
            {
                error.ToString(sb);
            }
            else
            {
                sb.AppendLine("null");
            }
        }

        /// <summary>
        /// An error is built only when VKJson.GetValueOrNull yields a node for "error". postID and
        /// status are read from their keys through SimpleJSON's implicit string conversion.
        /// </summary>
        public static VKShareDialogResult Parse(JSONNode json)
        {
            VKError error = null;
            JSONNode errorJson = VKJson.GetValueOrNull(json, "error");
            if (errorJson != null)
            {
                error = VKError.ParseError(errorJson.AsObject);
            }

            string postID = json["postID"];
            string status = json["status"];

            return new VKShareDialogResult(postID, status, error); 
        }
    }
}
