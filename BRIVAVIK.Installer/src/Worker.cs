/*
 * Runs a scripted, multi-step install of a core system, a sync add-on and basic modules, and
 * reports progress through the StatusChanged event. DoInstall calls the steps in sequence. Each
 * step raises an in-progress event, launches an external program through ProcessHelper, then
 * raises a completed event carrying a success, aborted or error message. Registry lookups in Util
 * decide what is already installed and what gets removed. The package is extracted into the user
 * temp folder by InstallNoah4, and InstallBasicModules later runs its setup from there, so that
 * order must hold.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BRIVAVIK.Installer.Common;
using ValvaVex.BusinessSytem;

namespace BRIVAVIK.Installer
{
    /// <summary>
    /// Payload for StatusChanged. Component names the step, and isComplete is false for start
    /// events and for the two timeout events, true otherwise. Error is non-null only for aborted or
    /// error outcomes.
    /// </summary>
    public class BRIVAVIKInstallerEventArgs : EventArgs
    {
        public string Component { get; set; }
        public bool isComplete { get; set; }
        public string StatusMessage { get; set; }
        public Exception Error { get; set; }

        /// <summary>
        /// This method hides rather than overrides object.ToString, so it only runs when called
        /// through an BRIVAVIKInstallerEventArgs reference.
        /// </summary>
        public string ToString()
        {
            // Error contributes its message followed directly by its stack trace, with no
            // separator. For example, an in-progress event without an error prints "Status:In
            // Progress | Message:... | Exception:(none)".
            return string.Format("Status:{0} | Message:{1} | Exception:{2}\n", isComplete ? "Finished" : "In Progress", StatusMessage, Error != null ? Error.Message + Error.StackTrace : "(none)");
        }
    }

    public class Worker
    {
        /// <summary>
        /// Must equal the top-level folder inside the zip package, because both setup paths are
        /// built from it under the temp folder.
        /// </summary>
        private const string NOAH4Folder = @"Noah_System_4.16.1.6642";
        private const string NOAH4Pkg = @"Noah4Pkg.zip";
        private const string ModuleMigrator = @"Module_migrater_for_Noah4.exe";
        private const string SetLocaleApp = @"BRIVAVIK.Setup.Setlocale.exe";

        /// <summary>
        /// Target version given to the constructor; InstallNoah4 compares the registry version
        /// against it to choose between upgrade and reuse.
        /// </summary>
        private string _currentNoah4version;

        /// <summary>
        /// This is the process working directory, not the executable's folder. The zip package, the
        /// MSI and the helper executables are all resolved relative to it, so the process must be
        /// started in the package directory.
        /// </summary>
        public string CurrentFolder
        {
            get
            {
                return Environment.CurrentDirectory;
            }
        }

        public string Tempfolder
        {
            get
            {
                return Path.GetTempPath();
            }
        }

        /// <summary>
        /// Prefers the x86 Program Files folder and falls back to the native one only when that
        /// directory does not exist.
        /// </summary>
        private string ProgramFilesFolder
        {
            get
            {
                string noahPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                if (!Directory.Exists(noahPath))
                {
                    noahPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                }
                return noahPath;
            }
        }

        /// <summary>
        /// Shared by MigrateLicense, which launches its tool from here, and RemoveNoah4, which
        /// deletes this folder recursively.
        /// </summary>
        private string Noah4InstallationPath
        {
            get
            {
                return Path.Combine(ProgramFilesFolder, "Privevex", "noah 4");
            }
        }

        public Worker(string CurrentNoah4Version)
        {
            _currentNoah4version = CurrentNoah4Version;
        }

        /// <summary>
        /// Raised synchronously on whichever thread runs DoInstall, so UI handlers must marshal to
        /// their own thread.
        /// </summary>
        public event EventHandler<BRIVAVIKInstallerEventArgs> StatusChanged;

        private void RaiseStatusChanges(string component, bool completed, string message, Exception error)
        {
            OnStatusChanged(new BRIVAVIKInstallerEventArgs()
            {
                Component = component,
                Error = error,
                isComplete = completed,
                StatusMessage = message
            });
        }

        /// <summary>
        /// ?.Invoke reads the delegate once, so a handler list that becomes empty between the check
        /// and the call causes no null invocation.
        /// </summary>
        protected virtual void OnStatusChanged(BRIVAVIKInstallerEventArgs e)
        {
            StatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Steps run in a fixed order: detect or remove older systems, remove the core system
        /// unless a 4.x sync is present, install or upgrade the core system, install the sync
        /// add-on, migrate modules if a legacy system was found, then install basic modules. Any
        /// step that returns false stops the sequence, after the events that step raised.
        /// </summary>
        public void DoInstall(out bool canLaunchLicenseUpgrade)
        {
            bool noah3_found;
            bool brivavik4_found = false;

            // When brivavik4_found is true, RemoveNoah4 is skipped. InstallNoah4 then still finds
            // the core entry and either upgrades it or reuses it instead of installing fresh.
            try
            {
                //If exists Noah3: Install BRIVAVIK -> Migrate
                if (!RemoveNoahSystems(out noah3_found, out brivavik4_found))
                    return;
                
                //If Sync 4.x doesn't exist
                if (!brivavik4_found)
                {
                    //Uninstall 4.x
                    if (!RemoveNoah4())
                        return;
                }
                else
                {
                    //present brivavik4, no need to uninstall noah4
                }

                //Install Noah 4 
                if (!InstallNoah4(brivavik4_found))
                {
                    return;
                }
                
                // InstallNoah4 also returns true from its already-installed branch, so this step
                // runs whether the core system was installed, upgraded or left as it was.
                if (!InstallBRIVAVIK4())
                {
                    return;
                }

                //if Noah3 was present : migrate
                if (noah3_found)
                {
                    // The migration result is ignored, so a failed or aborted migration still
                    // continues to the basic modules.
                    MigrateModules();
                }
                
                // Its return value is also ignored, since this is the last step.
                InstallBasicModules();
            }
            catch (Exception ex)
            {
                // Any exception that escapes a step ends up here and is raised as one final event
                // with component "pepe" and isComplete true.
                RaiseStatusChanges("pepe", true, LocalizedStringTable.Installer_Error_Ocurred, ex);
            }
            finally
            {
                // Assigned in finally, so every path leaves the out value false, including early
                // returns and exceptions. MigrateLicense is a separate public method and is not
                // called from DoInstall.
                canLaunchLicenseUpgrade = false;
            }
        }


        /// <summary>
        /// Launches the license tool from the installation folder with no arguments and raises no
        /// status events. It returns false only on OperationCanceledException; other exceptions
        /// propagate to the caller.
        /// </summary>
        public bool MigrateLicense()
        {
            string exeFileName = Noah4InstallationPath;
            exeFileName = Path.Combine(exeFileName, "NoahLicenseUpgrade.exe");

            try
            {
                LaunchProces(exeFileName, "");
                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the migrator executable from the working directory between a start event and a
        /// completed event. Only cancellation is caught; other exceptions reach DoInstall's catch.
        /// </summary>
        private bool MigrateModules()
        {
            string exeFileName = Path.Combine(CurrentFolder, ModuleMigrator);

            try
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Modules_Migration_Component, false, LocalizedStringTable.Installer_Status_Modules_Migration_Migrating, null);
                LaunchProces(exeFileName, "");
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Modules_Migration_Component, true, LocalizedStringTable.Installer_Status_Modules_Migration_Migrated, null);
                return true;
            }
            catch (OperationCanceledException ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Modules_Migration_Component, true, LocalizedStringTable.Installer_Status_Modules_Migration_Aborted, ex);
            }

            return false;
        }

        /// <summary>
        /// Returns true when no core-system entry is found in the default view, since there is
        /// nothing to remove, or after the uninstall has run. It returns false only when the
        /// uninstaller is cancelled.
        /// </summary>
        public bool RemoveNoah4()
        {
            string uninstallCommand = Util.GetUninstallCommandByProductName("Noah 4");
            if (!string.IsNullOrEmpty(uninstallCommand))
            {
                try
                {
                    // Configuration is backed up only when the exact sync display name is absent
                    // from every registry view. Any backup failure is swallowed, so the uninstall
                    // goes ahead regardless.
                    if (string.IsNullOrEmpty(Util.SearchUninstallString("Ixdavia NOAH Sync 4", false)))
                    {
                        BackupNoah4Config();
                    }
                }
                catch { }

                try
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Uninstall_Component, false, LocalizedStringTable.Installer_Status_Noah4_Uninstall_Uninstalling, null);
                    // The UninstallString is split on spaces, and only the first two tokens are
                    // used. For example, "MsiExec.exe /X{GUID}" gives program "MsiExec.exe" with
                    // arguments "/X{GUID} /quiet EULAACCEPTED=YES".
                    LaunchProces(uninstallCommand.Split(' ')[0], uninstallCommand.Split(' ')[1] + " /quiet EULAACCEPTED=YES");

                    try
                    {
                        // Recursively deletes the installation folder once the uninstaller
                        // returns. Errors such as a missing or locked folder are ignored.
                        Directory.Delete(Noah4InstallationPath, true);
                    }
                    catch { }

                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Uninstall_Component, true, LocalizedStringTable.Installer_Status_Noah4_Uninstall_Uninstalled, null);
                    return true;
                }
                catch (OperationCanceledException ex)
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Uninstall_Component, true, LocalizedStringTable.Installer_Status_Noah4_Uninstall_Aborted, ex);
                }
                return false;
            }
            // Finding no installed entry counts as success, so DoInstall continues.
            return true;
        }

        /// <summary>
        /// Copies top-level XML settings and the ConfigFiles folder into IxdaviaBKP under the
        /// common data Privevex\noah folder, then exports the Privevex registry keys.
        /// </summary>
        private void BackupNoah4Config()
        {
            string commonDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            commonDataFolder = Path.Combine(commonDataFolder, @"Privevex\noah");
            string mainFolder = commonDataFolder;

            string mainConfigFilesBkp = Path.Combine(mainFolder, "ConfigFiles");
            string BkpFolder = Path.Combine(mainFolder, "IxdaviaBKP");
            string ConfigFilesSubFolder = Path.Combine(BkpFolder, "ConfigFiles");

            // An existing backup folder ends the method at once, so a backup made on an earlier
            // run is never overwritten.
            if (!Directory.Exists(BkpFolder))
            {
                Directory.CreateDirectory(BkpFolder);
                Directory.CreateDirectory(ConfigFilesSubFolder);
            }
            else
            {
                return;
            }

            // Only top-level .xml files are copied, with overwrite on. Directory.GetFiles throws
            // if the ConfigFiles folder is missing; RemoveNoah4 swallows that, which skips the
            // registry export.
            Directory.GetFiles(mainFolder, "*.xml").ToList().ForEach(f => { File.Copy(f, Path.Combine(BkpFolder, Path.GetFileName(f)),true); });
            Directory.GetFiles(mainConfigFilesBkp).ToList().ForEach(f => { File.Copy(f, Path.Combine(ConfigFilesSubFolder, Path.GetFileName(f)), true); });

            List<string> regKeys = new List<string>();
            regKeys.Add(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privevex");
            regKeys.Add(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Privevex");

            // Both keys export to the same Privevex.reg file, so the second export replaces the
            // first.
            regKeys.ForEach(k => { 
                try
                {
                    // regedit /e writes the named key and all its subkeys to the file. A failed
                    // export is ignored.
                    LaunchProces("regedit.exe", string.Format("/e \"{0}\" {1}", Path.Combine(BkpFolder,"Privevex.reg"), k)); 
                }
                catch { }
            });
        }

        /// <summary>
        /// Any exception other than cancellation is reported as a completed error event and returns
        /// false.
        /// </summary>
        private bool InstallBRIVAVIK4()
        { 
            // The start event is raised before the try block, so listeners always get it, even if
            // a later line throws.
            RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Component, false, LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Installing, null);
            string exeFileName = Path.Combine(CurrentFolder, @"ValvaVexSync47.msi");
            try
            {
                // The MSI path is quoted so that spaces in the working directory survive; /qb runs
                // the install with basic UI.
                LaunchProces("msiexec.exe", string.Format("/I \"{0}\" /qb",exeFileName));
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Component, true, LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Installed, null);
                return true;
            }
            catch (OperationCanceledException ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Component, true, LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Aborted, ex);
            }catch (Exception ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Install_Component, true, LocalizedStringTable.Installer_Error_Ocurred, ex);
            }
            return false;
        }

        /// <summary>
        /// Always returns true, including after a cancelled uninstall. noah3Found short-circuits
        /// the remaining checks, so brivavik4found stays false whenever a legacy system exists.
        /// </summary>
        private bool RemoveNoahSystems(out bool noah3Found, out bool brivavik4found)
        {
            noah3Found = false;
            brivavik4found = false;

            // Prefix search across all views: any display name starting with this text marks the
            // legacy system. No uninstall is done for it here.
            string uninstallCommand = Util.SearchUninstallString("NOAH System", true);
            noah3Found = !string.IsNullOrEmpty(uninstallCommand);

            if (noah3Found)
                return true;

            // The trailing dot restricts the prefix to versioned names such as "X 4.7". The exact
            // search below catches the bare name without a version.
            uninstallCommand = Util.SearchUninstallString("Ixdavia NOAH Sync 4.", true);
            if (!string.IsNullOrEmpty(uninstallCommand))
            {
                brivavik4found = true;
                //IF this is already 4.x do not uninstall
                return true;
            }

            // Exact "Ixdavia NOAH Sync 4" names the older sync that is uninstalled here.
            uninstallCommand = Util.SearchUninstallString("Ixdavia NOAH Sync 4", false);
            try
            {
                if (!string.IsNullOrEmpty(uninstallCommand))
                {
                    brivavik4found = true;

                    EVDERIA.Common.Config.SetInstallationParams(string.Empty, "MSI");
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Component, false, LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Uninstalling, null);
                    // Turns an install command into an uninstall command, e.g. "MsiExec.exe
                    // /I{GUID}" becomes "MsiExec.exe /X{GUID}". Replace acts on every "/I" in the
                    // string, and " /qb" is appended to the second token.
                    uninstallCommand = uninstallCommand.Replace("/I", "/X");
                    LaunchProces(uninstallCommand.Split(' ')[0], uninstallCommand.Split(' ')[1] + " /qb");
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Component, true, LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Uninstalled, null);
                }
                // Reached whether or not an entry was found.
                return true;

            }
            catch (OperationCanceledException ex)
            {
                // A cancelled uninstall is reported as aborted, but brivavik4found stays true and
                // the method still returns true.
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Component, true, LocalizedStringTable.Installer_Status_BRIVAVIK_Uninstall_Aborted, ex);
            }

            return true;
        }

        /// <summary>
        /// Looks for the core entry by exact name in the default view. If the installed version is
        /// older than the target, the method reports an upgrade and falls through to the full
        /// install. Otherwise it reports "already installed", extracts the package so
        /// InstallBasicModules can find its setup, and returns true.
        /// </summary>
        private bool InstallNoah4(bool Brivavik4Found)
        {
            //If Noah 4 is present -> upgrade
            //If Noah 4 is not present -> install
            if (!String.IsNullOrEmpty(Util.GetUninstallCommandByProductName("Noah 4")))
            {
                string installedNoah4version = Util.ReadNoa4VersionFromRegistry();
                EventLog.WriteEntry("BRIVAVIK4", "NOAH4 version found:" + installedNoah4version + "\nInstalling version:" + this._currentNoah4version, EventLogEntryType.Information);

                // A negative result means installed is older than target. For example, "4.2.0"
                // against "4.10.0" compares the minor fields numerically, 2 < 10, and returns -1,
                // so the upgrade path is taken.
                if (CompareVersion(installedNoah4version, this._currentNoah4version) < 0)
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Upgrade_Component, true, string.Format(LocalizedStringTable.Installer_Status_Noah4_Upgrade_Description, installedNoah4version), null);
                }
                else 
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, true, LocalizedStringTable.Installer_Status_Noah4_Install_AlreadyInstalled, null);
                    // This extraction has no local try, so a failure escapes to DoInstall's catch.
                    EVDERIA.Common.Util.ExtractZipFile(Path.Combine(CurrentFolder, NOAH4Pkg), "", Tempfolder);
                    return true;
                }
            }

            try //Noah 4 install
            {
                //Unzip file
                string exeFileName = Path.Combine(CurrentFolder, NOAH4Pkg);
                // After extraction, setup is looked up inside the archive's root folder, which
                // must be named NOAH4Folder.
                string noahPackageUnziped = Path.Combine(Tempfolder, NOAH4Folder);
                string noah4setup = Path.Combine(noahPackageUnziped, "Setup.exe");

                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Pkg_Component, false, LocalizedStringTable.Installer_Status_Noah4_Pkg_Unzipping, null);
                try
                {
                    EVDERIA.Common.Util.ExtractZipFile(exeFileName, "", Tempfolder);
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Pkg_Component, true, LocalizedStringTable.Installer_Status_Noah4_Pkg_Unzipped, null);
                }
                catch(Exception ex)
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Pkg_Component, true, LocalizedStringTable.Installer_Status_Noah4_Pkg_Error, ex);
                    return false;
                }

                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, false, LocalizedStringTable.Installer_Status_Noah4_Install_Installing, null);
                // GetTempFileName creates an empty file and returns its path, and the installer's
                // append-mode (+) log is written into it.
                string LogPath = System.IO.Path.GetTempFileName();
                // With log path C:\T\a.tmp this formats to /clone_wait /v"/qb /L*vx+
                // \"C:\T\a.tmp\" OAS=1 EULAACCEPTED=YES". The backslash-escaped quotes keep the
                // log path as one token inside the outer quoted /v value.
                string ArgsTemplate = "/clone_wait /v\"/qb /L*vx+ \\\"{0}\\\" OAS=1 EULAACCEPTED=YES\"";
                LaunchProces(noah4setup, string.Format(ArgsTemplate, LogPath));

                // After the launch, waits up to 10 minutes for the Windows Installer mutex to
                // become free. A timeout raises a not-complete event and returns false, which
                // stops DoInstall before the sync add-on.
                if (!Util.WaitForInstallerServiceToBeFree(TimeSpan.FromMinutes(10)))
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, false, LocalizedStringTable.Installer_Status_Noah4_Install_Timeout, null);
                    return false;
                }
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, true, LocalizedStringTable.Installer_Status_Noah4_Install_Installed, null);
                return true;
            }
            catch (OperationCanceledException ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, true, LocalizedStringTable.Installer_Status_Noah4_Install_Aborted, ex);
            }
            catch (Exception ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_Install_Component, true, LocalizedStringTable.Installer_Status_Noah4_Install_Error, ex);
            }
            return false;
        }

        /// <summary>
        /// Unlike InstallNoah4, a mutex timeout after the launch is only reported here, and the
        /// method still returns true.
        /// </summary>
        private bool InstallBasicModules()
        {
            try //Basic modules install
            {
                string noahBasicModulesSetup = Path.Combine(Tempfolder, NOAH4Folder, "Installation", "BasicModules", "Setup.exe");
                // This inner catch takes every exception, including OperationCanceledException, so
                // a cancelled setup is reported with the Error message rather than Aborted.
                try
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, false, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Installing, null);
                    Thread.Sleep(10000);
                    string strWork_Dir = "--Passive --Modules=7";

                    LaunchProces(noahBasicModulesSetup, strWork_Dir);
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, true, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Installed, null);

                }
                catch (Exception ex)
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, true, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Error, ex);
                    return false;
                }

                if (!Util.WaitForInstallerServiceToBeFree(TimeSpan.FromMinutes(10)))
                {
                    RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, false, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Timeout, null);
                }
                return true;
            }
            catch (OperationCanceledException ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, true, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Aborted, ex);
            }
            catch (Exception ex)
            {
                RaiseStatusChanges(LocalizedStringTable.Installer_Status_Noah4_BasicModules_Component, true, LocalizedStringTable.Installer_Status_Noah4_BasicModules_Error, ex);
            }
            return false;
        }

        /// <summary>
        /// Runs the locale helper from the working directory with "del". Only cancellation is
        /// swallowed; other exceptions propagate.
        /// </summary>
        private void DeleteCurrentLocaleOnRegistry()
        {
            string deletelocaleApp = Path.Combine(CurrentFolder, SetLocaleApp);
            try
            {
                LaunchProces(deletelocaleApp, "del");

            }
            catch (OperationCanceledException)
            {

            }
        }

        /// <summary>
        /// Same helper with "set", but here every exception is swallowed.
        /// </summary>
        private void SetCurrentLocaleOnRegistry()
        {
            string deletelocaleApp = Path.Combine(CurrentFolder, SetLocaleApp);
            try
            {
                LaunchProces(deletelocaleApp, "set");

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns negative, zero or positive, as CompareTo does. If both strings parse as
        /// System.Version, which needs two to four numeric fields, they are compared field by
        /// field. Otherwise the dots are removed and the remaining digits are compared as single
        /// integers: "4" against "4.2.1" gives 4 &lt; 421, which returns -1. Text that is not made
        /// of digits makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private int CompareVersion(string InstalledNoah4version, string CurrentNoah4version)
        {
            // We want to know if the currently installed version of the application, is newer (InstalledNoah4version > CurrentNoah4version). 
            Version installedVersion, currentVersion;
            if (Version.TryParse(InstalledNoah4version, out installedVersion) && Version.TryParse(CurrentNoah4version, out currentVersion))
            {
                return installedVersion.CompareTo(currentVersion);
            }

            int installedNoah4Number = Convert.ToInt32(InstalledNoah4version.Replace(".", ""));
            int currentNoah4Number = Convert.ToInt32(CurrentNoah4version.Replace(".", ""));

            if (installedNoah4Number < currentNoah4Number)
            {
                return -1;
            }
            if (installedNoah4Number > currentNoah4Number)
            {
                return 1;
            }
            //both are equal
            return 0;
        }

        /// <summary>
        /// Both overloads hand off to ProcessHelper; this one passes hiddenWindow as false. Callers
        /// catch OperationCanceledException from these calls as the aborted case for their step.
        /// </summary>
        private void LaunchProces(string ExeName, string arguments)
        {
            ProcessHelper.LaunchProces(ExeName, arguments, false);
        }
        private void LaunchProces(string ExeName, string arguments, bool hiddenWindow)
        {
            ProcessHelper.LaunchProces(ExeName, arguments, hiddenWindow);
        }
    }

}
