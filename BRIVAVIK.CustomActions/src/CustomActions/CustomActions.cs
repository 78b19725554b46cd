/*
 * Hooks the installer's lifecycle events to prepare, repair and tear down the application's
 * environment during setup. The constructor wires handlers for BeforeInstall, AfterInstall,
 * AfterRollback, BeforeUninstall and AfterUninstall. Each handler logs its name and the context
 * parameters, then stops or starts Windows services, edits shared XML settings under the common
 * application data folder, copies files out of the InstallDir parameter, or launches external
 * programs. Most steps catch their own exceptions and log a warning, so one failing step lets the
 * later steps and the installation continue. Install stops services, edits settings, configures
 * and restarts them; uninstall stops services, optionally restores backed-up files, then restarts
 * them.
 */
using EVDERIA.Common;
using Microsoft.Win32;
using BRIVAVIK.Installer.Common;
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Xml;
using EventLog = System.Diagnostics.EventLog;

namespace BRIVAVIK.CustomActions {
    /// <summary>
    /// RunInstaller(true) makes the installer tooling create and run this class when the assembly
    /// is installed or uninstalled.
    /// </summary>
    [RunInstaller (true)]
    public class CustomActions : System.Configuration.Install.Installer {
        /// <summary>
        /// Serves as both the event source and the log name: CreateLog registers a source with this
        /// name inside a log of the same name, and every static WriteEntry call below writes
        /// through it.
        /// </summary>
        private const string EVENTLOG_NAME = "BRIVAVIK4";

        private System.ComponentModel.IContainer components;

        public string DLLVersion { get { Assembly asm = Assembly.GetExecutingAssembly (); return string.Format ("{0}", asm.GetName ().Version.ToString ()); } }

        private string ProgramFilesFolder {
            get {
                // On 32-bit Windows the ProgramFilesX86 lookup returns an empty string, so the
                // plain ProgramFiles folder is used instead.
                string folder = Environment.GetFolderPath (Environment.SpecialFolder.ProgramFilesX86);
                if (string.IsNullOrEmpty (folder))
                    folder = Environment.GetFolderPath (Environment.SpecialFolder.ProgramFiles);

                return folder;
            }
        }

        /// <summary>
        /// The same folder that ModifyBusinessSettingsXML and RestoreNoahFiles build themselves;
        /// they differ only in letter case, which Windows paths ignore.
        /// </summary>
        private string NoahAppDataFolder { get { return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), @"Privevex\noah"); } }

        public CustomActions () {
            // Handlers are wired before anything is logged so the events are hooked even if
            // logging fails.
            InitializeComponent ();
            try {
                // The empty catch keeps construction from failing when the event source does not
                // exist yet, which is the case before CreateLog has run in BeforeInstall.
                EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions Started - " + this.DLLVersion, EventLogEntryType.Information); //Using Custom Event Log for Custom Actions.
            } catch { }
        }

        #region NOAH METHODS

        private void RegisterNoah4AsPreferred () {
            // Runs the executable with the "register" argument through LaunchProces, which waits
            // for it; a nonzero exit or a start failure arrives here as an exception and is logged
            // through the EVDERIA helper instead of aborting setup.
            string strBRIVAVIKExePath = Path.Combine (Path.Combine (this.ProgramFilesFolder, @"Ixdavia\Ixdavia NOAH Sync 4"), "ValvaVex.BusinessSystem.exe");
            try {
                LaunchProces (strBRIVAVIKExePath, "register", false);
                EventLog.WriteEntry (EVENTLOG_NAME, "BRIVAVIK4  Registered As Preferred.", EventLogEntryType.Information);
            } catch (Exception ex) {
                EVDERIA.Common.EventLog.WriteEntry ("Error on RegisterNoah4AsPreferred.\n" + strBRIVAVIKExePath, ex);
            }
        }

        /// <summary>
        /// Runs external application and forwards errors.
        /// </summary>
        /// <param name="ExeName">Application name</param>
        /// <param name="arguments">Application arguments</param>
        /// <param name="hiddenWindow">Show application here or hide it</param>
        private void LaunchProces (string ExeName, string arguments, bool hiddenWindow) {
            ProcessStartInfo psi = new ProcessStartInfo ();
            psi.Arguments = arguments;
            psi.FileName = ExeName;
            // Standard error can only be redirected when UseShellExecute is false, and
            // CreateNoWindow then keeps a console window from appearing whatever WindowStyle says.
            psi.RedirectStandardError = true;
            psi.UseShellExecute = false;
            if (hiddenWindow)
                psi.WindowStyle = ProcessWindowStyle.Hidden;
            else
                psi.WindowStyle = ProcessWindowStyle.Normal;
            psi.CreateNoWindow = true;

            try {
                using (Process p = Process.Start (psi)) {
                    // Standard error is read to the end before WaitForExit; waiting first could
                    // block forever if the child fills the error pipe.
                    string stdErr = p.StandardError.ReadToEnd ();
                    p.WaitForExit ();
                    if (p.ExitCode != 0) {
                        // Any nonzero exit code becomes an OperationCanceledException carrying the
                        // code and the captured error text.
                        throw new OperationCanceledException ("Process cancelled or finished with errors " + p.ExitCode + ".\n" + stdErr);
                    }
                }
            } catch (Win32Exception ex) {
                // Process.Start raises Win32Exception when the executable cannot be started, for
                // instance when the file is missing; it is rethrown as the same exception type
                // used for bad exit codes, with the original kept as inner exception.
                throw new OperationCanceledException ("Process cancelled by user", ex);
            }
        }

        /// <summary>
        /// Sets up our server profile as the default localhost settings.
        /// </summary>
        private void SetupServerSettings () {
            string strServerSettingsXMLPath = Path.Combine (this.NoahAppDataFolder, "ServerSettings.xml");
            try {
                // The XML edits swallow their own errors, so the database layer step below still
                // runs when the settings files are missing or malformed.
                ModifyBusinessSettingsXML ();

                // Create and configure dblayer via NoahConfig.

                string installDir = Context.Parameters["InstallDir"];
                string strNoah4ConfigExePath = Path.Combine (Path.Combine (this.ProgramFilesFolder, @"PRIVEVEX\Noah 4"), "NoahConfig.exe");
                // Collapses doubled backslashes, e.g. an InstallDir of C:\App\\ gives
                // C:\App\BRIVAVIK.MDB.DbLayer.dll rather than C:\App\\BRIVAVIK.MDB.DbLayer.dll.
                string strDblayer = Path.Combine (installDir, "BRIVAVIK.MDB.DbLayer.dll").Replace (@"\\", @"\");
                EventLog.WriteEntry (EVENTLOG_NAME, string.Format ("setting dblayer.\n{0}\n{1} ", strNoah4ConfigExePath, string.Format ("-dbif=\"{0}\"", strDblayer)));
                using (Process p = new Process ()) {
                    // The DLL path is quoted inside the -dbif argument so paths with spaces reach
                    // the configuration tool as one value.
                    p.StartInfo = new ProcessStartInfo {
                        FileName = strNoah4ConfigExePath,
                        Arguments = string.Format ("-dbif=\"{0}\"", strDblayer),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = false
                    };
                    // Start returns as soon as the tool is launched; the method neither waits nor
                    // reads the exit code, so the next log line records the launch only.
                    p.Start ();
                    EventLog.WriteEntry (EVENTLOG_NAME, "DB layer set up.", EventLogEntryType.Information);
                }
            } catch (Exception e) {
                // A missing InstallDir parameter makes Path.Combine throw, and that ends up here
                // as a warning.
                EventLog.WriteEntry (EVENTLOG_NAME, "Error on SetupServerSettings. " + e.Message, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Removes the server profiles from the business settings and sets localhost as server name in the client settings.
        /// </summary>
        private static void ModifyBusinessSettingsXML () {
            try {
                string businessSettingsXMLPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), @"Privevex\Noah\BusinessSystemSettings.xml");
                XmlDocument businessSettingsXMLDoc = new XmlDocument ();
                businessSettingsXMLDoc.Load (businessSettingsXMLPath);
                // Finds the first ServerProfiles element at any depth and detaches it from the
                // first Settings element; the file is saved only when a profile node was found.
                XmlNode businessSystemsNode = businessSettingsXMLDoc.SelectSingleNode ("//ServerProfiles");
                if (businessSystemsNode != null) {
                    XmlNode parent = businessSettingsXMLDoc.SelectSingleNode ("//Settings");
                    parent.RemoveChild (businessSystemsNode);
                    businessSettingsXMLDoc.Save (businessSettingsXMLPath);
                    EventLog.WriteEntry (EVENTLOG_NAME, "BusinessSettings.XML profiles cleaned up.", EventLogEntryType.Information);
                }

                // ClientSettings.xml
                string clientSettingsXMLPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData), @"Privevex\Noah\ClientSettings.xml");
                // Reuses the same XmlDocument; Load discards the business settings content and
                // replaces it with the client settings file.
                businessSettingsXMLDoc.Load (clientSettingsXMLPath);
                // The C# escapes produce single backslashes, so the XPath matches an item whose
                // key/string text is the literal registry-style path ending in ServerName.
                XmlNode serverNameNode = businessSettingsXMLDoc.SelectSingleNode ("//item[key/string='NOAH\\Version-4.0\\ServerCommunication\\ServerName']");
                if (serverNameNode != null) {
                    XmlNode value = serverNameNode.SelectSingleNode ("value/DataItem/Data");
                    if (value != null) {
                        value.InnerText = "localhost";
                    }
                }
                // The client file is written back even when no matching item was found, leaving
                // its content unchanged in that case.
                businessSettingsXMLDoc.Save (clientSettingsXMLPath);
                EventLog.WriteEntry (EVENTLOG_NAME, "ClientSettings.XML localhost set up.", EventLogEntryType.Information);
            } catch (Exception ex) {
                // Both files share one try, so a failure loading the business settings also skips
                // the client settings edit.
                EVDERIA.Common.EventLog.WriteEntry ("Error trying to Modify xml settings files. Installation continues anyway.", ex);
            }
        }
        #endregion

        /// <summary>
        /// Prepare technical config file.
        /// </summary>
        private void PrepareConfigFile () {
            EventLog.WriteEntry (EVENTLOG_NAME, "PrepareConfigFile", EventLogEntryType.Information);
            // Context.Parameters is a StringDictionary, so this lookup ignores key case.
            string installDir = Context.Parameters["InstallDir"];
            // Prepares final configuration file that will be used by the voucher synchronizer.
            EventLog.WriteEntry (EVENTLOG_NAME, "Looking for configuration file " + Config.ConfigFilePath, EventLogEntryType.Information);
            // An existing configuration file is kept as is; only a missing one is created from the
            // defaults template.
            if (!File.Exists (Config.ConfigFilePath)) {
                // Derives the template name from the target file name, e.g. Sync.exe.config
                // becomes sync.exe_Defaults.config, looked up in InstallDir; the name is
                // lowercased first so the replace matches ".config" in any case.
                string defaultsConfigFilePath = Path.Combine (installDir, Path.GetFileName (Config.ConfigFilePath).ToLower ().Replace (".config", "_Defaults.config"));
                EventLog.WriteEntry (EVENTLOG_NAME, "Configuration file not found, creating a new one." + defaultsConfigFilePath, EventLogEntryType.Information);
                // This copy is outside the try below, so a missing template throws out of the
                // method and SetUpConfiguration then skips writing the installation parameters.
                File.Copy (defaultsConfigFilePath, Config.ConfigFilePath);
                EventLog.WriteEntry (EVENTLOG_NAME, "Configuration file created.", EventLogEntryType.Information);
            } else {
                EventLog.WriteEntry (EVENTLOG_NAME, "A previous configuration file has been detected, BRIVAVIK will not overwrite it.", EventLogEntryType.Information);
            }

            try {
                string strEmptyEVDERIA_FromInstallDir = Path.Combine (installDir, Config.EVDERIA_EMPTY_MDB);
                EventLog.WriteEntry (EVENTLOG_NAME, "creating EVDERIA.Empty.mdb from " + strEmptyEVDERIA_FromInstallDir, EventLogEntryType.Information);
                string strEvderiaEmptyTocopy = Path.Combine (Config.EvderiaFolderFullPath, Config.EVDERIA_EMPTY_MDB);
                // Overwrite is true, so the empty database is replaced from the install directory
                // on every install.
                File.Copy (strEmptyEVDERIA_FromInstallDir, strEvderiaEmptyTocopy, true);
                EventLog.WriteEntry (EVENTLOG_NAME, "creating EVDERIA.Empty.mdb - DONE - " + strEvderiaEmptyTocopy, EventLogEntryType.Information);

                // Creates empty xml file for offline mode.
                string strEmptyOffline_FromInstallDir = Path.Combine (installDir, Config.EVDERIA_OFFLINE_XML);
                string strEmptyOfflineDummy_FromInstallDir = Path.Combine (installDir, Config.EVDERIA_OFFLINE_DUMMY_XML);
                // Both offline files are overwritten with the shipped source file each time this
                // runs.
                File.Copy (strEmptyOffline_FromInstallDir, Path.Combine (Config.EvderiaFolderFullPath, Config.EVDERIA_OFFLINE_XML), true);
                File.Copy (strEmptyOffline_FromInstallDir, Path.Combine (Config.EvderiaFolderFullPath, Config.EVDERIA_OFFLINE_DUMMY_XML), true);

            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, "Error creating EVDERIA.Empty.mdb " + ex.Message, EventLogEntryType.Warning);
            }

        }
        #region Utility Methods

        /// <summary>
        /// This method will Grant ACL to specified folder for specified user
        /// </summary>
        /// <param name="Pathname">specify folder which you want to grant ACL</param>
        /// <param name="Username">specify user who need access</param>
        /// <returns></returns>
        private bool SetAcl (string Pathname, string Username) {
            //Check whether provided pathname is empty 
            if ((Pathname == null || Pathname == "")) {
                // A null or empty path returns false before any ACL is read or changed.
                return false;
            }

            //Remove trailing slash (if present) as it will thrown an exception while 
            //adding the Access control
            Pathname = Pathname.TrimEnd (new char[] { '\\' });

            //Set bit mask to grant specified rights to the specified user on the specified folder. 
            FileSystemRights FileSystemRights = (FileSystemRights) 0;

            // The zero value above is discarded; both rules grant FullControl.
            FileSystemRights = System.Security.AccessControl.FileSystemRights.FullControl;

            // With no inheritance flags this first rule applies to the folder itself only.
            FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule (
                Username,
                FileSystemRights,
                InheritanceFlags.None,
                 PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow);

            //Get a DirectoryInfo object representing the specified folder.
            DirectoryInfo oDirectoryInfo = new DirectoryInfo (Pathname);

            //Get a DirectorySecurity object that represents the current security settings of folder.
            DirectorySecurity oDirectorySecurity = oDirectoryInfo.GetAccessControl (AccessControlSections.Access);

            //Modify the security setting for the specified ACL.
            bool bModified = false;
            // Set replaces any existing Allow rules for this user with this one rule, in memory
            // only.
            oDirectorySecurity.ModifyAccessRule (AccessControlModification.Set,
                fileSystemAccessRule, out bModified);

            //If modification failed, return false
            if (bModified == false) {
                return false;
            }

            //Set child folder inheritance.
            InheritanceFlags inher = System.Security.AccessControl.InheritanceFlags.ObjectInherit;
            // The first assignment is overwritten; children that are folders and files both
            // inherit.
            inher = System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;

            // InheritOnly makes this rule apply to descendants but not to the folder, so together
            // the two rules cover the folder and everything below it.
            fileSystemAccessRule = new FileSystemAccessRule (
                Username,
                 FileSystemRights,
                 inher,
                 PropagationFlags.InheritOnly,
                 AccessControlType.Allow);

            bModified = false;
            // Add merges this rule with the one set above instead of replacing it.
            oDirectorySecurity.ModifyAccessRule (AccessControlModification.Add,
                fileSystemAccessRule, out bModified);

            //If modification failed, return false
            if (bModified == false) {
                return false;
            }

            //Make these modifications permanent.
            oDirectoryInfo.SetAccessControl (oDirectorySecurity);

            return true;
        }

        /// <summary>
        /// Starts a service in silent mode
        /// </summary>
        /// <param name="serviceName"></param>
        private static void StartService (string serviceName) {
            try {
                // The controller targets the local machine; a missing service or one already
                // running makes Start throw, which is logged as a warning.
                ServiceController sc = new ServiceController {
                    ServiceName = serviceName
                };
                // Start only sends the request and returns without waiting for the Running state.
                sc.Start ();
                EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " Started.", EventLogEntryType.Information);
            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " - Error starting service - " + ex.Message, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Stops a service in silent mode
        /// </summary>
        /// <param name="serviceName"></param>
        private void StopSvc (string serviceName) {
            try {
                ServiceController service = new ServiceController ();
                service.ServiceName = serviceName;
                // Reading Status throws for an unknown service name, and that case lands in the
                // catch below; a service in any state other than Running is left alone.
                if (service.Status == ServiceControllerStatus.Running) {
                    if (service.CanStop) {
                        // Stop returns without waiting for the Stopped state.
                        service.Stop ();
                        EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " Stopped.", EventLogEntryType.Information);
                    } else {
                        EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " can't be stopped.", EventLogEntryType.Warning);
                    }
                } else {
                    EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " is not running.", EventLogEntryType.Information);
                }
            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, serviceName + " - Error stopping service - " + ex.Message, EventLogEntryType.Warning);
            }

        }

        /// <summary>
        /// Stops all NOAH services
        /// </summary>
        private void StopNoahServices () {
            // The client is stopped before the server; StartNoahServices uses the reverse order.
            StopSvc ("NoahClient");
            StopSvc ("NoahServer");
        }

        /// <summary>
        /// Starts all NOAH services
        /// </summary>
        private void StartNoahServices () {
            StartService ("NoahServer");
            StartService ("NoahClient");
        }

        /// <summary>
        /// Creates a specific Event Log within the Event Viewer.
        /// </summary>
        /// <returns></returns>
        private bool CreateLog () {
            bool success = false;
            EventLog l = new EventLog ();
            try {
                string eventSourceName = EVENTLOG_NAME;
                // Exists checks for a log with this name; creating the source registers both
                // source and log under the same name and writes a first entry through the
                // instance.
                if (!EventLog.Exists (eventSourceName)) {
                    EventLog.CreateEventSource (eventSourceName, eventSourceName);
                    l.Source = eventSourceName;
                    l.Log = eventSourceName;
                    l.WriteEntry ("The " + eventSourceName + " event log was successfully created.", EventLogEntryType.Information);
                }
                // Success is also reported when the log already existed and nothing was created.
                success = true;
            } catch (Exception ex) {
                success = false;
                EventLog.WriteEntry (EVENTLOG_NAME, "The event log was NOT created." + ex.Message);
            }

            return success;
        }
        #endregion

        #region BRIVAVIK Actions
        private void SetUpConfiguration (object sender, InstallEventArgs e) {
            EventLog.WriteEntry (EVENTLOG_NAME, "SetUpConfiguration");
            string installDir = Context.Parameters["InstallDir"];
            try {

                // Grant ACL to the application data folder
                string IxdaviaFolder = Config.IxdaviaFolderFullPath;
                // The boolean result is ignored, so the success line below is logged whenever
                // SetAcl does not throw.
                SetAcl (IxdaviaFolder, "Everyone");
                EventLog.WriteEntry (EVENTLOG_NAME, "ACLs set up succesfully.", EventLogEntryType.Information);
            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, "Error setting ACLs - " + ex.Message, EventLogEntryType.Warning);
            }

            try {

                PrepareConfigFile ();

                // Sets up Mode and serial number.
                EventLog.WriteEntry (EVENTLOG_NAME, "Setting installation Params.", EventLogEntryType.Information);
                // Without a Reinstall parameter the SNSID and INSTALLMODE parameters and the
                // service URL are written; on reinstall only SNSID is passed, together with the
                // install mode Config already holds.
                if (string.IsNullOrEmpty (Context.Parameters["Reinstall"])) {
                    Config.SetInstallationParams (Context.Parameters["SNSID"], Context.Parameters["INSTALLMODE"]);
                    Config.SetIxdaviaUrlParam("https://www.vendor.example/freecvs");
                    EventLog.WriteEntry (EVENTLOG_NAME, "Installation Params written.", EventLogEntryType.Information);
                } else {
                    Config.SetInstallationParams (Context.Parameters["SNSID"], Config.InstallMode);
                }

            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, "Error setting up configuration file.\n" + ex.Message, EventLogEntryType.Warning);
            }

            // The sync service is started even if the configuration steps above failed.
            StartService ("BRIVAVIK.SyncService.exe");

            //Copy shortcutCreator
            try {
                string shortcutCreator = Path.Combine (installDir, @"BRIVAVIKInstaller.ShortcutCreator.exe");
                // Makes a second copy beside the original, e.g.
                // BRIVAVIKInstaller.ShortcutCreator.exe to BRIVAVIKInstaller.ShortcutCreator_.exe;
                // UninstallNoah4 later launches the copy.
                File.Copy (shortcutCreator, shortcutCreator.Replace (".exe", "_.exe"), true);
            } catch (Exception ex) {
                EventLog.WriteEntry (EVENTLOG_NAME, "Error renaming file" + ex.Message);
            }

        }

        /// <summary>
        /// If rollback, restores the original ServerSettings.xml of noah and starts noah services.
        /// </summary>
        private void CustomActions_AfterRollback (object sender, InstallEventArgs e) {
            EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions_AfterRollback");
            PrintParameters ();

            // The backup name minus ".bk" gives the live file name ServerSettings.xml in the same
            // folder.
            string serverSettingsBackup = Path.Combine (this.NoahAppDataFolder, "ServerSettings.xml.bk");
            if (File.Exists (serverSettingsBackup)) {
                // Overwrite is not requested, so the copy throws when ServerSettings.xml is
                // present.
                File.Copy (serverSettingsBackup, serverSettingsBackup.Replace (".bk", ""));
                EventLog.WriteEntry (EVENTLOG_NAME, "Original ServerSettings.xml restored.");
            }
            // Services stopped during BeforeInstall are restarted whether or not a backup was
            // found.
            StartNoahServices ();
        }

        /// <summary>
        /// Stops sync service and noah services
        /// </summary>
        private void CustomActions_BeforeUninstall (object sender, InstallEventArgs e) {
            EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions_BeforeUninstall");
            PrintParameters ();

            // The sync service is stopped first, then the client and server services.
            StopSvc ("BRIVAVIK.SyncService.exe");
            StopNoahServices ();
        }

        /// <summary>
        /// Calls noah 4 uninstaller
        /// </summary>
        private void CustomActions_AfterUninstall (object sender, InstallEventArgs e) {
            EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions_AfterUninstall");
            PrintParameters ();

            // Missing parameters become empty strings so the checks below never see null.
            string removeProp = Context.Parameters["removeprop"] != null ? Context.Parameters["removeprop"].ToString ().Trim () : "";
            string upgradeProp = Context.Parameters["upgradeprop"] != null ? Context.Parameters["upgradeprop"].ToString ().Trim () : "";

            // Runs only when removeprop contains "ALL" (case-sensitive) and upgradeprop is empty,
            // so a run that sets upgradeprop skips the restore.
            if (removeProp.Contains ("ALL") && string.IsNullOrEmpty (upgradeProp)) {
                EventLog.WriteEntry (EVENTLOG_NAME, "Launching Noah 4 Uninstaller.");
                bool IxdaviaBkpFolderExists;
                this.RestoreNoahFiles (out IxdaviaBkpFolderExists);
                // The uninstaller is launched only when no backup folder existed and the stored
                // install mode is not "MSI".
                if (!IxdaviaBkpFolderExists && Config.InstallMode != "MSI") {
                    EventLog.WriteEntry (EVENTLOG_NAME, "Launching Noah 4 Uninstaller.");
                    UninstallNoah4 ();
                }
            }

            // Services are restarted on every uninstall path.
            StartNoahServices ();
        }

        /// <summary>
        /// Creates the event log and stops noah services
        /// </summary>
        private void CustomActions_BeforeInstall (object sender, InstallEventArgs e) {
            // Runs first so the event source exists before the handlers log through it.
            CreateLog ();
            EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions_BeforeInstall");
            PrintParameters ();
            // Services are stopped before files and settings change; AfterInstall or AfterRollback
            // starts them again.
            StopNoahServices ();
        }

        /// <summary>
        /// Performs configuration after BRIVAVIK is installed
        /// </summary>
        private void CustomActions_AfterInstall (object sender, InstallEventArgs e) {
            EventLog.WriteEntry (EVENTLOG_NAME, "CustomActions_AfterInstall");
            PrintParameters ();

            // Sets localhost as serverprofile
            SetupServerSettings ();

            SetUpConfiguration (sender, e);
            // Restarts the services that BeforeInstall stopped.
            StartNoahServices ();

            // Deletes voucher generation flag (if present)
            string vouchers_flag_file = Path.Combine (Config.EvderiaFolderFullPath, Config.EVDERIA_XML);
            if (File.Exists (vouchers_flag_file)) {
                try {
                    // A failed delete is logged through the EVDERIA helper and does not stop the
                    // installation.
                    File.Delete (vouchers_flag_file);
                } catch (Exception ex) {
                    EVDERIA.Common.EventLog.WriteEntry ("CustomActions_AfterInstall", ex);
                }
            }

        }


        /// <summary>
        /// This method will restore the original noah 4 settings, if possible.
        /// </summary>
        /// <param name="IxdaviaBkpFolderExists">True if the backup folder existed.</param>
        private void RestoreNoahFiles (out bool IxdaviaBkpFolderExists) {
            // Set before the try so the caller sees false whenever an exception occurs before the
            // existence check.
            IxdaviaBkpFolderExists = false;
            try {
                string noahFilesPath = Environment.GetFolderPath (Environment.SpecialFolder.CommonApplicationData);
                noahFilesPath = Path.Combine (noahFilesPath, @"Privevex\noah");
                string noahConfigFilesPath = Path.Combine (noahFilesPath, "ConfigFiles");

                string IxdaviaBkpFolder = Path.Combine (noahFilesPath, "IxdaviaBKP");
                string IxdaviaBkpConfigFilesBackupFolder = Path.Combine (IxdaviaBkpFolder, "ConfigFiles");
                // Recorded before copying: a missing folder makes GetFiles throw below, the catch
                // logs it and the flag stays false; a failed copy after this point leaves it true.
                IxdaviaBkpFolderExists = Directory.Exists (IxdaviaBkpFolder);

                // Top-level .xml backups overwrite the files in the data folder, and every file in
                // the ConfigFiles backup overwrites its counterpart.
                Directory.GetFiles (IxdaviaBkpFolder, "*.xml").ToList ().ForEach (f => File.Copy (f, Path.Combine (noahFilesPath, Path.GetFileName (f)), true));
                Directory.GetFiles (IxdaviaBkpConfigFilesBackupFolder).ToList ().ForEach (f => File.Copy (f, Path.Combine (noahConfigFilesPath, Path.GetFileName (f)), true));

                // The backup folder is deleted recursively only after both copy passes succeed.
                Directory.Delete (IxdaviaBkpFolder, true);
            } catch (Exception e) {
                string msg = string.Format ("Error restoring NOAH 4 config files\n{0}", e.Message);
                EventLog.WriteEntry (EVENTLOG_NAME, msg, EventLogEntryType.Warning);
            }
        }

        private void UninstallNoah4 () {
            // Launches the renamed copy made during SetUpConfiguration, elevated where supported
            // and without waiting for it.
            var shortcutCreatorProcess = Path.Combine (Context.Parameters["InstallDir"], @"BRIVAVIKInstaller.ShortcutCreator_.exe");
            try {
                ProcessHelper.LaunchProcessNoWait (shortcutCreatorProcess, "");
            } catch (Exception ex) {
                var strMsg = "Error uninstalling noah 4:\n" + ex.Message;
                strMsg += "\nlauncher:" + shortcutCreatorProcess;
                // The inner exception message is appended because ProcessHelper wraps start
                // failures.
                if (ex.InnerException != null)
                    strMsg += "\n" + ex.InnerException.Message;
                EventLog.WriteEntry (EVENTLOG_NAME, strMsg);
            }
        }

        #endregion

        private void PrintParameters () {
            try {
                // Logs and returns without reading parameters when no install context is present.
                if (Context == null) {
                    EventLog.WriteEntry (EVENTLOG_NAME, "context is null, no params received.");
                    return;
                }
                if (Context.Parameters.Count > 0) {
                    string ctxPams = "Parameters:\n";
                    foreach (string key in Context.Parameters.Keys) {
                        // Builds one key:value line per parameter; StringDictionary stores keys
                        // lowercased, so InstallDir appears as installdir.
                        ctxPams += key + ":" + (Context.Parameters.ContainsKey (key) ? Context.Parameters[key] : "(null)") + "\n";
                    }
                    EventLog.WriteEntry (EVENTLOG_NAME, ctxPams);
                } else
                    EventLog.WriteEntry (EVENTLOG_NAME, "No Parameters");
            } catch (Exception ex) {

                EventLog.WriteEntry (EVENTLOG_NAME, "Error printing parameters - " + ex.Message);
            }
        }

        protected override void Dispose (bool disposing) {
            // Standard dispose pattern: the container is released only on an explicit dispose,
            // then the base installer is disposed.
            if (disposing && (components != null)) {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        private void InitializeComponent () {
            // The Installer base class raises these events around its Install, Rollback and
            // Uninstall work, which is how each handler above gets called.
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler (this.CustomActions_AfterInstall);
            this.AfterRollback += new System.Configuration.Install.InstallEventHandler (this.CustomActions_AfterRollback);
            this.AfterUninstall += new System.Configuration.Install.InstallEventHandler (this.CustomActions_AfterUninstall);

            this.BeforeInstall += new System.Configuration.Install.InstallEventHandler (this.CustomActions_BeforeInstall);
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler (this.CustomActions_BeforeUninstall);
        }
    }
}
