// Stand-in for the Noah SDK's NOAHErrorLib (the SDK is not served by any registry): the database
// error that the LiteDB store (BRIVAVIK.MDB.DbLayer) raises.
using System;

namespace NOAHErrorLib
{
    public enum NOAHErrorType
    {
        DatabaseOperationFailed
    }

    public class NoahDatabaseException : Exception
    {
        public NoahDatabaseException(Exception inner, NOAHErrorType type)
            : base(type + ": " + inner.Message, inner)
        {
        }
    }
}
