using System;
using System.IO;

namespace App.Licensing
{
    /// <summary>
    /// The readers of the add-on's embedded resource stores. The stores hold hidden values (return
    /// codes, flags, counts and texts, under encoded resource names); they are not in this build,
    /// and this build decodes none of them. Each reader says so when asked, so whatever needs a
    /// hidden value fails there, with that message.
    /// </summary>
    internal partial class BasicResourceStore
    {
        internal static Exception NotInBuild(string kind, int offset)
        {
            return new InvalidOperationException(String.Format(
                "hidden resource {0} {1} is not in this build", kind, offset));
        }

        internal static int GetInt32(int offset)
        {
            throw NotInBuild("value", offset);
        }

        internal static long GetInt64(int offset)
        {
            throw NotInBuild("value", offset);
        }

        internal static ulong GetUInt64(int offset)
        {
            throw NotInBuild("value", offset);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal partial class BasicResourceIndex
    {
        internal static string GetString(int offset)
        {
            throw BasicResourceStore.NotInBuild("string", offset);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal partial class StreamBuffers
    {
        /// <summary>
        /// Reads the embedded resource of a store. No store is in this build, so the stream is null
        /// and so is the result; a stream that is there is not read, as its data is hidden.
        /// </summary>
        internal static byte[] ReadAll(long key, Stream stream)
        {
            if (stream == null)
                return null;

            throw new NotSupportedException("embedded resource data is hidden and not read by this build");
        }
    }
}
