using System;
using System.Threading;

namespace EVDERIA.Common
{
    /// <summary>
    /// The machine-wide mutex that guards the sync service's working and backup files. Dispose releases
    /// it when a WaitOne obtained it.
    /// </summary>
    public class SyncSvcFilesMutex : IDisposable
    {
        private const string MUTEX_NAME = @"Global\EVDERIA.SyncSvcFiles";
        private readonly Mutex _mutex = new Mutex(false, MUTEX_NAME);
        private bool _owned = false;

        public bool WaitOne(int millisecondsTimeout)
        {
            if (!_owned)
                _owned = _mutex.WaitOne(millisecondsTimeout);
            return _owned;
        }

        public void Dispose()
        {
            if (_owned)
                _mutex.ReleaseMutex();
            _owned = false;
            _mutex.Dispose();
        }
    }
}
