using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace KeycloakAuth
{
    /// <summary>
    /// The token endpoint's answer: the access token, the one field the client reads (the others are skipped).
    /// </summary>
    public class AuthResult
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// The user id: the "sub" claim of the access token's payload (base64url JSON).
        /// </summary>
        public string GetUserId()
        {
            var payload = AccessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            return (string)claims["sub"];
        }
    }
}
