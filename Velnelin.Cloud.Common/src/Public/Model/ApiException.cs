using System;
using System.Collections.Generic;

namespace Velnelin.Cloud.Common.Public.Model
{
    /// <summary>
    /// A reply with an error status, or one that could not be read.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, Exception innerException)
            : base(message + " (HTTP " + statusCode + ")", innerException)
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }

    /// <summary>
    /// An error reply whose body was read as <typeparamref name="TResult"/>.
    /// </summary>
    public class ApiException<TResult> : ApiException
    {
        public ApiException(string message, int statusCode, string response, IReadOnlyDictionary<string, IEnumerable<string>> headers, TResult result, Exception innerException)
            : base(message, statusCode, response, headers, innerException)
        {
            Result = result;
        }

        public TResult Result { get; }
    }
}
