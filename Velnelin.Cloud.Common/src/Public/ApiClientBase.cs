using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Velnelin.Cloud.Common.Public.Model;

namespace Velnelin.Cloud.Common.Public
{
    /// <summary>
    /// Base of the generated API clients: holds the access token (given, or fetched from the token
    /// endpoint with client credentials or a refresh token), fills in the tenant and the Bearer
    /// header of every request and hands out the shared HttpClient.
    /// </summary>
    public abstract class ApiClientBase
    {
        /// <summary>
        /// One HttpClient serves every client and the token requests, so connections are reused
        /// rather than opened per call.
        /// </summary>
        private static readonly HttpClient sharedHttpClient = new HttpClient();

        private readonly bool useAuthentication = true;
        private readonly string tokenEndpointUrl;
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string clientScope;
        private readonly Guid tenantId;
        private string refreshToken;

        /// <summary>
        /// Kept by the subclass, so the token can be held beyond this instance. GetAccesToken reads
        /// and writes it only while holding globalAccessTokenLock.
        /// </summary>
        protected abstract string globalAccessToken { get; set; }

        protected abstract DateTime globalAccessTokenExpiry { get; set; }

        protected abstract object globalAccessTokenLock { get; }

        public string BusinessPartnerToken { get; set; }

        /// <summary>
        /// tokenEndpointUrl stays null here, so GetAccesToken always returns this token, even after
        /// it expires.
        /// </summary>
        protected ApiClientBase(string accessToken, DateTime accessTokenExpiry, Guid tenantId)
        {
            globalAccessToken = accessToken;
            globalAccessTokenExpiry = accessTokenExpiry;
            this.tenantId = tenantId;
        }

        /// <summary>
        /// With useAuthentication false, PrepareRequest sets no Authorization header and never
        /// fetches a token.
        /// </summary>
        protected ApiClientBase(bool useAuthentication, string tokenEndpointUrl, string clientId, string clientSecret, string clientScope, Guid tenantId)
        {
            this.useAuthentication = useAuthentication;
            this.tokenEndpointUrl = tokenEndpointUrl;
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.clientScope = clientScope;
            this.tenantId = tenantId;
        }

        /// <summary>
        /// Starts from the given token and renews it with the refresh token once the expiry passes.
        /// </summary>
        protected ApiClientBase(string tokenEndpointUrl, string accessToken, DateTime accessTokenExpiry, string refreshToken, string clientId, string clientScope, Guid tenantId)
            : this(accessToken, accessTokenExpiry, tenantId)
        {
            this.tokenEndpointUrl = tokenEndpointUrl;
            this.refreshToken = refreshToken;
            this.clientId = clientId;
            this.clientScope = clientScope;
        }

        /// <summary>
        /// The current token while it is valid; otherwise a new one from the token endpoint, by the
        /// refresh token when there is one, else by the client credentials.
        /// </summary>
        protected string GetAccesToken()
        {
            lock (globalAccessTokenLock)
            {
                // A null endpoint means the token cannot be renewed, so it is returned whether or
                // not it is still valid. An expiry of Unspecified kind is taken as local time
                // before the comparison.
                if (tokenEndpointUrl == null || (!string.IsNullOrEmpty(globalAccessToken) && globalAccessTokenExpiry.ToUniversalTime() > DateTime.UtcNow))
                    return globalAccessToken;

                var form = new Dictionary<string, string> { { "client_id", clientId } };
                if (!string.IsNullOrEmpty(refreshToken))
                {
                    form["grant_type"] = "refresh_token";
                    form["refresh_token"] = refreshToken;
                }
                else
                {
                    form["grant_type"] = "client_credentials";
                    form["client_secret"] = clientSecret;
                }
                if (!string.IsNullOrEmpty(clientScope))
                    form["scope"] = clientScope;

                // Blocking inside the lock means only one caller fetches at a time. The others
                // wait, then find the new token still valid.
                using (var response = sharedHttpClient.PostAsync(tokenEndpointUrl, new FormUrlEncodedContent(form)).Result)
                {
                    // The body is read before the status check so that a refusal carries it into
                    // the ApiException.
                    var text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                        throw new ApiException("The token endpoint refused the request.", (int)response.StatusCode, text, null, null);

                    var reply = JObject.Parse(text);
                    globalAccessToken = (string)reply["access_token"];
                    // An expires_in of 3600 keeps the token for an hour. A missing value gives an
                    // expiry of now, so the next call fetches again.
                    globalAccessTokenExpiry = DateTime.UtcNow.AddSeconds((double?)reply["expires_in"] ?? 0);
                    // A reply without a new refresh token keeps the old one.
                    refreshToken = (string)reply["refresh_token"] ?? refreshToken;
                    return globalAccessToken;
                }
            }
        }

        /// <summary>
        /// Every call gets the same shared instance, so disposing it would break all later
        /// requests.
        /// </summary>
        protected Task<HttpClient> CreateHttpClientAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(sharedHttpClient);
        }

        protected Task<HttpResponseMessage> SendRequest(HttpClient client, HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The task completes once the headers arrive. The caller reads the body later.
            return client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }

        protected void PrepareRequest(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder)
        {
            // Every "{tenantid}" in the URL becomes the tenant Guid in its 36-character hyphenated
            // form.
            urlBuilder.Replace("{tenantid}", tenantId.ToString());
            if (useAuthentication)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", GetAccesToken());
        }

        protected void PrepareRequest(HttpClient client, HttpRequestMessage request, string url)
        {
        }
    }
}
