namespace Facebook.Unity
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Facebook.MiniJSON;

    /// <summary>
    /// Represent an OpenGraph access token, including its corresponding metadata.
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessToken"/> class.
        /// </summary>
        /// <param name="tokenString">Token string.</param>
        /// <param name="userId">ID of the user associated with this token.</param>
        /// <param name="expirationTime">Expiration time.</param>
        /// <param name="permissions">Permissions.</param>
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            // An empty token string is also rejected, even though ArgumentNullException is what
            // gets thrown.
            if (string.IsNullOrEmpty(tokenString))
            {
                throw new ArgumentNullException("tokenString");
            }

            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("userId");
            }

            // DateTime.MinValue stands for an unset expiration, so it is refused.
            if (expirationTime == DateTime.MinValue)
            {
                throw new ArgumentException("Expiration time is unassigned");
            }

            if (permissions == null)
            {
                throw new ArgumentNullException("permissions");
            }

            this.TokenString = tokenString;
            this.ExpirationTime = expirationTime;
            this.Permissions = permissions;
            this.UserId = userId;
        }

        /// <summary>
        /// Gets or sets the current access token which represents the currently logged in user.
        /// The value will be null if there is no logged in user.
        /// </summary>
        /// <value>The current access token.</value>
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>
        /// Gets the access token string.
        /// </summary>
        /// <value>Access token string.</value>
        public string TokenString { get; internal set; }

        /// <summary>
        /// Gets the ID of the user associated with the token.
        /// </summary>
        /// <value>User ID.</value>
        public string UserId { get; internal set; }

        /// <summary>
        /// Gets the expiration time of the token.
        /// </summary>
        /// <value>Expiration time.</value>
        public DateTime ExpirationTime { get; internal set; }

        /// <summary>
        /// Gets the set of permissions.
        /// </summary>
        /// <value>Permissions.</value>
        public IEnumerable<string> Permissions { get; internal set; }

        /// <summary>
        /// convert the AccessToken object into its JSON object equivalent.
        /// </summary>
        internal string ToJson()
        {
            // Permissions are joined with commas and the expiration is written in seconds, so the
            // reader must split and convert them back the same way.
            return Json.Serialize(new Dictionary<string, string>
        {
          { LoginResult.PermissionsKey, string.Join(",", this.Permissions.ToArray()) },
          { LoginResult.ExpirationTimestampKey, Utilities.TotalSeconds(this.ExpirationTime).ToString() },
          { LoginResult.AccessTokenKey, this.TokenString },
          { LoginResult.UserIdKey, this.UserId }
        });
        }
    }
}
