/*
 * Holds one API result: the JSON payload plus the request that produced it. ParseResponse rebuilds
 * it from a JSON object with "request" and "json" entries, and ToString(StringBuilder) writes a
 * readable dump that other dumps can append to.
 */
using UnityEngine;
using System.Text;
using SimpleJSON;

namespace UnityVKPluginNS
{
    public class VKResponse
    {
        public readonly VKRequest request;
        public readonly JSONNode json;

        public VKResponse(VKRequest request, JSONNode json)
        {
            this.request = request;
            this.json = json;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Appends to the builder instead of returning a string, so VKUtils and other dump methods
        /// can build one combined message; null parts are written as the word null.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKResponse]");

            sb.AppendLine("json = ");
            if (json == null)
            {
                sb.AppendLine("null");
            }
            else
            {
                json.ToFormattedString(sb, string.Empty);
                sb.AppendLine();
            }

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

        public static VKResponse ParseResponse(JSONClass json)
        {
            VKRequest request = null;
            JSONClass requestClass = json["request"].AsObject;
            // The request entry is parsed only when AsObject yields an object; otherwise the
            // response carries a null request.
            if (requestClass != null)
            {
                request = VKRequest.ParseRequest(requestClass);
            }
            return new VKResponse(request, VKJson.GetValueOrNull(json, "json"));
        }
    }
}
