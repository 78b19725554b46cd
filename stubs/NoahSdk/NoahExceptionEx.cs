// Stand-in for the Noah SDK's NoahDataInterfaces.NoahExceptionEx (the SDK is not served by any registry):
// only the members this code base calls.
using System;

namespace NoahDataInterfaces
{
    public enum NoahExceptionType
    {
        IllegalToken,
        MissingToken
    }

    public class NoahExceptionEx : Exception
    {
        public NoahExceptionEx(NoahExceptionType type, string message)
            : base(message)
        {
        }
    }
}
