using System;
using System.Threading;

namespace Privevex.Utility
{
    /// <summary>
    /// Holds the named mutex from construction until Dispose, so that processes sharing a file
    /// (settings, backups) take turns. A mutex left by a process that died counts as taken.
    /// </summary>
    public sealed class GlobalLock : IDisposable
    {
        private Mutex _mutex;

        public GlobalLock(string mutexName, int timeoutMs)
        {
            _mutex = new Mutex(false, mutexName);
            try
            {
                if (!_mutex.WaitOne(timeoutMs))
                {
                    _mutex.Dispose();
                    _mutex = null;
                    throw new TimeoutException(string.Format("GlobalLock: Mutex {0} not acquired within {1} ms", mutexName, timeoutMs));
                }
            }
            catch (AbandonedMutexException)
            {
            }
        }

        public void Dispose()
        {
            if (_mutex == null) return;
            _mutex.ReleaseMutex();
            _mutex.Dispose();
            _mutex = null;
        }
    }
}
