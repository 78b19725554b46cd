using System.Collections.Generic;

namespace Velnelin.Cloud.Common.Public.Model
{
    /// <summary>
    /// Body of a 400 (and 412) reply: what was wrong with the resource, field by field.
    /// </summary>
    public class ResourceErrorResponse<T>
    {
        public string Message { get; set; }

        public List<T> Errors { get; set; }
    }

    public class ModelValidationError
    {
        public string Field { get; set; }

        public string Message { get; set; }
    }

    public class HttpStatus402Error
    {
    }

    public class HttpStatus403Forbidden
    {
        public string Message { get; set; }
    }

    public class HttpStatus409Conflict
    {
        public string Message { get; set; }
    }

    public class HttpStatus429TooManyRequestsError
    {
    }
}
