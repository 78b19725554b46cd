namespace Velnelin.Cloud.App.Tools.ApiClient {
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.18.2.0 (NJsonSchema v10.8.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class VelnelinCloudAppToolsApiClient : Velnelin.Cloud.Common.Public.ApiClientBase, IVelnelinCloudAppToolsApiClient 
    {
        protected System.Net.HttpStatusCode _lastResponseHttpStatusCode;
        private System.Net.Http.HttpClient _httpClient;
        private System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;
        protected override string globalAccessToken { get; set; }
        public System.Net.HttpStatusCode LastResponseHttpStatusCode => _lastResponseHttpStatusCode;
        public const string APIVERSION = "1.0";
        public string ClientPrivateIp { get; set; }
        public string ClientPublicIp { get; set; }
        public string ClientComputerName { get; set; }
        public string AppVersion { get; set; }
        public string AppModuleName { get; set; }
        public string AppModuleVersion { get; set; }
        protected override System.DateTime globalAccessTokenExpiry { get; set; } = System.DateTime.MinValue;
        protected override object globalAccessTokenLock { get; } = new object();
        public System.Action<System.Net.Http.Headers.HttpRequestHeaders, System.Uri, System.Net.Http.HttpMethod, System.Net.Http.Headers.HttpResponseHeaders, System.Net.HttpStatusCode> RequestResponseHeaderHandler { get; set; } = null;
        private string _baseUrl = "";
        public VelnelinCloudAppToolsApiClient(string baseUrl, string accessToken, System.DateTime accessTokenExpiry, System.Guid tenantId) : base(accessToken, accessTokenExpiry, tenantId) {
            _baseUrl = baseUrl;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                UpdateJsonSerializerSettings(settings);
                return settings;
            });
            BusinessPartnerToken = "{}";
        }

        public VelnelinCloudAppToolsApiClient(string baseUrl, bool useAuthentication, string tokenEndpointUrl, string clientId, string clientSecret, string clientScope, System.Guid tenantId) : base(useAuthentication, tokenEndpointUrl, clientId, clientSecret, clientScope, tenantId) {
            _baseUrl = baseUrl;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                UpdateJsonSerializerSettings(settings);
                return settings;
            });
            BusinessPartnerToken = "{}";
        }

        public VelnelinCloudAppToolsApiClient(string baseUrl, string tokenEndpointUrl, string clientId, string clientScope,string refreshToken, System.Guid tenantId) : base(tokenEndpointUrl, "", System.DateTime.MinValue, refreshToken, clientId, clientScope, tenantId) {
            _baseUrl = baseUrl;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                UpdateJsonSerializerSettings(settings);
                return settings;
            });
        }

        public VelnelinCloudAppToolsApiClient(string baseUrl, string tokenEndpointUrl, string clientId, string clientScope, string accessToken, System.DateTime expires, string refreshToken, System.Guid tenantId) : base(tokenEndpointUrl, accessToken, expires, refreshToken, clientId, clientScope, tenantId) {
            _baseUrl = baseUrl;
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                UpdateJsonSerializerSettings(settings);
                return settings;
            });
        }

        public void InitializeHttpClient(System.Net.Http.HttpClient optionalClient = null) {
            if (optionalClient != null) {
                _httpClient = optionalClient;
            } else if (_httpClient == null) {
                _httpClient = CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
            }
        }
        
        private void AddHeaders(System.Net.Http.HttpRequestMessage request){
            if (request == null || request.Headers == null) 
                throw new System.ArgumentNullException(nameof(request));
            if (!request.Headers.Contains("X-Api-Version"))
               request.Headers.Add("X-Api-Version", ConvertToString(APIVERSION, System.Globalization.CultureInfo.InvariantCulture));
            request.Headers.Remove("X-Client-Private-Ip");
            request.Headers.Add("X-Client-Private-Ip", ClientPrivateIp);
            request.Headers.Remove("X-Client-Public-Ip");
            request.Headers.Add("X-Client-Public-Ip", ClientPublicIp);
            request.Headers.Remove("X-Client-Computer-Name");
            request.Headers.Add("X-Client-Computer-Name", ClientComputerName);
            request.Headers.Remove("X-App-Version");
            request.Headers.Add("X-App-Version", AppVersion);
            request.Headers.Remove("X-App-Module-Name");
            request.Headers.Add("X-App-Module-Name", AppModuleName);
            request.Headers.Remove("X-App-Module-Version");
            request.Headers.Add("X-App-Module-Version", AppModuleVersion);
        }    
        public string GetAccesToken()        {            return base.GetAccesToken();        }

        private Newtonsoft.Json.JsonSerializerSettings CreateSerializerSettings() {
            var settings = new Newtonsoft.Json.JsonSerializerSettings();
            UpdateJsonSerializerSettings(settings);
            return settings;
        }

        public string BaseUrl { 
            get { return _baseUrl; } 
            set { _baseUrl = value; }
        }

        protected Newtonsoft.Json.JsonSerializerSettings JsonSerializerSettings { 
            get { return _settings.Value; } 
        }

        private void UpdateJsonSerializerSettings(Newtonsoft.Json.JsonSerializerSettings settings){
            if (System.Linq.Enumerable.All(settings.Converters, c => c.GetType() != typeof(Newtonsoft.Json.Converters.StringEnumConverter)))
                settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
        }

        private void PrepareRequest(System.Net.Http.HttpClient client, System.Net.Http.HttpRequestMessage request, string url){
            AddHeaders(request);
            base.PrepareRequest(client, request, url);
        }

        private void PrepareRequest(System.Net.Http.HttpClient client, System.Net.Http.HttpRequestMessage request, System.Text.StringBuilder urlBuilder){
            AddHeaders(request);
            base.PrepareRequest(client, request, urlBuilder);
        }

        private void ProcessResponse(System.Net.Http.HttpClient client, System.Net.Http.HttpResponseMessage response){
            _lastResponseHttpStatusCode = response.StatusCode;
            if (RequestResponseHeaderHandler != null){
                RequestResponseHeaderHandler(response.RequestMessage?.Headers, response.RequestMessage?.RequestUri, response.RequestMessage?.Method, response.Headers, response.StatusCode);
            }
        }
        
        /// <param name="body" example="null">activityLogRequest</param>
        /// <param name="x_Idempotent_ID">Unique value</param>
        /// <returns>OK</returns>
        public virtual async System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Tools.Public.Model.ActivityLogRecord>> ActivityLogsPostCreateAsync(Velnelin.Cloud.App.Tools.Public.Model.CreateActivityLogRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default) {
            if (body == null) 
                throw new System.ArgumentNullException("body");
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/ActivityLogs");
            var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
            var disposeClient_ = false;
            try {
                using (var request_ = new System.Net.Http.HttpRequestMessage()) {
                    if (x_Idempotent_ID == null)
                        throw new System.ArgumentNullException("x_Idempotent_ID");
                    else
                        request_.Headers.TryAddWithoutValidation("X-Idempotent-ID", ConvertToString(x_Idempotent_ID, System.Globalization.CultureInfo.InvariantCulture));
                    if (x_Correlation_ID != null)
                        request_.Headers.TryAddWithoutValidation("X-Correlation-ID", ConvertToString(x_Correlation_ID, System.Globalization.CultureInfo.InvariantCulture));
                    var json_ = Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value);
                    var content_ = new System.Net.Http.StringContent(json_);
                    content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
                    request_.Content = content_;
                    request_.Method = new System.Net.Http.HttpMethod("POST");
                    request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    PrepareRequest(client_, request_, urlBuilder_);

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);
                    PrepareRequest(client_, request_, url_);

                    var response_ = await SendRequest(client_,  request_, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try {
                        var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null) {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);
                            var status_ = (int)response_.StatusCode;
                            if (status_ == 400) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                            }
                            else
                            if (status_ == 200) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.App.Tools.Public.Model.ActivityLogRecord>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                return new Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Tools.Public.Model.ActivityLogRecord>(objectResponse_.Object, headers_);
                            }
                            else
                            if (status_ == 402) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>("Payment Required", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                            }
                            else
                            if (status_ == 403) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                            }
                            else
                            if (status_ == 404) {
                                var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
                            }
                            else
                            if (status_ == 409) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>("Conflict", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                            }
                            else
                            if (status_ == 429) {
                                var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>(response_, headers_, cancellationToken).ConfigureAwait(false);
                                if (objectResponse_.Object == null) {
                                    throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                                }
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>("Too many requests", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                            }
                            else
                            if (status_ == 500) {
                                var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
                            }
                            else
                            {
                                var responseData_ = ( response_.Content == null ) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                            }
                    }
                    finally {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally {
                if (disposeClient_)
                {
                    client_.Dispose();
                }
            }
        }
        
        /// <param name="body" example="null">activityLogRequest</param>
        /// <param name="x_Idempotent_ID">Unique value</param>
        /// <returns>Accepted</returns>
        public virtual async System.Threading.Tasks.Task ActivityLogsPostCreateNoReturnValueAsync(Velnelin.Cloud.App.Tools.Public.Model.CreateActivityLogRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default) {
            if (body == null) 
                throw new System.ArgumentNullException("body");
            var urlBuilder_ = new System.Text.StringBuilder();
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/ActivityLogs/noreturn");
            var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
            var disposeClient_ = false;
            try {
                using (var request_ = new System.Net.Http.HttpRequestMessage()) {
                    if (x_Idempotent_ID == null)
                        throw new System.ArgumentNullException("x_Idempotent_ID");
                    else
                        request_.Headers.TryAddWithoutValidation("X-Idempotent-ID", ConvertToString(x_Idempotent_ID, System.Globalization.CultureInfo.InvariantCulture));
                    if (x_Correlation_ID != null)
                        request_.Headers.TryAddWithoutValidation("X-Correlation-ID", ConvertToString(x_Correlation_ID, System.Globalization.CultureInfo.InvariantCulture));
                    var json_ = Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value);
                    var content_ = new System.Net.Http.StringContent(json_);
                    content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
                    request_.Content = content_;
                    request_.Method = new System.Net.Http.HttpMethod("POST");

                    PrepareRequest(client_, request_, urlBuilder_);

                    var url_ = urlBuilder_.ToString();
                    request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);
                    PrepareRequest(client_, request_, url_);

                    var response_ = await SendRequest(client_,  request_, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try {
                        var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null) {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);
                        
                        var status_ = (int)response_.StatusCode;
                        if (status_ == 400) 
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 202) 
                        {
                            return;
                        }
                        else
                        if (status_ == 402) 
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>("Payment Required", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403) 
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404) 
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
                        }
                        else
                        if (status_ == 409) 
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>("Conflict", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 429) 
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>("Too many requests", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 500) 
                        {
                            var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
                        }
                        else
                        {
                            var responseData_ = ( response_.Content == null ) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
                        }
                    }
                    finally {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally {
                if (disposeClient_)
                {
                    client_.Dispose();
                }
            }
        }
    }
}
