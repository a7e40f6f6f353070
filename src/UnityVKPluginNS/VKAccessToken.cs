using System.Text;

namespace UnityVKPluginNS
{
    /// <summary>
    /// The session of a login: the token that signs API calls, its user, and the user's email when
    /// the "email" permission was granted (null otherwise).
    /// </summary>
    public class VKAccessToken
    {
        public readonly string accessToken;
        public readonly string userId;
        public readonly string email;

        public VKAccessToken(string accessToken, string userId, string email)
        {
            this.accessToken = accessToken;
            this.userId = userId;
            this.email = email;
        }

        /// <summary>
        /// A token without its text or without its user signs nothing.
        /// </summary>
        public bool isInvalid
        {
            get
            {
                return string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(userId);
            }
        }

        public void ToString(StringBuilder sb)
        {
            sb.AppendLine("[VKAccessToken]");
            sb.Append("accessToken = ");
            sb.AppendLine(accessToken);
            sb.Append("userId = ");
            sb.AppendLine(userId);
            sb.Append("email = ");
            sb.AppendLine(email);
        }
    }
}
