// Stands in for the Unity engine: the host's part for the web (used only by the example and tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly Dictionary<string, string> webHosts = new Dictionary<string, string>();

        /// <summary>Sends requests for e.g. "https://api.vk.com" to e.g. "http://127.0.0.1:5123", same path and query.</summary>
        public static void MapHost(string schemeAndHost, string baseAddress)
        {
            webHosts[schemeAndHost.TrimEnd('/')] = baseAddress.TrimEnd('/');
        }

        internal static void ResetWeb() { webHosts.Clear(); }

        internal static string MapUrl(string url)
        {
            foreach (var m in webHosts)
                if (url.StartsWith(m.Key, StringComparison.OrdinalIgnoreCase) && (url.Length == m.Key.Length || "/?#".IndexOf(url[m.Key.Length]) >= 0))
                    return m.Value + url.Substring(m.Key.Length);
            return url;
        }
    }
}
