/*
 * Builds one log message: the prefix line, followed by the dumps of whichever of response and
 * error are non-null.
 */
using System.Text;

namespace UnityVKPluginNS
{
    public static class VKUtils
    {
        public static string GenerateResponseMessage(string prefix, VKResponse response, VKError error)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(prefix);
            if(response!= null)
            {
                response.ToString(sb);
            }
            if(error != null)
            {
                error.ToString(sb);
            }
            return sb.ToString();
        }
    }
}
