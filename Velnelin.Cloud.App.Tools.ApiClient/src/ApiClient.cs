/*
 * Calls the version-information endpoint over HTTP and turns the reply into either a typed result
 * or an exception, with helpers to deserialize JSON bodies and format header values.
 * GetVersionInfoAsync builds the URL, lets the PrepareRequest hooks adjust the request, sends it
 * through SendRequest, and picks a branch by status code. A 200 reply becomes an ApiResult that
 * carries the body and the merged headers. Every other status is thrown as an ApiException, typed
 * with the error model where one is parsed. ReadResponseAsString, shared instance state, decides
 * whether bodies are buffered as text or streamed.
 */
namespace Velnelin.Cloud.App.Tools.ApiClient
{
	using System = global::System;

	public partial class VelnelinCloudAppToolsApiClient : global::Velnelin.Cloud.Common.Public.ApiClientBase, IVelnelinCloudAppToolsApiClient
	{
		/// <summary>Get version information</summary>
		/// <param name="if_None_Match">A unique identifier for the server state</param>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		public virtual async global::System.Threading.Tasks.Task<global::Velnelin.Cloud.Common.Public.Model.ApiResult<global::Velnelin.Cloud.App.Public.Model.VersionInfo>> GetVersionInfoAsync(string if_None_Match = null, global::System.Threading.CancellationToken cancellationToken = default)
		{
			var urlBuilder_ = new global::System.Text.StringBuilder();
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/{tenantid}/api/VersionInfo/GetVersionInfo");

			// The client given to InitializeHttpClient is used; without one it is created
			// synchronously with CancellationToken.None, so cancelling the call does not abort
			// client creation; only the send and body reads observe the token.
			var client_ = _httpClient ?? CreateHttpClientAsync(global::System.Threading.CancellationToken.None).Result;
			// Stays false here, so the finally block never disposes the client; its lifetime
			// belongs to whoever gave or created it.
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					// The header is sent only when a value is given. TryAddWithoutValidation
					// passes it verbatim with no format check, and ConvertToString hands a string
					// back through Convert.ToString.
					if (if_None_Match != null)
						request_.Headers.TryAddWithoutValidation("If-None-Match", ConvertToString(if_None_Match, global::System.Globalization.CultureInfo.InvariantCulture));
					request_.Method = new global::System.Net.Http.HttpMethod("GET");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

					// This overload gets the builder before it becomes a string, so any edit it
					// makes to the builder ends up in the final URI.
					PrepareRequest(client_, request_, urlBuilder_);

					var url_ = urlBuilder_.ToString();
					// RelativeOrAbsolute accepts the string whether or not BaseUrl supplied a
					// scheme and host.
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

					// Called after RequestUri is set, so this overload sees the final URL string.
					PrepareRequest(client_, request_, url_);

					var response_ = await SendRequest(client_, request_, cancellationToken).ConfigureAwait(false);
					// Never cleared, so the finally below disposes the response after every
					// branch, including the ones that throw. Nothing returned keeps a reference to
					// the response, only the parsed object and the header dictionary.
					var disposeResponse_ = true;
					try
					{
						// Response headers are copied first. Content headers then overwrite any
						// entry with the same key, so one dictionary holds both sets for the
						// result or the exception.
						var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}

						ProcessResponse(client_, response_);

						var status_ = (int)response_.StatusCode;
						// Only 200 counts as success. For example, a 204 or 201 reply goes to the
						// final else and throws.
						if (status_ == 200)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.App.Public.Model.VersionInfo>(response_, headers_, cancellationToken).ConfigureAwait(false);
							// A missing body or a JSON literal null both leave Object null. That
							// is rejected even on 200, so callers never receive a null
							// VersionInfo.
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							return new Velnelin.Cloud.Common.Public.Model.ApiResult<global::Velnelin.Cloud.App.Public.Model.VersionInfo>((global::Velnelin.Cloud.App.Public.Model.VersionInfo)objectResponse_.Object, headers_);
						}
						else
						if (status_ == 400)
						{
							// The 400 body is parsed as a validation error model and attached to a
							// generic ApiException, so callers can catch that type and read the
							// parsed errors.
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.ResourceErrorResponse<global::Velnelin.Cloud.Common.Public.Model.ModelValidationError>>("Bad Request", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 402)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus402Error>("Payment Required", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus403Forbidden>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 404)
						{
							// 404 has no error model, so the raw body text, or an empty string
							// when there is no content, goes into the exception.
							var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("Not Found", status_, responseText_, headers_, null);
						}
						else
						if (status_ == 409)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus409Conflict>("Conflict", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 429)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new Velnelin.Cloud.Common.Public.Model.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new Velnelin.Cloud.Common.Public.Model.ApiException<global::Velnelin.Cloud.Common.Public.Model.HttpStatus429TooManyRequestsError>("Too many requests", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 500)
						{
							// As with 404, a 500 reply is not parsed. Only its text is kept.
							var responseText_ = ( response_.Content == null ) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("Internal Server Error", status_, responseText_, headers_, null);
						}
						else
						{
							// Unlike the 404 and 500 branches, a missing body gives null text
							// here, not an empty string.
							var responseData_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new Velnelin.Cloud.Common.Public.Model.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseData_, headers_, null);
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
				if (disposeClient_)
					client_.Dispose();
			}
		}

		public bool ReadResponseAsString { get; set; }

		/// <summary>
		/// Pairs the deserialized body with its raw text so the error branches can put both into an
		/// exception. Text is filled only when the body was read as a string.
		/// </summary>
		protected struct ObjectResponseResult<T>
		{
			public ObjectResponseResult(T responseObject, string responseText)
			{
				this.Object = responseObject;
				this.Text = responseText;
			}

			public T Object { get; }

			public string Text { get; }
		}

		protected virtual async global::System.Threading.Tasks.Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(global::System.Net.Http.HttpResponseMessage response, global::System.Collections.Generic.IReadOnlyDictionary<string, global::System.Collections.Generic.IEnumerable<string>> headers, global::System.Threading.CancellationToken cancellationToken)
		{
			// With no response or content, default(T) comes back, which is null for reference
			// types. The callers then throw their "Response was null" exception.
			if (response == null || response.Content == null)
			{
				return new ObjectResponseResult<T>(default(T), string.Empty);
			}

			// Buffering the whole body as a string keeps the raw text for diagnostics at the cost
			// of holding it all in memory. The stream path below avoids that but returns empty
			// Text.
			if (ReadResponseAsString)
			{
				var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				try
				{
					var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, JsonSerializerSettings);
					return new ObjectResponseResult<T>(typedBody, responseText);
				}
				catch (Newtonsoft.Json.JsonException exception)
				{
					var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
					// Wraps the JSON failure with the status code and the full body text, so a
					// malformed reply can be inspected from the exception.
					throw new Velnelin.Cloud.Common.Public.Model.ApiException(message, (int)response.StatusCode, responseText, headers, exception);
				}
			}
			else
			try
			{
				using (var responseStream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
				using (var streamReader = new global::System.IO.StreamReader(responseStream))
				using (var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader))
				{
					// A serializer is built from JsonSerializerSettings on each call and reads
					// straight from the stream, so no intermediate string exists.
					var serializer = Newtonsoft.Json.JsonSerializer.Create(JsonSerializerSettings);
					var typedBody = serializer.Deserialize<T>(jsonTextReader);
					return new ObjectResponseResult<T>(typedBody, string.Empty);
				}
			}
			catch (Newtonsoft.Json.JsonException exception)
			{
				var message = "Could not deserialize the response body stream as " + typeof(T).FullName + ".";
				// The stream has already been consumed, so no body text is available for this
				// exception and an empty string is passed instead.
				throw new Velnelin.Cloud.Common.Public.Model.ApiException(message, (int)response.StatusCode, string.Empty, headers, exception);
			}
		}

		/// <summary>
		/// Formats a value for a header or query string. It uses invariant culture where the caller
		/// passes it, as GetVersionInfoAsync does.
		/// </summary>
		private string ConvertToString(object value, global::System.Globalization.CultureInfo cultureInfo)
		{
			if (value == null)
			{
				return "";
			}

			if (value is global::System.Enum)
			{
				// GetName returns null for a value with no defined member. That skips this block
				// and falls through to the general Convert.ToString at the end.
				var name = global::System.Enum.GetName(value.GetType(), value);
				if (name != null)
				{
					var field = global::System.Reflection.IntrospectionExtensions.GetTypeInfo(value.GetType()).GetDeclaredField(name);
					if (field != null)
					{
						var attribute = global::System.Reflection.CustomAttributeExtensions.GetCustomAttribute(field, typeof(global::System.Runtime.Serialization.EnumMemberAttribute))
							as global::System.Runtime.Serialization.EnumMemberAttribute;
						if (attribute != null)
						{
							// An EnumMember attribute wins. If its Value is null, the member name
							// is used.
							return attribute.Value != null ? attribute.Value : name;
						}
					}

					// Without the attribute, the numeric value is sent. For example, a member
					// defined as 2 becomes "2", not its name.
					var converted = global::System.Convert.ToString(global::System.Convert.ChangeType(value, global::System.Enum.GetUnderlyingType(value.GetType()), cultureInfo));
					return converted == null ? string.Empty : converted;
				}
			}
			else if (value is bool)
			{
				// Convert.ToString gives "True" or "False", so it is lowered to "true" or "false".
				return global::System.Convert.ToString((bool)value, cultureInfo).ToLowerInvariant();
			}
			else if (value is byte[])
			{
				return global::System.Convert.ToBase64String((byte[])value);
			}
			else if (value.GetType().IsArray)
			{
				var array = global::System.Linq.Enumerable.OfType<object>((global::System.Array)value);
				// Array elements are formatted recursively and joined with commas, so an int array
				// of 1 and 2 becomes "1,2". OfType drops null elements before the join.
				return string.Join(",", global::System.Linq.Enumerable.Select(array, o => ConvertToString(o, cultureInfo)));
			}

			var result = global::System.Convert.ToString(value, cultureInfo);
			return result == null ? "" : result;
		}
	}
	
	/// <summary>
	/// collection of actions
	/// </summary>
	public class PagedCollectionOfAction  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Public.Model.Action> 
	{

        /// <summary>
        /// Each of these subclasses closes the generic PagedCollection over one item type and adds
        /// no members. A non-generic type name is then available for that page shape.
        /// </summary>
        public PagedCollectionOfAction()
        {
        }
	}

	
	/// <summary>
	/// collection of sessions
	/// </summary>
	public class PagedCollectionOfSession  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Public.Model.Session> 
	{

        public PagedCollectionOfSession()
        {
        }
	}

	
	/// <summary>
	/// collection of patients setup
	/// </summary>
	public class PagedCollectionOfPatientSetup  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Public.Model.PatientSetup> 
	{

        public PagedCollectionOfPatientSetup()
        {
        }
	}

	
	/// <summary>
	/// collection of patients metadata
	/// </summary>
	public class PagedCollectionOfPatientMetadata  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Public.Model.PatientMetadata> 
	{

        public PagedCollectionOfPatientMetadata()
        {
        }
	}

	
	/// <summary>
	/// collection of CompleteUserAccount
	/// </summary>
	public class PagedCollectionOfCompleteUserAccount  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Tools.Public.Model.CompleteUserAccount> 
	{

        /// <summary>
        /// Unlike its siblings, this item type comes from the Tools model namespace, not the App
        /// one.
        /// </summary>
        public PagedCollectionOfCompleteUserAccount()
        {
        }
	}

	
	/// <summary>
	/// collection of patients identification
	/// </summary>
	public class PagedCollectionOfPatientIdentification  : global::Velnelin.Cloud.Common.Public.Model.PagedCollection<Velnelin.Cloud.App.Public.Model.PatientIdentification> 
	{

        public PagedCollectionOfPatientIdentification()
        {
        }
	}
}
