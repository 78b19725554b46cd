using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using EVDERIA.Common;

namespace BRIVAVIK.Sync
{
    /// <summary>
    /// The Windows service BRIVAVIK.SyncService: from its start on, empties the sync working folder once a
    /// minute through SyncWorker, on the NumberOfThreads of its app.config.
    /// </summary>
    public class SyncService : ServiceBase
    {
        public const string SyncServiceName = "BRIVAVIK.SyncService";
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(1);

        private readonly SyncWorker _worker = new SyncWorker(false);
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);
        private Thread _thread;

        public SyncService()
        {
            ServiceName = SyncServiceName;
        }

        static void Main()
        {
            ServiceBase.Run(new SyncService());
        }

        protected override void OnStart(string[] args)
        {
            _thread = new Thread(() =>
            {
                do
                {
                    Synchronize();
                }
                while (!_stop.WaitOne(Interval));
            });
            _thread.Start();
        }

        protected override void OnStop()
        {
            // The pass under way ends first.
            _stop.Set();
            _thread.Join();
        }

        /// <summary>
        /// One pass over the working folder. A pass that ends early (a proxy that refuses the credentials)
        /// is logged, and the next pass tries again.
        /// </summary>
        public void Synchronize()
        {
            try
            {
                _worker.Sincronize(true);
            }
            catch (Exception ex)
            {
                new Log(Path.Combine(Config.LogsFolderFullPath, "Brivavik.SyncSvc.log")).Write("Synchronization failed.", ex);
            }
        }
    }
}
