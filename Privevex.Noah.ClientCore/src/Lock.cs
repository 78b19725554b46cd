using System.Threading;

namespace Privevex.Noah.ClientCore
{
	/// <summary>
	/// The client's data lock (Lock.dl): one reader/writer lock over the client's state, so that a
	/// resume, a ping and other work on that state do not overlap. Callers name their client
	/// instance and a log prefix; the holder is named in the log when a caller times out.
	/// </summary>
	public class Lock
	{
		public static readonly Lock dl = new Lock();

		private readonly ReaderWriterLockSlim rwLock = new ReaderWriterLockSlim();
		private int writeOwner;

		/// <param name="writeLock">1 when the write lock was taken, 0 when the timeout ran out; hand it to ExitWriteLock.</param>
		/// <param name="timeoutMs">-1 waits without end.</param>
		/// <param name="logger">the log to write to; null for log4net.l.log.</param>
		public void EnterWriteLock(int instanceId, string logPrefix, out int writeLock, int timeoutMs, log4net.ILog logger)
		{
			log4net.ILog log = logger ?? log4net.l.log;
			if (rwLock.TryEnterWriteLock(timeoutMs))
			{
				writeOwner = instanceId;
				writeLock = 1;
				if (log.IsDebugEnabled) log.DebugFormat("{0} EnterWriteLock instance:{1}", logPrefix, instanceId);
			}
			else
			{
				writeLock = 0;
				log.ErrorFormat("{0} EnterWriteLock instance:{1} timed out after {2} ms, held by instance:{3}", logPrefix, instanceId, timeoutMs, writeOwner);
			}
		}

		public void ExitWriteLock(int instanceId, string logPrefix, int writeLock)
		{
			if (writeLock == 0)
				return;

			if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("{0} ExitWriteLock instance:{1}", logPrefix, instanceId);
			writeOwner = 0;
			rwLock.ExitWriteLock();
		}
	}
}
