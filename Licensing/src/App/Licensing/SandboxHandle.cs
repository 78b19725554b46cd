using System.Threading;

namespace App.Licensing
{
    /// <summary>
    /// A script run in a child interpreter: the caller's cookie, the id of the interpreter that
    /// started it, and the event it signals when it ends.
    /// </summary>
    internal sealed class SandboxHandle
    {
        public SandboxHandle(
            string host,                    /* in */
            long id,                        /* in */
            EventWaitHandle endWaitHandle   /* in */
            )
        {
            Host = host;
            Id = id;
            EndWaitHandle = endWaitHandle;
        }

        public string Host { get; private set; }
        public long Id { get; private set; }
        public EventWaitHandle EndWaitHandle { get; private set; }
    }
}
