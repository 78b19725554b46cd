using System.Collections.Generic;

namespace Velnelin.Cloud.Common.Public.Model
{
    /// <summary>
    /// The body of a successful reply together with its headers (such as the ETag).
    /// </summary>
    public class ApiResult<T>
    {
        public ApiResult(T result, IReadOnlyDictionary<string, IEnumerable<string>> headers)
        {
            Result = result;
            Headers = headers;
        }

        public T Result { get; }

        public IReadOnlyDictionary<string, IEnumerable<string>> Headers { get; }
    }
}
