/*
 * Two async client calls on a patient Setup resource addressed by a legacy patient id: one deletes
 * the setup for a module id, and one posts a JSON body to create a setup and returns it. Both
 * follow the same path. They build the URL from BaseUrl and a path template, take the client from
 * the _httpClient field or the factory, attach the idempotency and correlation headers, and call
 * PrepareRequest with the builder and then with the finished string. They then send through
 * SendRequest, merge response and content headers into one dictionary, and call ProcessResponse
 * before turning the status code into a result or an ApiException. The {tenantid} placeholder is
 * not substituted in these methods.
 */
namespace Velnelin.Cloud.App.Tools.ApiClient
{
	#pragma warning disable

	public partial class VelnelinCloudAppToolsApiClient : Velnelin.Cloud.Common.Public.ApiClientBase, IVelnelinCloudAppToolsApiClient
	{
		/// <summary>
		/// Deletes the 'moduleId' Setup of a legacyPatient.
		/// </summary>
		/// <param name="legacyPatientId">The legacy Id of the patient</param>
		/// <param name="moduleId">The module Id of the Setup to delete</param>
		/// <param name="x_Correlation_ID">Value to correlate log entries</param>
		public virtual async System.Threading.Tasks.Task PatientSetupsDeleteByLegacyIdAndModuleIdAsync(int legacyPatientId, int moduleId, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default)
		{
			var urlBuilder_ = new System.Text.StringBuilder();
            // Operation Path: "{tenantid}/api/Patients/legacy/patient/{legacyPatientId}/Setup/{moduleId}"
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/Patients/legacy/patient/{legacyPatientId}/Setup/{moduleId}");
			// Ids are formatted with the invariant culture and escaped before substitution, so
			// legacyPatientId 42 and moduleId 7 give ".../legacy/patient/42/Setup/7". A negative
			// id such as -5 stays "-5", because a hyphen is not escaped.
			urlBuilder_.Replace("{legacyPatientId}", System.Uri.EscapeDataString(ConvertToString(legacyPatientId, System.Globalization.CultureInfo.InvariantCulture)));
			urlBuilder_.Replace("{moduleId}", System.Uri.EscapeDataString(ConvertToString(moduleId, System.Globalization.CultureInfo.InvariantCulture)));

			// When no client is held in the field, the factory task is blocked on with .Result.
			// disposeClient_ is never set to true here, so this method never disposes the client,
			// whichever source it came from.
			var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
			bool disposeClient_ = false;
			try
			{
				using (var request_ = new System.Net.Http.HttpRequestMessage())
				{
					// In the delete call both headers are optional, and a null value simply leaves
					// the header off. TryAddWithoutValidation adds the text without checking it
					// against header syntax.
					if (x_Idempotent_ID != null)
						request_.Headers.TryAddWithoutValidation("X-Idempotent-ID", ConvertToString(x_Idempotent_ID, System.Globalization.CultureInfo.InvariantCulture));
					if (x_Correlation_ID != null)
						request_.Headers.TryAddWithoutValidation("X-Correlation-ID", ConvertToString(x_Correlation_ID, System.Globalization.CultureInfo.InvariantCulture));

					request_.Method = new System.Net.Http.HttpMethod("DELETE");
					// This overload runs before the builder is turned into a string, so any change
					// it makes to urlBuilder_ ends up in the request URI. Moving it after the
					// ToString call would drop such changes.
					PrepareRequest(client_, request_, urlBuilder_);

					var url_ = urlBuilder_.ToString();
					// RelativeOrAbsolute accepts the relative path produced when BaseUrl is null.
					// HttpClient then resolves a relative request URI against its BaseAddress.
					request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

					// The string overload runs after RequestUri and the method are set, so it sees
					// the request exactly as it will be sent.
					PrepareRequest(client_, request_, url_);

					var response_ = await SendRequest(client_, request_, cancellationToken).ConfigureAwait(false);
					// disposeResponse_ stays true on every path, so the finally block disposes the
					// response after a return and after each throw below.
					var disposeResponse_ = true;
					try
					{
						// Response headers are copied first and content headers are then written
						// over any entry with the same key. The result is a single lookup that is
						// passed to every result and exception.
						var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}

						// ProcessResponse is called before the status check, so it runs for error
						// responses as well as for 200.
						ProcessResponse(client_, response_);

						var status_ = (int)response_.StatusCode;
						// Only 200 counts as success here. Other 2xx codes such as 204 fall
						// through to the final else and throw.
						if (status_ == 200)
						{
							return;
						}
						else
						if (status_ == 400)
						{
							// A 400 body is parsed as ResourceErrorResponse<ModelValidationError>.
							// If parsing yields no object, an untyped ApiException that carries
							// only the raw text is thrown. Otherwise the typed exception carries
							// both the text and the parsed object.
							var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 402)
						{
							// 402 follows the same two-step pattern as 400, using
							// HttpStatus402Error as the parsed type.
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
							// 403 follows the same pattern, using HttpStatus403Forbidden.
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
							// 404 is not parsed. The raw body text is attached, or an empty string
							// when Content is null.
							var responseText_ = ( response_.Content == null ) ? System.String.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
						}
						else
						if (status_ == 409)
						{
							// 409 follows the parse-or-untyped pattern, using
							// HttpStatus409Conflict.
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
							// 429 follows the parse-or-untyped pattern, using
							// HttpStatus429TooManyRequestsError.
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
							// 500 is handled like 404: the raw text, or an empty string, goes into
							// an untyped exception.
							var responseText_ = ( response_.Content == null ) ? System.String.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
						}
						else
						{
							// Any other code ends up here. Unlike 404 and 500, missing content
							// gives null text rather than an empty string. The message includes
							// the code, so a 503 reads "...not expected (503).".
							var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + (int)response_.StatusCode + ").", status_, responseData_, headers_, null);
						}
					}
					finally
					{
						if (disposeResponse_)
							response_.Dispose();
					}
				}
			}
			finally
			{
				// This check never passes in this method, because disposeClient_ is only ever
				// false.
				if (disposeClient_)
					client_.Dispose();
			}
		}

		/// <summary>
		/// Creates a single Setup instance, that is set to a legacyPatient.
		/// </summary>
		/// <param name="legacyPatientId">The legacy Id of the patient</param>
		/// <param name="body">The Setup instance that should be created.</param>
		/// <param name="x_Correlation_ID">Value to correlate log entries</param>
		/// <returns>Returns the created patient setup</returns>
		public virtual async System.Threading.Tasks.Task<Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientSetup>> PatientSetupsPostCreateLegacyAsync(int legacyPatientId, Velnelin.Cloud.App.Public.Model.CreatePatientSetupLegacyRequest body, string x_Idempotent_ID, string x_Correlation_ID = null, System.Threading.CancellationToken cancellationToken = default)
		{
			// The body is checked before any URL or client work, so a null body never triggers
			// client creation.
			if (body == null)
				throw new System.ArgumentNullException("body");

			var urlBuilder_ = new System.Text.StringBuilder();
            // Operation Path: "{tenantid}/api/Patients/legacy/patient/{legacyPatientId}/Setup"
            urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/Patients/legacy/patient/{legacyPatientId}/Setup");
			// Only {legacyPatientId} is substituted here. The same invariant formatting and
			// escaping applies, so 42 gives ".../patient/42/Setup".
			urlBuilder_.Replace("{legacyPatientId}", System.Uri.EscapeDataString(ConvertToString(legacyPatientId, System.Globalization.CultureInfo.InvariantCulture)));

			// The client is taken the same way as in the delete call, and this method does not
			// dispose it either.
			var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
			bool disposeClient_ = false;
			try
			{
				using (var request_ = new System.Net.Http.HttpRequestMessage())
				{
					// Unlike the delete call, the create call requires the idempotency id. The
					// check runs after the client has been obtained and inside the using block, so
					// the new request message is still disposed when it throws.
					if (x_Idempotent_ID == null)
						throw new System.ArgumentNullException("x_Idempotent_ID");
					request_.Headers.TryAddWithoutValidation("X-Idempotent-ID", ConvertToString(x_Idempotent_ID, System.Globalization.CultureInfo.InvariantCulture));
					if (x_Correlation_ID != null)
						request_.Headers.TryAddWithoutValidation("X-Correlation-ID", ConvertToString(x_Correlation_ID, System.Globalization.CultureInfo.InvariantCulture));

					// The body is serialized with Newtonsoft.Json using _settings.Value. The
					// Content-Type header is then replaced, so the server receives
					// application/json-patch+json instead of StringContent's default type.
					var content_ = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
					content_.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
					request_.Content = content_;
					request_.Method = new System.Net.Http.HttpMethod("POST");
					// The request asks for text/plain, yet a 200 body is still read through
					// ReadObjectResponseAsync into a PatientSetup.
					request_.Headers.Accept.Add(System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));
					// As in the delete call, the builder overload comes before ToString so that
					// its edits reach the URI, and the string overload follows once RequestUri is
					// set.
					PrepareRequest(client_, request_, urlBuilder_);

					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new System.Uri(url_, System.UriKind.RelativeOrAbsolute);

					PrepareRequest(client_, request_, url_);

					var response_ = await SendRequest(client_, request_, cancellationToken).ConfigureAwait(false);
					// The response is disposed in the finally block on every path. The returned
					// ApiResult holds the parsed object and the header dictionary, not the
					// response itself.
					var disposeResponse_ = true;
					try
					{
						var headers_ = System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}

						// ProcessResponse sees every response before the status is examined.
						ProcessResponse(client_, response_);

						var status_ = (int)response_.StatusCode;
						if (status_ == 200)
						{
							// On 200 the body must parse into a PatientSetup. An empty or "null"
							// body throws an untyped ApiException instead of returning a result
							// with no value.
							var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.App.Public.Model.PatientSetup>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							// The merged headers travel with the parsed setup, so callers can read
							// response headers such as correlation values.
							return new Velnelin.Cloud.Common.Public.Model.ApiResult<Velnelin.Cloud.App.Public.Model.PatientSetup>(objectResponse_.Object, headers_);
						}
						else
						if (status_ == 400)
						{
							// Error codes 400, 402, 403, 409 and 429 each parse their own error
							// type. They throw the typed exception when parsing succeeds and the
							// untyped one with the raw text when it yields null.
							var objectResponse_ = await ReadObjectResponseAsync<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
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
							// 404 carries only the raw text, or an empty string when there is no
							// content.
							var responseText_ = ( response_.Content == null ) ? System.String.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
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
							// 500 is treated like 404, with no parsing.
							var responseText_ = ( response_.Content == null ) ? System.String.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
						}
						else
						{
							// Unlisted codes, including non-200 success codes, throw here with
							// null text when there is no content.
							var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + (int)response_.StatusCode + ").", status_, responseData_, headers_, null);
						}
					}
					finally
					{
						if (disposeResponse_)
							response_.Dispose();
					}
				}
			}
			finally
			{
				// disposeClient_ remains false throughout, so this branch never disposes the
				// client.
				if (disposeClient_)
					client_.Dispose();
			}
		}
	}

	#pragma warning restore
}
