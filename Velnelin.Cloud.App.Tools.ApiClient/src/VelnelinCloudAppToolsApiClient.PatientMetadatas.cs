/*
 * Two GET calls fetch patient metadata for a patient identified by an integer legacy ID. One
 * returns a page filtered by context. The other returns a single entry selected by module ID,
 * context and name. Both follow the same sequence: validate the string arguments, build an escaped
 * URL, attach optional If-None-Match and Accept headers, and pass the request through the two
 * PrepareRequest hooks. Each call then sends the request, merges the response and content headers,
 * and calls ProcessResponse. The status code then decides between returning an ApiResult and
 * throwing an ApiException. Both reuse `_httpClient` when it is set, and neither disposes the
 * client or outlives its response.
 */
namespace Velnelin.Cloud.App.Tools.ApiClient
{
	using System = global::System;

	public partial class VelnelinCloudAppToolsApiClient : global::Velnelin.Cloud.Common.Public.ApiClientBase, IVelnelinCloudAppToolsApiClient
	{
		/// <summary>
		/// Gets one page of a patient's metadata, filtered to a certain context
		/// </summary>
		/// <param name="legacyId">ID of the Patient to retrieve the metadatas for</param>
		/// <param name="context">The context to limit the result with</param>
		/// <param name="skip">The number of records to skip</param>
		/// <param name="take">The number of records to return</param>
		/// <param name="if_None_Match">Gets or sets the ETag header with the specified value(s) for conditionally controlling requests</param>
		/// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
		/// <returns>Success</returns>
		/// <exception cref="global::Velnelin.Cloud.Common.Public.Model.ApiException">A server side error occurred.</exception>
		public virtual async System.Threading.Tasks.Task<global::Velnelin.Cloud.Common.Public.Model.ApiResult<PagedCollectionOfPatientMetadata>> PatientMetadatasLegacyGetPagedByContextAsync(int legacyId, string context, int skip, int take, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			// Only the string route value needs a null check, because legacyId, skip and take are
			// ints and if_None_Match is optional. A null context would otherwise fail later inside
			// ConvertToString or EscapeDataString, with a less direct error.
			if (context == null)
				throw new System.ArgumentNullException("context");
			
			var urlBuilder_ = new System.Text.StringBuilder();
			// A trailing slash on BaseUrl is trimmed so the template's leading slash does not
			// double up. With BaseUrl "X/", the text becomes "X/{tenantid}/api/...". When BaseUrl
			// is null, the path starts at "/{tenantid}" and is relative. The {tenantid}
			// placeholder is not replaced in this method.
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/Patients/legacy/{legacyId}/Metadata/bycontext/{context}?");
			// Each route value is formatted with the invariant culture and then escaped as a data
			// string. A context of "a/b" becomes "a%2Fb" and "a b" becomes "a%20b", so the value
			// stays within one path segment.
			urlBuilder_.Replace("{legacyId}", System.Uri.EscapeDataString(ConvertToString(legacyId, System.Globalization.CultureInfo.InvariantCulture)));
			urlBuilder_.Replace("{context}", System.Uri.EscapeDataString(ConvertToString(context, System.Globalization.CultureInfo.InvariantCulture)));
			// skip and take are not range-checked here, so any int, including a negative one, goes
			// into the query as is. Each pair is written with a trailing "&" so that the next pair
			// can follow directly.
			urlBuilder_.Append(System.Uri.EscapeDataString("skip") + "=").Append(System.Uri.EscapeDataString(ConvertToString(skip, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
			urlBuilder_.Append(System.Uri.EscapeDataString("take") + "=").Append(System.Uri.EscapeDataString(ConvertToString(take, System.Globalization.CultureInfo.InvariantCulture))).Append("&");
			// Drops the last "&". For legacyId 42, context "c", skip 0 and take 20, the tail
			// becomes ".../legacy/42/Metadata/bycontext/c?skip=0&take=20".
			urlBuilder_.Length--;
			
			// Without a shared `_httpClient`, the client comes from CreateHttpClientAsync and is
			// waited on synchronously. That call uses CancellationToken.None, so the caller's
			// token does not cover this step.
			var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
			// disposeClient_ is never set to true in this method. The finally block below
			// therefore never disposes the client, whether it was shared or created.
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					// The header is added only when a value is given. TryAddWithoutValidation
					// passes the text through without checking its ETag format.
					if (if_None_Match != null)
						request_.Headers.TryAddWithoutValidation("If-None-Match", ConvertToString(if_None_Match, System.Globalization.CultureInfo.InvariantCulture));
					request_.Method = new global::System.Net.Http.HttpMethod("GET");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));
					
					// The first hook receives the StringBuilder before the URL string is taken, so
					// any edit it makes to the builder ends up in the request URI. The second hook
					// runs after RequestUri is set and receives the final string.
					PrepareRequest(client_, request_, urlBuilder_);
					
					var url_ = urlBuilder_.ToString();
					// RelativeOrAbsolute lets a URL without a scheme, such as one built from a
					// null BaseUrl, become a relative Uri instead of throwing.
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
					
					PrepareRequest(client_, request_, url_);
					
					// The caller's cancellationToken covers sending the request and, below,
					// reading typed response bodies.
					var response_ = await SendRequest(client_, request_, cancellationToken).ConfigureAwait(false);
					// disposeResponse_ stays true on every path, so the response is disposed in
					// the finally block after a return or a throw.
					var disposeResponse_ = true;
					try
					{
						// Response headers are copied first. Content headers are then written by
						// key, so a content header with the same key replaces the response
						// header's value.
						var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}
						
						// ProcessResponse runs before the status code is read, for both successful
						// and failed responses.
						ProcessResponse(client_, response_);
						
						var status_ = (int)response_.StatusCode;
						// Only 200 returns a value. Every other status, including other 2xx codes,
						// ends in an exception.
						if (status_ == 200)
						{
							var objectResponse_ = await ReadObjectResponseAsync<PagedCollectionOfPatientMetadata>(response_, headers_, cancellationToken).ConfigureAwait(false);
							// A 200 whose body deserializes to null is treated as an error. The
							// exception carries the raw text and headers.
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							// The result is built from the object read before the response is
							// disposed in the finally block.
							return new global::Velnelin.Cloud.Common.Public.Model.ApiResult<PagedCollectionOfPatientMetadata>(objectResponse_.Object, headers_);
						}
						else
						if (status_ == 400)
						{
							// For 400, 402, 403, 409 and 429, the body is read as a
							// status-specific error model and thrown as ApiException of that type.
							// A null model falls back to the untyped ApiException with the raw
							// text.
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 402)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>("Payment Required", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 404)
						{
							// 404 and 500 are not deserialized. The raw body text is used, or an
							// empty string when there is no content.
							var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
						}
						else
						if (status_ == 409)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>("Conflict", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 429)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>("Too many requests", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 500)
						{
							var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
						}
						else
						{
							// Any unlisted status uses null rather than an empty string when there
							// is no content. The code is included in the message, for example
							// "(502)".
							var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
						}
					}
					finally
					{
						// Runs after the return or any of the throws above, so the response is
						// released on every path.
						if (disposeResponse_)
							response_.Dispose();
					}
				}
			}
			finally
			{
				// This condition is always false here, as disposeClient_ is never changed from
				// false.
				if (disposeClient_)
					client_.Dispose();
			}
		}

		/// <summary>
		/// Gets Metadata for a certain patient by id, module id, context and name
		/// </summary>
		/// <param name="legacyId">ID of the Patient to retrieve the metadata for</param>
		/// <param name="moduleId">The id of the app that the current metadata belongs to</param>
		/// <param name="context">The context in which the metadata is available</param>
		/// <param name="name">The name of the metadata</param>
		/// <param name="if_None_Match">Gets or sets the ETag header with the specified value(s) for conditionally controlling requests</param>
		/// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
		/// <returns>Success</returns>
		/// <exception cref="global::Velnelin.Cloud.Common.Public.Model.ApiException">A server side error occurred.</exception>
		public virtual async System.Threading.Tasks.Task<global::Velnelin.Cloud.Common.Public.Model.ApiResult<global::Velnelin.Cloud.App.Public.Model.PatientMetadata>> PatientMetadatasLegacyGetByContextAndNameAsync(int legacyId, int moduleId, string context, string name, string if_None_Match = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			// Both string route values are checked before any URL work. Passing a null context or
			// name throws ArgumentNullException naming that argument.
			if (context == null)
				throw new System.ArgumentNullException("context");
			
			if (name == null)
				throw new System.ArgumentNullException("name");
			
			var urlBuilder_ = new System.Text.StringBuilder();
			// Unlike the paged call, this template has no query string, so there is no "?" to add
			// and no trailing "&" to trim.
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/Patients/legacy/{legacyId}/Metadata/bycontextandname/{moduleId}/{context}/{name}");
			urlBuilder_.Replace("{legacyId}", System.Uri.EscapeDataString(ConvertToString(legacyId, System.Globalization.CultureInfo.InvariantCulture)));
			urlBuilder_.Replace("{moduleId}", System.Uri.EscapeDataString(ConvertToString(moduleId, System.Globalization.CultureInfo.InvariantCulture)));
			urlBuilder_.Replace("{context}", System.Uri.EscapeDataString(ConvertToString(context, System.Globalization.CultureInfo.InvariantCulture)));
			// The name is escaped like the other route values. A name of "x/y" is sent as "x%2Fy"
			// inside the {name} segment, so it is not split into two segments.
			urlBuilder_.Replace("{name}", System.Uri.EscapeDataString(ConvertToString(name, System.Globalization.CultureInfo.InvariantCulture)));
			
			// The client is chosen the same way as in the paged call. It is not disposed here,
			// because disposeClient_ stays false.
			var client_ = _httpClient ?? CreateHttpClientAsync(System.Threading.CancellationToken.None).Result;
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					if (if_None_Match != null)
						request_.Headers.TryAddWithoutValidation("If-None-Match", ConvertToString(if_None_Match, System.Globalization.CultureInfo.InvariantCulture));
					request_.Method = new global::System.Net.Http.HttpMethod("GET");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));
					
					// The hook order matches the paged call: builder first, then the final string
					// after RequestUri is set.
					PrepareRequest(client_, request_, urlBuilder_);
					
					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);
					
					PrepareRequest(client_, request_, url_);
					
					var response_ = await SendRequest(client_, request_, cancellationToken).ConfigureAwait(false);
					var disposeResponse_ = true;
					try
					{
						// Merged headers are attached to both the returned ApiResult and every
						// thrown ApiException.
						var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}
						
						ProcessResponse(client_, response_);
						
						var status_ = (int)response_.StatusCode;
						if (status_ == 200)
						{
							// On 200, the body is read as a single PatientMetadata. A null result
							// is rejected in the same way as in the paged call.
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.App.Public.Model.PatientMetadata>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							return new global::Velnelin.Cloud.Common.Public.Model.ApiResult<global::Velnelin.Cloud.App.Public.Model.PatientMetadata>(objectResponse_.Object, headers_);
						}
						else
						if (status_ == 400)
						{
							// Error bodies for 400, 402, 403, 409 and 429 use the same model types
							// and messages as the paged call.
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 402)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>("Payment Required", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 404)
						{
							// A 404 is thrown as an untyped ApiException with the raw body, or an
							// empty string when there is no content.
							var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
						}
						else
						if (status_ == 409)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>("Conflict", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 429)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>("Too many requests", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 500)
						{
							var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
						}
						else
						{
							// Unlisted statuses carry null text when the content is missing,
							// unlike the empty string used for 404 and 500.
							var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
						}
					}
					finally
					{
						// As in the paged call, the response is always disposed once the status
						// branch has returned or thrown.
						if (disposeResponse_)
							response_.Dispose();
					}
				}
			}
			finally
			{
				// Never true in this method, so the client outlives the call.
				if (disposeClient_)
					client_.Dispose();
			}
		}
	}
}
