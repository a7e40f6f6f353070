using SimpleJSON;

namespace UnityVKPluginNS
{
    public static class VKJson
    {
        /// <summary>
        /// A missing key reads as SimpleJSON's placeholder, which only compares equal to null; this
        /// gives a real null instead, so the result can be stored and passed on.
        /// </summary>
        public static JSONNode GetValueOrNull(this JSONNode json, string key)
        {
            JSONNode value = json[key];
            return value == null ? null : value;
        }
    }
}
