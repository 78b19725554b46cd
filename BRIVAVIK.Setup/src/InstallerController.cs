/*
 * Runs the installation on a BackgroundWorker and turns the installer's status events into a list
 * of InstallationTask entries, one per component. Status events are passed through ReportProgress,
 * so the task list is updated and "Tasks" is raised on the thread that called RunInstall. When the
 * work ends, the install's success flag decides CanLaunchLicenseUpgrade, and
 * "InstallationFinished" is raised before "CanLaunchLicenseUpgrade". In design mode no worker is
 * built, so RunInstall, RunLicenseMigrator and Dispose need a normal run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using BRIVAVIK.Setup.Properties;
using BRIVAVIK.Installer;
using EVDERIA.Common.Models;

namespace BRIVAVIK.Setup {
    public class InstallerController : INotifyPropertyChanged, IDisposable {
        private List<InstallationTask> _tasks = new List<InstallationTask>();
        public List<InstallationTask> Tasks {
            get { return _tasks; }
            private set { _tasks = value; }
        }
        private static volatile InstallerController _instance = null;
        private static object _syncRoot = new Object();
        private BackgroundWorker _bw;
        private BRIVAVIK.Installer.Worker _installerWorker;

        public bool InstallationFinished { get; private set; }

        #region ctors
        /// <summary>
        /// Takes the lock on every read and creates the shared instance on first use. The
        /// constructor is public, so separately built instances do not share this one's tasks.
        /// </summary>
        public static InstallerController Instance {
            get {
                lock (_syncRoot)
                {
                    if (_instance == null)
                        _instance = new InstallerController();
                }

                return _instance;
            }
        }

        public InstallerController() {
            InstallationFinished = false;
            CanLaunchLicenseUpgrade = false;

            // In a constructor _installerWorker is still null, so in practice only design mode
            // skips this setup.
            if (_installerWorker == null && !UI.IsDesignMode) {

                _installerWorker = new BRIVAVIK.Installer.Worker(Settings.Default.CurrentNoah4Version);

                _bw = new BackgroundWorker();
                _bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                _bw.WorkerReportsProgress = true;
                _bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                _bw.WorkerSupportsCancellation = false;

                _installerWorker.StatusChanged += new EventHandler<BRIVAVIKInstallerEventArgs>(InstallerWorker_StatusChanged);	
            }
        }
        #endregion

        public string TasksToString() {
            string descriptions = "";

            Tasks.ToList().ForEach(t=>{
                descriptions += t.ToString() + "\n";
            });
            return descriptions;
        }

        public bool CanLaunchLicenseUpgrade { get; set; }

        #region Methods
        /// <summary>
        /// The first event for a component creates its task, and later events update it. For
        /// example, events for A running, B running and then A complete leave two tasks, with A
        /// COMPLETE.
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            BRIVAVIK.Installer.BRIVAVIKInstallerEventArgs args = (BRIVAVIK.Installer.BRIVAVIKInstallerEventArgs)e.UserState;

            InstallationTask t = _tasks.Where(t2 => t2.Component == args.Component).FirstOrDefault();
            if (t == null) {
                t = new InstallationTask();
                t.Component = args.Component;
                _tasks.Add(t);
            }

            t.Description = args.StatusMessage;
            // An error outranks isComplete. Otherwise Error is reset to "", so a later clean event
            // clears an earlier error.
            if (args.Error != null) {
                t.Status = InstallationTaskStatus.ERROR;
                t.Error = args.Error.Message;
            } else {
                t.Status = args.isComplete ? InstallationTaskStatus.COMPLETE : InstallationTaskStatus.RUNNING;
                t.Error = "";
            }

            OnPropertyChanged("Tasks");
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is already busy.
        /// </summary>
        public void RunInstall() {
            _bw.RunWorkerAsync();            
        }

        public bool RunLicenseMigrator() {
            // Short-circuits, so the migrator is never started unless the install succeeded.
            return CanLaunchLicenseUpgrade && _installerWorker.MigrateLicense();
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                MessageBox.Show(e.Error.Message);
            }

            // e.Result is read only when Error is null, because reading Result after a failed
            // DoWork throws.
            CanLaunchLicenseUpgrade = e.Error == null && ((bool)e.Result);
            InstallationFinished = true;

            this.OnPropertyChanged("InstallationFinished");
            this.OnPropertyChanged("CanLaunchLicenseUpgrade");
        }

        /// <summary>
        /// Runs on a pool thread. An exception from DoInstall ends up in the completion's e.Error
        /// instead of Result.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e) {

            bool success;
            _installerWorker.DoInstall(out success);
            
            e.Result = success;
        }

        void InstallerWorker_StatusChanged(object sender, BRIVAVIKInstallerEventArgs e) {
            // Called on whatever thread the installer raises the event. ReportProgress carries the
            // args as UserState, with a percentage of 0.
            _bw.ReportProgress(0, e);
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion



        /// <summary>
        /// Only the BackgroundWorker is released, and it is null in design mode.
        /// </summary>
        public void Dispose() {
            _bw.Dispose();
        }
    }
}
