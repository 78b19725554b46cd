/*
 * Static helper class that collects machine, file, security, registry, command-line and backup
 * services. Several chains run through it. The version registry key feeds NoahVersion,
 * GetNoah4InstallationPath and, through that path, GetNoahLicenseUpgradePath and
 * CreateInstanceFromInterface. GetBootDirctory feeds GetBootDriveLetter, which feeds
 * GetBootDriveSerialNo. Each Make/Parse command-line pair must agree on token spelling and order,
 * because the parsers read one concatenated token from left to right. The backup methods share
 * BasePath, a "name.NNNNN[.zip]" naming scheme and GetNextNumber, and BackupFile lists, writes and
 * then prunes inside an optional GlobalLock. All static state is set up once, when the class is
 * first initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Runtime.InteropServices;
using System.Net;
using Microsoft.Win32;
using System.Globalization;
using System.Management;
using System.Linq;
using log4net;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using CommonUtil;
using Privevex.Utility;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Holds common Noah utillity functions for .Net 3.5 betwen DD-CC-MRS
    /// </summary>
    public class Util
    {
        /// <summary>
        /// Every logging call in the class goes through this property, which reads log4net.l.log on
        /// each access instead of keeping its own reference.
        /// </summary>
        private static ILog log
        {
            get { return log4net.l.log; }
        }

        /// <summary>
        /// The flag exists only as the presence of the marker file InstallingFile, so every process
        /// that resolves the same machine temp folder sees the same value. The getter recomputes
        /// the cached field on each call and reports false on any exception. The setter creates an
        /// empty file for true or deletes it for false, and it swallows every exception, so a
        /// failed write leaves no trace for the caller.
        /// </summary>
        public static bool IsNoahConfigurable
        {
            get 
            {
              	try 
	            {	        
             	   // The field is reset before the check, so a failure inside the try reports
             	   // false instead of whatever an earlier call left behind.
             	   _isNoahConfigurable = false;
             	   if (File.Exists(InstallingFile))
                   {
					   _isNoahConfigurable = true;
                   }
	            }
	            catch (Exception)
	            {		
		        }
				
                return _isNoahConfigurable;
            }
            set
            {
                try
                {
                    if (value)
                    {
                        // File.Create truncates an existing file, so setting true repeatedly still
                        // leaves one empty marker file.
                        using (FileStream fs = File.Create(InstallingFile))
                        {
                            fs.Close();
                        }
                    }
                    else
                    {
                        if (File.Exists(InstallingFile))
                        {
                            File.Delete(InstallingFile);
                        }
                    }
                }
                catch (System.Exception)
                {
                	
                }
            }
        }
        
        /// <summary>
        /// Read only through the 32-bit registry view (GetRegistryValue32), so a 64-bit process and
        /// a 32-bit process resolve the same key. Both the version string and the install path are
        /// stored as values under this key.
        /// </summary>
        internal const string VersionRegKey = @"SOFTWARE\PRIVEVEX\Installationinfo\Noah\v4";
        internal const string VersionVal = "Version";
        /// <summary>
        /// Value name for the installation directory under VersionRegKey, read by
        /// GetNoah4InstallationPath.
        /// </summary>
        private const string InstallVal = "InstallPath";
        private const string NoahLicenseUpgradeExe = "NoahLicenseUpgrade.exe";

        /// <summary>
        /// Backing field written only by the getter above; the setter never updates it, so its
        /// value is meaningful only right after a read of the property.
        /// </summary>
        private static bool _isNoahConfigurable;

        /// <summary>
        /// Placed before and after a module id to form a service-app login name.
        /// MakeServiceAppLoginName and IsServiceAppLoginName both depend on it, so changing it
        /// stops already issued names from being recognised.
        /// </summary>
        public static readonly string ServiceAppLoginNamePreAndSuffix = "*#%";
        public static readonly string RefreshNoahESToken = "-RefreshingNoahESToken";
        /// <summary>
        /// Computed once, when the class is first initialized, from GetTempPathAllUsers; later
        /// changes to the machine temp variables are not seen by the marker-file property.
        /// </summary>
        private static readonly string InstallingFile = Path.Combine(GetTempPathAllUsers(), "n4Installing.dat");
        /// <summary>
        /// Well-known SIDs for the LocalSystem account and the built-in Administrators group. The
        /// Sys/Adm ACL helpers keep only rules for these two SIDs and grant both of them full
        /// control.
        /// </summary>
        private static readonly string[] AdmSIDs = new string[] { "S-1-5-18", "S-1-5-32-544" };
        /// <summary>
        /// Root under the common application data folder; the Logs and ConfigFiles paths are
        /// combined onto it.
        /// </summary>
        private static readonly string NoahDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PRIVEVEX\Noah");
        /// <summary>
        /// Root folder for every backup; RelativeOutPath from BackupFile and BackupLastDateTime is
        /// combined beneath it.
        /// </summary>
        private static string BasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\PRIVEVEX\NOAH\Backup";
        private static string ZipExt = ".zip";

        /// <summary>
        /// Native version query. The caller must first set dwOSVersionInfoSize to the marshalled
        /// size of the structure, as IsMinWindows8 does; a nonzero return means success.
        /// </summary>
        [DllImport("kernel32.Dll", EntryPoint = "GetVersionEx")]
        public static extern short GetVersionEx(ref OSVERSIONINFO o);

        /// <summary>
        /// Passed by reference to the native call, so the field order and the 128-character inline
        /// string must match the native layout exactly; reordering or retyping a field breaks the
        /// marshalling.
        /// </summary>
        public struct OSVERSIONINFO
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
        }

        #region setup domain check
        /*
         * Wanted to set these as static readonly values but did run into a problem that the call returned something different
         * during run and in setup
         */
        private static string UserDNSDomain = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
        /// <summary>
        /// Like the DNS domain field above, this is captured once when the class is first
        /// initialized, so changes to the process environment after that are not seen by the domain
        /// checks.
        /// </summary>
        private static string UserDomain = Environment.GetEnvironmentVariable("USERDOMAIN");
        private static string UserDomainRomaingProfile = Environment.GetEnvironmentVariable("USERDOMAIN_ROAMINGPROFILE");
        /// <summary>
        /// Limits LogDomains to a single log entry per process.
        /// </summary>
        private static bool DomainsHasBeenLogged;

        /// <summary>
        /// Lets the log tell a missing environment variable apart from one that is set to an empty
        /// string.
        /// </summary>
        private static string StringOrNull(string s)
        {
            return s == null ? "<null>" : s;
        }

        private static void LogDomains()
        {
            // The flag is set only after an entry is actually written, so if debug logging is off
            // at the first call, a later call made with debug enabled still logs the domains once.
            if (!DomainsHasBeenLogged && log.IsDebugEnabled)
            {
                log.DebugFormat("Util.LogDomains: UserDNSDomain " + StringOrNull(UserDNSDomain) + ", UserDomain " + StringOrNull(UserDomain) +
                                " UserDomainRomaingProfile " + StringOrNull(UserDomainRomaingProfile));
                DomainsHasBeenLogged = true;
            }
        }

        /// <summary>
        /// Return true if user domain is PRIVEVEX
        /// NB the check is different when call from setup versus from run
        /// </summary>
        /// <param name="calledFromService">If call is from a service which always run under local system</param>
        /// <returns>True if user domain is PRIVEVEX</returns>
        public static bool IsPRIVEVEXDkDomain(bool calledFromService)
        {
            LogDomains(); 
            // A service runs as local system, so only USERDOMAIN is compared for it. The
            // interactive case needs all three variables to match exactly with case-sensitive ==.
            // For example, a matching USERDOMAIN with a null USERDNSDOMAIN gives false for the
            // interactive case but true for a service.
            if (calledFromService) return  UserDomain == "PRIVEVEX";
            else return UserDNSDomain == "PRIVEVEX.LOCAL" && UserDomain == "PRIVEVEX" && UserDomainRomaingProfile == "PRIVEVEX";
        }
        public static bool IsHIMSAUSDomain(bool calledFromService)
        {
            LogDomains();
            // Same two-way rule as the check above, applied to the second set of domain strings.
            if (calledFromService) return UserDomain == "HIMSAUSA";
            else return UserDNSDomain == "HIMSAUSA.EXAMPLE" && UserDomain == "HIMSAUSA" && UserDomainRomaingProfile == "HIMSAUSA";
        }
        public static bool IsPRIVEVEXDomain(bool calledFromService)
        {
            // True when either domain check passes; LogDomains runs inside both checks but still
            // writes only once.
            return IsPRIVEVEXDkDomain(calledFromService) || IsHIMSAUSDomain(calledFromService);
        }

        #endregion
        
        /// <summary>
        /// A service application uses a login name X*#%Y*#%X Where Y is the id of a module e.g. 4001 
        /// for DD and its monitor.
        /// </summary>
        /// <param name="moduleID">Satelite module id</param>
        /// <returns>The special login name for service applications as X*#%Y*#%X</returns>
        public static string MakeServiceAppLoginName(int moduleID)
        {
            // The marker wraps the id on both sides: module id 4001 gives "*#%4001*#%".
            return string.Format("{0}{1}{0}", ServiceAppLoginNamePreAndSuffix, moduleID);
        }
        /// <summary>
        /// Returns true if the login name is a service application login name
        /// </summary>
        /// <param name="loginName">The login name to check</param>
        /// <returns>True if loginname is a service application login name</returns>
        public static bool IsServiceAppLoginName(string loginName)
        {
            int id;
            // A null loginName makes StartsWith throw NullReferenceException, so callers must pass
            // a string.
            int len = ServiceAppLoginNamePreAndSuffix.Length;

            if (loginName.StartsWith(ServiceAppLoginNamePreAndSuffix) && loginName.EndsWith(ServiceAppLoginNamePreAndSuffix))
            {
                // Worked example: "*#%4001*#%" has length 10. Removing the last 3 characters
                // leaves "*#%4001", and the Substring below takes 4 characters from index 3,
                // giving "4001", which parses, so the result is true.
                string s = loginName.Remove(loginName.Length-len);
                s = s.Substring(len, s.Length-len);

                // Only an int-parsable middle counts. "*#%*#%" leaves an empty middle and gives
                // false, as does a middle like "abc". int.TryParse with default styles also
                // accepts a sign and surrounding spaces, so "*#%-5*#%" gives true.
                return int.TryParse(s, out id);
            }
            return false;
        }
        

        #region ByteArray support
        /// <summary>
        /// Hashes the UTF-8 bytes of the text with SHA-256. The 32-byte digest becomes a
        /// 64-character lowercase hex string, so the output length is fixed whatever the input.
        /// </summary>
        private static string ComputeSha256Hash(string rawData)
        {
          // Create a SHA256
          using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create())
          {
            // ComputeHash - returns byte array
            byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawData));

            // Convert byte array to a string
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
              // "x2" pads each byte to two lowercase hex digits, so byte 10 becomes "0a" and every
              // byte adds exactly two characters.
              builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
          }
        }

        //Takes a UTC datetime and returns a session unique ETag
        public static string NoahESEtagUTCMake(DateTime dt, DateTimeKind dateTimeKind)
        {
            // The dateTimeKind argument, not dt.Kind, decides how dt is interpreted; Unspecified
            // is logged and rejected with ArgumentException. The tag depends only on the resulting
            // UTC tick count, so equal instants always give equal tags, in any process.
            DateTime utcNormalized;
            if (dateTimeKind != DateTimeKind.Local && dateTimeKind != DateTimeKind.Utc)
            {
                string s = string.Format("Illegal DateTimeKind {0}", dateTimeKind);
                log.ErrorFormat("Util.NoahESEtagMake: {0}", s);
                throw new ArgumentException(s);
            }

            // For Utc the tick count is hashed as it is; its decimal text is the hash input.
            if (dateTimeKind == DateTimeKind.Utc) return ComputeSha256Hash(dt.Ticks.ToString());

            // ToUniversalTime leaves a value whose Kind is already Utc unchanged, and treats Local
            // or Unspecified values as local time. So a Local value and its UTC equivalent produce
            // the same tag.
            utcNormalized = dt.ToUniversalTime();
            return ComputeSha256Hash(utcNormalized.Ticks.ToString());
        }

        

        #endregion
        
        #region DirctoryFunctions
        public static string GetTempPathAllUsers()
        {
            // The machine-level variables are read, not the user's, so services and users resolve
            // the same folder. Where the machine has none (Mono keeps no machine-level variables),
            // the process's temp path is used.
            string tmp  = Environment.GetEnvironmentVariable("TMP", EnvironmentVariableTarget.Machine);
            // Resolution order: machine TMP if non-empty, else machine TEMP, else the process temp
            // path. Only a null TEMP triggers the last fallback, so a machine TEMP that is set to
            // an empty string is returned as it is.
            return !string.IsNullOrEmpty(tmp) ? tmp : Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.Machine) ?? Path.GetTempPath();
        }

        public static string GetNoahDataPath()
        {
            // Returns the fixed path computed at class initialization; it does not check that the
            // folder exists.
            return NoahDataPath;
        }
        public static string GetNoahDataPathLogs()
        {
            // Same root as GetNoahDataPath plus "Logs"; CleanLogDir builds this same location on
            // its own.
            return Path.Combine(NoahDataPath, "Logs");
        }
        
        public static string GetNoahDataPathConfigFiles()
        {
            return Path.Combine(NoahDataPath, "ConfigFiles");
        }

        public static void DeleteFiles(string path, string filePattern)
        {
            // Only files directly in path that match the Directory.GetFiles wildcard pattern are
            // deleted; subfolders are untouched. A missing directory throws, and the first failed
            // delete stops the remaining deletions.
            DirectoryInfo nDir = new DirectoryInfo(path);

            foreach (FileInfo srcFile in nDir.GetFiles(filePattern))
            {
                srcFile.Delete();
            }
        }

        public static void CopyDir(string sourceDirectory, string targetDirectory, List<string> excludeFiles)
        {
            // Thin wrapper that turns both paths into DirectoryInfo and hands off to the recursive
            // copy.
            DirectoryInfo sourceInfoPath = new DirectoryInfo(sourceDirectory);
            DirectoryInfo targetInfoPath = new DirectoryInfo(targetDirectory);

            CopyDirInfo(sourceInfoPath, targetInfoPath, excludeFiles);
        }

        /// <summary>
        /// Copy a directory recusive to another directory
        /// </summary>
        /// <param name="source">Source dir info</param>
        /// <param name="target">Destination</param>
        /// <param name="excludeFiles">Any file names(no path) in this list is not copied</param>
        public static void CopyDirInfo(DirectoryInfo source, DirectoryInfo target, List<string> excludeFiles)
        {
            // CreateDirectory does nothing when the folder already exists, so copying into an
            // existing target merges the trees, and the overwrite flag on CopyTo replaces files
            // with the same name.
            Directory.CreateDirectory(target.FullName);

            // Copy each file into it’s new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                // Exclusion compares only the bare file name with a case-sensitive List.Contains
                // and applies at every depth, so excluding "a.cfg" skips every file with that
                // exact name in every subfolder.
                if (excludeFiles != null && excludeFiles.Contains(fi.Name))
                {
                    continue;
                }
                if (log.IsDebugEnabled) log.DebugFormat(@"ClientRoot.CopyAll: Copying {0} from {1} to {2}",
                                                   fi.Name, source.FullName, target.FullName);
                fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
            }

            // Copy each subdirectory using recursion
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing folder if it is already there. The
                // recursion then copies that subtree with the same exclusion list, so the call
                // depth equals the depth of the source tree.
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyDirInfo(diSourceSubDir, nextTargetSubDir, excludeFiles);
            }
        }

        /// <summary>
        /// Delete all content of a directory
        /// </summary>
        /// <param name="path">The directoy content to be deleted</param>
        public static void CleanDir(string path)
        {
            // The folder itself is kept. Its files are deleted first, then each subfolder with
            // recursive delete. The first exception propagates and leaves the folder partly
            // cleaned.
            DirectoryInfo di = new DirectoryInfo(path);

            foreach(FileInfo fi in di.GetFiles())
            {
                log.DebugFormat("ClientRoot.CleanDir: Delete file {0}", fi.FullName);
                fi.Delete();
            }

            foreach(DirectoryInfo dirInfo in di.GetDirectories())
            {
                if (log.IsDebugEnabled) log.DebugFormat("ClientRoot.CleanDir: Delete directory {0}", dirInfo.FullName);
                dirInfo.Delete(true); 
            }
        }
        #endregion DirctoryFunctions

        #region Mutex

        /// <summary>
        /// As GlobalLock protecting the Noahserver settings uses GlobalLock() where the securitu mutex is not changed
        /// </summary>
        /// <returns></returns>
        public static string GetServerSettingsMutexName()
        {
            // The "Global\" prefix places the name in the machine-wide namespace, so processes in
            // different sessions, such as a service and a desktop application, open the same
            // mutex.
            return @"Global\PRIVEVEX_NOAH_ServerApplicationStorage_GlobalLock";
        }
        private static void ShowSecurity(MutexSecurity security)
        {
            log.DebugFormat("Util.ShowSecurity: Logging security for mutex");
            // Both explicit and inherited rules are listed, with identities translated to account
            // names so the log shows readable users instead of SIDs.
            foreach (MutexAccessRule rule in security.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount)))
            { 
                log.DebugFormat(@"  User:   {0}", rule.IdentityReference);
                log.DebugFormat(@"  Type:   {0}", rule.AccessControlType);
                log.DebugFormat(@"  Rights: {0}", rule.MutexRights);
            }
        }
        /// <summary>
        /// Changes the mutex acl 
        /// Sets access rules for the mutex like this:
        /// Is there a way to read back the access rules set in a mutex?
        /// Valid combinations and read back value
        ///  Syncronize + SetAccessRule(Everyone, FullControl, Allow) = Deny ?!
        ///  Syncronize + SetAccessRule(Everyone, FullControl, Deny) = Deny
        ///  Syncronize + SetAccessRule(Everyone, ReadPermissions + ChangePermissions, Allow) = Allow
        ///  Syncronize + SetAccessRule(Everyone, ReadPermissions + ChangePermissions, Deny) = Deny ?!
        ///  Synchronize + ReadPermissions + ChangePermissions + SetAccessRule(Everyone, FullControl, Allow) = Deny ?!
        ///  ReadPermissions + ChangePermissions + SetAccessRule(Everyone, FullControl, Allow) = Allow ?!
        ///
        /// The mutex used between MRS and DD avoiding installation during run has the rights Synchronize and FullControl.
        /// The mutex security access is changed to Syncronize
        /// 
        /// mutexRights has FullControl as an alternative
        /// The Es configuration writer (SQLiteDataManager.GetSetupMutex) uses the mutex with FullControl. 
        /// </summary>
        /// <param name="mutexName">The nasme of the mutex</param>
        /// <param name="mutexRights">The rights</param>
        /// <param name="controlType">Allow  or dekny</param>
        /// <returns>True if mutex exists</returns>
        /// 
        public static bool SetMuxAccessRulesToEveryone(string mutexName, MutexRights mutexRights, AccessControlType controlType)
        {
            // Never creates the mutex; it only opens an existing one, asking for just the rights
            // needed to read and write its ACL. The return value reports whether the mutex was
            // found, not whether the ACL change succeeded.
            Mutex testMut = null;
            bool exists = false;
                
            try
            {
                    // TryOpenExisting returns false without throwing when the name does not exist.
                    // If the mutex exists but the requested rights are denied, it throws, the
                    // catch below logs the exception, and exists stays false.
                    exists = Mutex.TryOpenExisting(mutexName, MutexRights.ReadPermissions | MutexRights.ChangePermissions, out testMut);
                    if (log.IsInfoEnabled) log.InfoFormat("Util.SetMuxAccessRules: Mutex {0} {1}", mutexName, exists ? "exists" : "do not exists");

                    if (exists)
                    {
                        // Get a MutexSecurity object that represents the
                        // current access control security for the named
                        // mutex.
                        //
                        MutexSecurity mSec = testMut.GetAccessControl();

                        // Create a new access control rule that allows synchronize with mutex for everyone
                        SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        // The Everyone group is taken from its well-known SID and translated to an
                        // account name, because the rule below is built from that name rather than
                        // from the SID object.
                        NTAccount nTAccount = sid.Translate(typeof(NTAccount)) as NTAccount;

                        string nTAccountKey = nTAccount.ToString();
                        MutexAccessRule rule = new MutexAccessRule(nTAccountKey,
                                                                   mutexRights,
                                                                   controlType);

                        // Add the access control rule to the
                        // MutexSecurity object.
                        mSec.AddAccessRule(rule);

                        // Set the new access control security for
                        // the mutex.
                        testMut.SetAccessControl(mSec);

                        mSec = testMut.GetAccessControl();

                    }
            }
            catch (System.Exception ex)
            {
                log.ErrorFormat("SQLiteDataManager.DoesEagleSetupMutexExist: Exception: {0}", ex);
            }
            finally
            {
            }
     
            // Because exists was set before the ACL work, a failure after the mutex was opened is
            // logged and the method still returns true.
            return exists;
        }

#endregion //Mutex
 
        #region Disk information

        public static string GetBootDirctory()
        {
            try
            {
                // The first WMI boot-configuration instance with a non-null BootDirectory decides
                // the result. Any exception, or no usable instance, is logged and gives null.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BootConfiguration");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    object dir = wmi_HD["BootDirectory"];

                    if (dir != null)
                    {
                        string s = (string)dir;
                        if (log.IsDebugEnabled) log.DebugFormat("Util.GetBootDirctory: BootDirectory {0}", s);
                        return s + "-xx"; //height - Add xx for testing, path always start with C:\\
                    }
                    // An instance whose BootDirectory is null is logged, and the loop moves on to
                    // the next instance.
                    log.ErrorFormat("Util.GetBootDirctory: Unexpected null returned");
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.GetBootDirctory: Exception caught: {0}", e);
            	return null;
            }

            log.ErrorFormat("Util.GetBootDirctory: Failed to find boot directory");
            return null;
        }

        /// <summary>
        /// Returns the drive letter the path is mapped to. 
        /// </summary>
        /// <param name="Path">The path to start with drive letter </param>
        /// <returns>The drive letter path is mapped to</returns>
        public static string GetBootDriveLetter(string Path) 
        {
            //Checks Path with the correct letter for servers dir
            if (Path == null || Path.Length < 2 || Path[1] != ':' || !StartWithAtoZ(Path)) return null;
            // The input must be at least two characters, start with an ASCII letter and have ':'
            // second; otherwise the result is null. "C:\Windows" gives "C", while "1:\x", "C" and
            // null give null. Only the first character is used, so any text after the drive
            // designator has no effect.
            return Path.Substring(0,1);
        }
        public static string GetBootDriveSerialNo()
        {
            Object o;

            try
            {
                // Chains the boot directory lookup and the drive-letter extraction; either step
                // can yield null, which skips the WMI disk query and falls through to the failure
                // log and null.
                string s = GetBootDriveLetter(GetBootDirctory());
                if (s != null)
                {
                    // Both sides are lower-cased with the invariant culture, so the comparison
                    // ignores case: "C" becomes "c:", which matches a DeviceID of "C:".
                    s = (s + ":").ToLower(CultureInfo.InvariantCulture);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDisk");
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {

                        if ((o = wmi_HD["DeviceID"]) != null)
                        {
                            if (((string)o).ToLower(CultureInfo.InvariantCulture) == s)
                            {
                                // The serial comes back as WMI reports it. A null property casts
                                // to a null string, which is returned directly without the final
                                // failure log.
                                string sn = (string)wmi_HD["VolumeSerialNumber"];
                                if (log.IsDebugEnabled) log.DebugFormat("Util.GetBootDriveSerialNo: SerialNo {0}", sn);
                                return sn;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.GetBootDriveSerialNo: Exception caught: {0}", e);
                return null;
            }

            log.ErrorFormat("Util.GetBootDriveSerialNo: Failed to find serial number");
            return null;
        }


        #endregion //Disk Information

        #region File and directory access

        /// <summary>
        /// Restricts the access to a file to local system and administrators only
        /// </summary>
        /// <param name="path">The file path</param>
        public static void SetFileAccessSysAdm(string path)
        {
            // SetAccessRuleProtection(true, false) stops inheritance and drops inherited rules
            // from the in-memory security object. Explicit rules for other SIDs are then removed,
            // and both AdmSIDs get full control. Nothing changes on disk until SetAccessControl,
            // and any failure, such as lacking the right to change the ACL, propagates to the
            // caller.
            FileSecurity security = File.GetAccessControl(path);
            security.SetAccessRuleProtection(true, false);
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                // Rules were requested as SecurityIdentifier, so IdentityReference.Value is the
                // SID string and can be compared directly with AdmSIDs.
                if (!AdmSIDs.Contains(rule.IdentityReference.Value)) security.RemoveAccessRule(rule);
            }
            foreach (string sid in AdmSIDs)
            {
                // SetAccessRule replaces any existing allow rule for the same SID, so calling this
                // twice still leaves one full-control rule per SID.
                security.SetAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid), FileSystemRights.FullControl, AccessControlType.Allow));
            }
            File.SetAccessControl(path, security);
        }

        /// <summary>
        /// Restricts the access to a directory to local system and administrators only
        /// </summary>
        /// <param name="path">The directory path</param>
        public static void SetDirectoryAccessSysAdm(string path)
        {
            // Same sequence as the file variant, applied to a directory.
            DirectorySecurity security = Directory.GetAccessControl(path);
            security.SetAccessRuleProtection(true, false);
            foreach (FileSystemAccessRule rule in security.GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (!AdmSIDs.Contains(rule.IdentityReference.Value)) security.RemoveAccessRule(rule);
            }
            foreach (string sid in AdmSIDs)
            {
                // ContainerInherit with ObjectInherit and no propagation limits makes both
                // full-control rules apply to the folder, its subfolders and its files, so content
                // created later inherits the restriction.
                security.SetAccessRule(new FileSystemAccessRule(new SecurityIdentifier(sid), FileSystemRights.FullControl,
                                                                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                                PropagationFlags.None, AccessControlType.Allow));
            }
            Directory.SetAccessControl(path, security);
        }

        public static void CreateFileAccessSysAdm(string path)
        {
            try
            {
                // File.Create truncates an existing file to zero length, and the using closes the
                // handle before the ACL is rewritten.
                using (File.Create(path))
                {
                }
                SetFileAccessSysAdm(path);
            }
            catch (Exception e)
            {
                // Any failure in creating the file or setting its ACL is logged with the path and
                // rethrown to the caller.
                log.ErrorFormat("Util.CreateFileAccessSysAdm: Failed path: {0}, Exception {1}", path, e);
                throw;
            }
        }

        public static void CreateDirectoryAccessSysAdm(string path)
        {
            try
            {
                // CreateDirectory does nothing for an existing folder, so calling this on an
                // existing directory still restricts its ACL.
                Directory.CreateDirectory(path);
                SetDirectoryAccessSysAdm(path);
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.CreateDirectoryAccessSysAdm: Failed path: {0}, Excpetion {1}", path, e);
                throw;
            }
        }

        #endregion //File and directory access

        #region Machine information
        /// <summary>
        /// Gets the mainboard serial no that the user can not change, needs VM-Ware tools
        /// </summary>
        /// <returns>The Serialnumber as a string</returns>
        public static string GetMainBoardSerialNo()
        {
            Object o;

            try
            {
                // Returns the first base-board instance whose SerialNumber is a non-empty string.
                // Empty serials are skipped. Null is returned when none qualifies, but the error
                // is logged only when an exception occurs.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    if ((o = wmi_HD["SerialNumber"]) != null)
                    {
                        var ret = (string)o;
                        if (ret.Length > 0) return ret;
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.GetMainBoardSerialNo: Exception caught: {0}", e);
            }
            return null;
        }
        #endregion //Machine information

        #region Support for string and obect comparison

        private static bool StartWithAtoZ(string str)
        {
            if (str == null) return false;
            // The anchored pattern accepts only ASCII letters A-Z or a-z as the first character;
            // an empty string does not match.
            return System.Text.RegularExpressions.Regex.IsMatch(str, "^[a-zA-Z]");
        }

        #endregion Object support

        #region Object comparison
        public static bool CompareDateTimePrecisionSeconds(DateTime dt1, DateTime dt2)
        {
            // Only the calendar fields down to whole seconds are compared; fractions and Kind are
            // ignored. So 10:00:00.100 and 10:00:00.900 are equal, while 10:00:00.900 and
            // 10:00:01.100 differ even though they are only 0.2 s apart.
            return dt1.Year == dt2.Year &&
                   dt1.Month == dt2.Month &&
                   dt1.Day == dt2.Day &&
                   dt1.Hour == dt2.Hour &&
                   dt1.Minute == dt2.Minute &&
                   dt1.Second == dt2.Second;
        }

        public static bool CompareObjects(object was, object expected, string[] ignoreProps)
        {
            // Recursive structural equality. Both values must have exactly the same runtime type.
            // Public non-string classes are compared property by property, arrays by rank, length
            // and element, and everything else by the final expression. Null inputs skip straight
            // to that final expression.
            if (was != null && expected != null)
            {
                // Exact type identity is required, so a boxed int compared with a boxed long is
                // logged as a type difference and gives false even when the numbers are equal.
                if (was.GetType() != expected.GetType())
                {
                    log.ErrorFormat("Util.CompareObjects: Different types: expected type {0} compared with {1}", expected.GetType(), was.GetType());
                    return false;
                }
                Type wasType = was.GetType();
                // Type.IsPublic is false for nested types, even public nested ones, so instances
                // of nested classes skip the property walk and are compared by the final
                // expression instead.
                if (was.GetType().IsClass && was.GetType() != typeof(string) && wasType.IsPublic)
                {
                    List<string> ignorePropsList = new List<string>();
                    if (ignoreProps != null)
                    {
                        ignorePropsList = new List<string>(ignoreProps);
                    }

                    // GetProperties returns the public instance properties, and each one is read
                    // on both objects and compared recursively; the first difference is logged by
                    // name and ends the comparison with false.
                    foreach (PropertyInfo prop in was.GetType().GetProperties())
                    {
                        // ignoreProps is passed down unchanged, so a listed name is skipped at
                        // every nesting level, not only on the top-level object.
                        if (!ignorePropsList.Contains(prop.Name))
                        {
                            object was_prop = was.GetType().GetProperty(prop.Name).GetValue(was, null);
                            object expected_prop = expected.GetType().GetProperty(prop.Name).GetValue(expected, null);

                            if (!CompareObjects(was.GetType().GetProperty(prop.Name).GetValue(was, null),
                                 expected.GetType().GetProperty(prop.Name).GetValue(expected, null), ignoreProps))
                            {
                                log.ErrorFormat("Util.CompareObjects: Error comparing property {0}", prop.Name);
                                return false;
                            }
                        }
                    }
                    return true;
                }
                else if (was.GetType().IsArray && was.GetType() != typeof(string))
                {
                    // The rank is compared here and the length below, before the elements are
                    // compared one by one.
                    if (was.GetType().GetArrayRank() != expected.GetType().GetArrayRank())
                    {
                        return false;
                    }
                    if (was is Array && expected is Array)
                    {
                        Array a1 = (Array)was;
                        Array a2 = (Array)expected;
                        // Length is the total element count, so arrays of the same rank but
                        // different sizes stop here, before any element is read.
                        if (a1.Length != a2.Length) return false;

                        for (int i = 0; i < a1.Length; i++)
                        {
                            // Elements are compared in order with the same ignore list, and the
                            // first unequal pair returns false.
                            if (!CompareObjects(a1.GetValue(i), a2.GetValue(i), ignoreProps))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                    return false;
                }
            }
            // Final rule for non-composite values. Two nulls are equal by reference. One null
            // gives false, because a null was is never dereferenced and Equals(null) is false. Two
            // DateTimes that differ only below one second count as equal. Everything else uses
            // was.Equals.
            return was == expected || (was is DateTime && expected is DateTime && CompareDateTimePrecisionSeconds((DateTime)was, (DateTime)expected)) || (was != null && was.Equals(expected));
        }
#endregion //Object comparison

        #region Error checking
        
        /// <summary>
        /// Returns true if the exception is caused by Belikov.GenuineChannels
        /// </summary>
        /// <param name="e">The exception to checl</param>
        /// <returns>True if the exception is caused by Belikov.GenuineChannels</returns>
        public static bool IsGenuineChannelException(Exception e)
        {
            // Matching uses the prefix of the exception type's full name, so the defining assembly
            // need not be referenced. Inner exceptions are not inspected, and a null argument
            // throws NullReferenceException.
            return e.GetType().ToString().StartsWith("Belikov.GenuineChannels.GenuineExceptions");
        }
        

        /// <summary>
        /// Checks if the input hostname/ip is the localhost by resolving the input to its ip adress(es) by using
        /// Dns.GetHostAddresses  and comparing each resolved address with IPAddress.IsLoopback() and
        /// each local ip adress resolved from the local host name.
        /// If any address is a loopback or any address is a local adresss the input 
        /// hostNameOrAddress is judged as localhost
        /// </summary>
        /// <param name="hostNameOrAddress"></param>
        /// <returns>True is input hostname/ip is the localhost</returns>
        public static bool IsLocalhost(string hostNameOrAddress)
        {
            // Null or empty input returns false without any DNS work.
            if (string.IsNullOrEmpty(hostNameOrAddress)) return false;

            try
            {
                // Both lookups may go out to DNS. An unresolvable name throws, which is logged and
                // gives false instead of propagating.
                IPAddress[] hostIPs = Dns.GetHostAddresses(hostNameOrAddress);
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                return hostIPs.Any(hostIP => IPAddress.IsLoopback(hostIP) || localIPs.Contains(hostIP));
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Util.IsLocalhost: Exception {0}", ex);
                return false;
            }
        }
        #endregion //Error checking


        #region Array manipulation support

        /// <summary>
        /// Make an array of any type a string of form [nElements Element0, Element1]
        /// </summary>
        /// <typeparam name="T">Any type</typeparam>
        /// <param name="NumberFormat">Format for number of elements in array</param>
        /// <param name="NoElementsText">Text if array is empy or null</param>
        /// <param name="a">Array to print</param>
        /// <returns></returns>
        public static string ArrayToCommaSepString<T>(T[] a, string NumberFormat, string NoElementsText)
        {
            // Null and empty arrays both return NoElementsText unchanged.
            if (a == null || a.Length == 0) return NoElementsText;

            string s = "";
            // With NumberFormat "{0} items:" and {1, 2, 3}, the prefix is "3 items: ", and after
            // the elements are joined and trimmed the result is "3 items: 1, 2, 3". A null
            // NumberFormat gives just "1, 2, 3".
            if (NumberFormat != null) s = String.Format(NumberFormat, a.Length) + " ";
            foreach (T x in a) s += String.Format("{0}, ", x);
            return s.TrimEnd(new char[]{' ', ','});
        }
        public static byte[] CombineByteArrays(params byte[][] arrays)
        {
            // The total length is summed first so the result is allocated once. A null inner array
            // throws before anything is copied.
            byte[] result = new byte[arrays.Sum(x => x.Length)];
            int offset = 0;
            foreach (byte[] array in arrays)
            {
                Buffer.BlockCopy(array, 0, result, offset, array.Length);
                // The offset advances by each array's length: for {1, 2} and {3}, the second array
                // lands at index 2 of a 3-byte result.
                offset += array.Length;
            }
            return result;
        }

        public static byte[] GetByteArrayChunk(byte[] data, int offset, int size)
        {
            // The size is clamped to the bytes left: with 10 bytes, offset 8 and size 4, only 2
            // bytes are copied. The offset must not exceed data.Length, because a negative size
            // makes the array allocation throw.
            if (offset + size > data.Length) size = data.Length-offset;
            byte[] res = new byte[size];
            Buffer.BlockCopy(data, offset, res, 0, size);
            return res;
        }
        public static byte[][] GetByteArrayChunks(byte[] data, int size)
        {
            // Ceiling division: 10 bytes with size 4 gives n = 2, the remainder raises it to 3,
            // and the chunks hold 4, 4 and 2 bytes. Empty data gives zero chunks, and a size of 0
            // throws DivideByZeroException here.
            int n = data.Length/size;
            if (data.Length % size != 0) n++;

            var arr = new byte[n][];

            for (int i = 0; i < n; ++i)
                arr[i] = GetByteArrayChunk(data, (int)i * size, size);
            return arr;
        }
        #endregion
        
        #region Reading and writing registry values
        /// <summary>
        /// Get the value at baseKey/key as a string. If key cannot be opened, hive not found ...
        /// this function returns null
        /// 
        /// When using the Microsoft registry functions the default behaviour is not to look in WOW6432Node
        /// for 32 bit programs so we need to open the key like this
        /// </summary>
        /// <param name="hive">The hive</param>
        /// <param name="baseKey">The base key</param>
        /// <param name="key">The key</param>
        /// <returns>The value of registry into as object or null if reading failed</returns>
        public static object GetRegistryValue32 (RegistryHive hive, string baseKey, string key)
        {
            object res = null;
            
            // The 32-bit view is used whatever the bitness of the process. A missing key is logged
            // and gives null, a missing value gives null without a log entry, and other registry
            // exceptions propagate.
            using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).OpenSubKey(baseKey, false))
            {
                if (rk != null)
                {
                    res = rk.GetValue(key);
                }
                else
                {
                    log.ErrorFormat("Util.GetRegistryValue32: Failed to read value from baseKey {0}, key {1}", baseKey, key);
                }
            }
            return res;
        }

        public static bool SetRegistryValue32(RegistryHive hive, string baseKey, string key, object val)
        {
            bool res = false;
            // The key is opened writable but never created: a missing key is logged and gives
            // false. SetValue creates or overwrites the value, taking its registry type from the
            // runtime type of val.
            using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32).OpenSubKey(baseKey, true))
            {
                if (rk != null)
                {
                    rk.SetValue(key, val);
                    res = true;
                }
                else
                {
                    log.ErrorFormat("Util.SetRegistryValue32: Failed to set value {0} in baseKey {1}, key {2}", val, baseKey, key);
                }
            }
            return res;
        }
        #endregion //Readind and writing registry value

        #region Noah version and install information
        public static readonly String HWVersionPrefix = "HWV_";
        public static readonly int    HWVersion = 2;

		/// <summary>
		/// These two static lists are handed out directly by GetNoahAndWebAPIVersions, so a caller
		/// that modifies them changes them for every later caller in the process.
		/// </summary>
		private static List<string> WebAPIVersions = new List<string>() { "1.7" };
        private static List<string> NoahSupportedWEBAPIVersions = new List<string>() { "1.0", "1.1", "1.2", "1.3", "1.4", "1.5", "1.6", "1.7" };


        /// <summary>
        /// Retreives the Noah API and supported Web API version numbers
        /// </summary>
        /// <param name="noahVersion"></param>
        /// <param name="webAPIVersions"></param>
        /// <param name="supportedWebAPIVersions"></param>
        public static void GetNoahAndWebAPIVersions(out string noahVersion, out List<string> webAPIVersions, out List<string> supportedWebAPIVersions)
        {
            // A new NoahVersion reads the registry on every call, so the version reported reflects
            // the current registry value.
            noahVersion = new NoahVersion().ToString();
            webAPIVersions = WebAPIVersions;
            supportedWebAPIVersions = NoahSupportedWEBAPIVersions;
        }
        /// <summary>
        /// Structure to hold information about noah version
        /// </summary>
        [Serializable]
        public class NoahVersion
        {
            public NoahVersion()
            {
                int fileMajorPart;
                int fileMinorPart;
                int fileBuildPart;
                int filePrivatePart;
                string patchVersion;

                GetNoahVersion(out fileMajorPart, out fileMinorPart, out fileBuildPart, out filePrivatePart, out patchVersion);
                SetVersionValues(fileMajorPart, fileMinorPart, fileBuildPart, filePrivatePart, patchVersion);

            }
            public NoahVersion(int fileMajorPart, int fileMinorPart, int fileBuildPart, int filePrivatePart, string patchVersion)
            {
                SetVersionValues(fileMajorPart, fileMinorPart, fileBuildPart, filePrivatePart, patchVersion);
            }

            private void SetVersionValues(int fileMajorPart, int fileMinorPart, int fileBuildPart, int filePrivatePart, string patchVersion)
            {
                FileMajorPart = fileMajorPart;
                FileMinorPart = fileMinorPart;
                FileBuildPart = fileBuildPart;
                FilePrivatePart = filePrivatePart;
                PatchVersion = patchVersion;
            }

            public override string ToString()
            {
                return string.Format("{0}.{1}.{2}.{3}{4}", FileMajorPart, FileMinorPart, FileBuildPart, FilePrivatePart,
                                     (PatchVersion != null && PatchVersion != "") ? " Patch version: " + PatchVersion : "");
            }
            /// <summary>
            /// Setters are private, so after construction only SetVersionValues can change the
            /// parts.
            /// </summary>
            public int FileMajorPart { get; private set; }
            public int FileMinorPart { get; private set; }
            public int FileBuildPart { get; private set; }
            public int FilePrivatePart { get; private set; }
            public string PatchVersion { get; private set; }
        }

        public static void GetNoahVersion(out int FileMajorPart, out int FileMinorPart, out int FileBuildPart, out int FilePrivatePart, out string PatchVersion)
        {
            // Outputs start at zeros and an empty patch, and PatchVersion is not assigned again
            // below, so it always comes back empty from this method.
            PatchVersion = "";
            FileMajorPart = FileMinorPart = FileBuildPart = FilePrivatePart = 0;

            // The value must be a string. A registry value of another kind makes this cast throw
            // InvalidCastException, which propagates, because this method has no try block.
            var s = (string)GetRegistryValue32(RegistryHive.LocalMachine, VersionRegKey, VersionVal);
            if (s != null)
            {
                var v = s.Split(new char[] { '.' });
                // Exactly four dot-separated parts are required: "4.12.3" is logged as illegal and
                // leaves zeros. A non-numeric part such as "4.x.3.1" makes Convert.ToInt32 throw
                // FormatException, which propagates.
                if (v.Length == 4)
                {
                    FileMajorPart = Convert.ToInt32(v[0]);
                    FileMinorPart = Convert.ToInt32(v[1]);
                    FileBuildPart = Convert.ToInt32(v[2]);
                    FilePrivatePart = Convert.ToInt32(v[3]);
                }
                else
                {
                    log.ErrorFormat("Util.GetNoahVersion: Value key {0}, key {1} caontains illegal value {2}", VersionVal, VersionRegKey, s);
                }
            }
            else
            {
                log.ErrorFormat("Util.GetNoahVersion (1): Value key {0} do not exist in key {1}", VersionVal, VersionRegKey);
            }
        }
        public static string GetNoah4InstallationPath()
        {
            string res = null;

            try
            {
                // Any exception, including a non-string value failing the cast, is caught and
                // logged, so callers only ever see a path or null.
                res = (string)GetRegistryValue32(RegistryHive.LocalMachine, VersionRegKey, InstallVal);
                if (res == null)
                {
                    if (log.IsDebugEnabled) log.DebugFormat("Util.GetNoah4InstallationPath: Failed to get value for VersionRegKey {0}, InstallVal {1} ",
                                                            VersionRegKey, InstallVal);
                }
            }
            catch (System.Exception e)
            {
                log.ErrorFormat("Util.GetNoah4InstallationPath:  VersionRegKey {0}, InstallVal {1} caused an exception: {2}", VersionRegKey, InstallVal, e);
            }

            return res;
        }

        /// <summary>
        /// Retruns the base path for Noah schemas
        /// </summary>
        /// <returns></returns>
        public static string GetSchemaFolderBase()
        {
            // Built independently of NoahDataPath with different casing of the vendor folder;
            // Windows paths are case-insensitive, so both lead to the same folder tree.
            var schemaPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Privevex\Noah\Schemas");
            if (log.IsDebugEnabled) log.DebugFormat("Util.GetSchemaFolderBase: SchemaDir {0}", schemaPath);
           
            return schemaPath;
        }

        /// <summary>
        /// Retruns the path for system update
        /// </summary>
        /// <returns></returns>
        public static string GetSystemUpdatePath()
        {

            string sysUpdatePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Privevex\Noah\SystemUpdate");
            if (log.IsDebugEnabled) log.DebugFormat("Util.GetSystemUpdatePath: SystemUpdate {0}", sysUpdatePath);

            return sysUpdatePath;
        }
        #endregion //End Noah version and install

        #region Noah in process info

        /// <summary>
        /// Caller must be an executable signed with the PRIVEVEX certificate
        /// </summary>
        /// <returns></returns>
        static internal bool ValidateCaller()
        {
            // Compares the public-key token of the process's entry assembly with that of this
            // assembly, so both must be signed with the same key. An unsigned entry assembly has
            // an empty token and fails at once.
            var pkEntryAssambly = Assembly.GetEntryAssembly().GetName().GetPublicKeyToken();
            if (pkEntryAssambly == null || pkEntryAssambly.Length == 0) return false; //unsigned gets an empty key

            var pkExecutingAssembly = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
            return pkExecutingAssembly.SequenceEqual(pkEntryAssambly);
        }

        public static string GetTotalTime()
        {
            // When Common.ValidateCaller fails, only the local time of day in braces, such as
            // "{14:05:09}", is returned. Otherwise the ArrayUtil result is returned behind a fixed
            // text prefix.
            if (!Common.ValidateCaller()) return "{" + DateTime.Now.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return String.Format(@"encryption mode= engine default; {0}", a.GetTotalTime());
        }

        public static string GetTotalTimeX()
        {
            // Same gate and fallback as GetTotalTime, but the ArrayUtil result is returned without
            // a prefix.
            if (!Common.ValidateCaller()) return "{" + DateTime.Now.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return a.GetTotalTimeX();
        }

        public static string GetTotalTimeXx()
        {
            if (!Common.ValidateCaller()) return "{" + DateTime.Now.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return a.GetTotalTimeXx();
        }

        public static string GetExtendedTime()
        {
            // The fallback here uses UtcNow, whereas the Total variants and GetExtendedTimeXx use
            // local time.
            if (!Common.ValidateCaller()) return "{" + DateTime.UtcNow.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return String.Format(@"encryption mode= engine default; {0}", a.GetExtendedTime());
        }

        public static string GetExtendedTimeX()
        {
            // UTC fallback like GetExtendedTime, and the ArrayUtil result is returned without the
            // prefix.
            if (!Common.ValidateCaller()) return "{" + DateTime.UtcNow.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return a.GetExtendedTimeX();
        }

        public static string GetExtendedTimeXx()
        {
            // The fallback for this variant uses local time, unlike the other two Extended
            // variants.
            if (!Common.ValidateCaller()) return "{" + DateTime.Now.ToString("HH:mm:ss") + "}";
            var a = new ArrayUtil();
            return a.GetExtendedTimeXx();
        }
        #endregion //Noah in process information

        #region Noah audit trail

        /// <summary>
        /// Returns the path of the license upgrade executable in the installation directory
        /// </summary>
        /// <returns>License upgrade executable path or null if the installation path is unknown</returns>
        public static string GetNoahLicenseUpgradePath()
        {
            // A null install path propagates as null instead of producing a bare file name.
            string s = GetNoah4InstallationPath();
            if (s != null)
                return Path.Combine(s, NoahLicenseUpgradeExe);

            return null;
        }

        /// <summary>
        /// Clean log for debug, Used by modules and by server
        /// </summary>
        public static bool CleanLogDir(string[] omitFiles)
        {
            var hasDeletedAll = true;
            bool doDelete;
            // Same folder as GetNoahDataPathLogs, built separately. A missing folder makes
            // EnumerateFiles throw outside the per-file try, so the exception reaches the caller.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVEVEX" + Path.DirectorySeparatorChar + "Noah" + Path.DirectorySeparatorChar + "Logs");
            
            // "*.log*" also matches rolled files such as "server.log.1".
            foreach (string file in Directory.EnumerateFiles(path, "*.log*"))
            {
                try
                {
                    doDelete = true;
                    if (omitFiles != null)
                    {
                        for (int i = 0; i < omitFiles.Length; i++)
                        {
                            // Matching is a case-insensitive suffix test on the full path, so
                            // omitting "server.log" also keeps "myserver.log", while
                            // "server.log.1" is still deleted.
                            if (file.ToLower(CultureInfo.InvariantCulture).EndsWith(omitFiles[i].ToLower(CultureInfo.InvariantCulture)))
                            {
                                if (log.IsInfoEnabled) log.InfoFormat("Util.CleanLogDir: Not deleting {0}", omitFiles[i]);
                                doDelete = false;
                                break;
                            }
                        }
                    }
                    if (doDelete)
                    {
                        // The delete is handed to Retry.Do with a 0.25 second interval and a count
                        // of 10. A failure that still escapes is caught below, marks the overall
                        // result false and does not stop the remaining files.
                        Retry.Do(() => File.Delete(file), TimeSpan.FromSeconds(0.25), 10);
                        if (log.IsDebugEnabled) log.DebugFormat("Util.CleanLogDir: Deleted File: {0}", file);
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Util.CleanLogDir: Failed to delete {0}, Exception: {1}", file, e);
                    hasDeletedAll = false;
                }
            }
            return hasDeletedAll;
        }

        #endregion //Noah AuditTrail

        #region Systemsupport
        /// <summary>
        /// Start a system service
        /// </summary>
        /// <param name="serviceName">The name of the servcie</param>
        /// <param name="timeoutMilliseconds">Max timeout in ms</param>
        /// <param name="wasRunning">True if it was running when called</param>
        /// <param name="serviceStatus">The status after calling</param>
        /// <returns>True if started</returns>
        public static bool StartService(string serviceName, int timeoutMilliseconds, out bool wasRunning, out ServiceControllerStatus serviceStatus)
        {
            ServiceController service = new ServiceController(serviceName);

            // A service that is already running is left alone and reported with wasRunning true.
            // An unknown service name throws InvalidOperationException when Status is first read.
            wasRunning = (ServiceControllerStatus.Running == service.Status);

            if (service.Status != ServiceControllerStatus.Running)
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Start();
                // WaitForStatus throws System.ServiceProcess.TimeoutException if the service is
                // not running within the timeout, so that case surfaces as an exception instead of
                // a false return.
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            serviceStatus = service.Status;
            return (ServiceControllerStatus.Running == service.Status);
        }

        /// <summary>
        /// Stop a system service
        /// </summary>
        /// <param name="serviceName">The name if teh service</param>
        /// <param name="timeoutMilliseconds">Max timeout in miliseconds</param>
        /// <param name="wasStopped">True if it was stopped before this call</param>
        /// <param name="serviceStatus">The status after calling</param>
        /// <returns></returns>
        public static bool StopService(string serviceName, int timeoutMilliseconds, out bool wasStopped, out ServiceControllerStatus serviceStatus)
        {
            ServiceController service = new ServiceController(serviceName);

            // Mirrors StartService: an already stopped service is not touched, and a timeout while
            // waiting throws instead of returning false.
            wasStopped = (service.Status == ServiceControllerStatus.Stopped);
            if (service.Status != ServiceControllerStatus.Stopped)
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMilliseconds);

                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            serviceStatus = service.Status;
            return (ServiceControllerStatus.Stopped == service.Status);
        }

        /// <summary>
        /// Check if OS version is Win8 or better
        /// </summary>
        /// <returns>True if OS is Win8 or later, Null if getting info failed</returns>
        public static bool? IsMinWindows8()
        {
            OSVERSIONINFO os = new OSVERSIONINFO();
            // The native call checks this size field to learn which structure it was given, so it
            // must be set before the call.
            os.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFO));

            // A zero return means the native call failed, which is logged and reported as null
            // instead of false.
            if ( Util.GetVersionEx(ref os) != 0 )
                return os.dwMajorVersion >= 6 && os.dwMinorVersion >= 2;

            log.ErrorFormat("Util.Windows8OrGreater: Failed to retrieve Windows version information");
            return null;
        }

        /// <summary>
        /// Returns if the OS process architecture is 32 bit or 64 bit
        /// </summary>
        /// <returns>the OS architecture</returns>
        public static int getOSArchitectureLegacy()
        {
            // Reports the bitness of the operating system, not of the process: a 32-bit process on
            // 64-bit Windows still gets 64.
            return Environment.Is64BitOperatingSystem ? 64 : 32;
        }

        /// <summary>
        /// Get the verbose operating system version name as string
        /// </summary>
        /// <returns>String of OS version or Environment.OSVersion.ToString() if it fails</returns>
        public static string OSVersionString()
        {
            try
            {
                using (WMIHelper helper = new WMIHelper("SELECT * FROM Win32_OperatingSystem"))
                {
                    // VersionVal is reused here as the WMI property name "Version".
                    List<Dictionary<string, object>> queryResult = helper.GetWMIProperties(
                        new[] { "Caption", VersionVal, "CSDVersion", "BuildNumber" }, null);

                    if(queryResult != null && queryResult.Count>0)
                    {
                        // The first result row's four fields are joined with spaces and "Build". A
                        // missing CSDVersion concatenates as empty, leaving a double space. Any
                        // exception or empty result falls back to Environment.OSVersion.
                        return queryResult[0]["Caption"] + " " + queryResult[0][VersionVal] + " " +
                               queryResult[0]["CSDVersion"] + " Build " + queryResult[0]["BuildNumber"];
                    }
                }
            }
            catch (Exception)
            {
                
                
            }
                
            return Environment.OSVersion.ToString();
        }

        /// <summary>
        /// Returns all ip addresses of the local host
        /// </summary>
        /// <returns>Comma separated addresses</returns>
        private static string GetIPAddresses()
        {
            try
            {
                IPHostEntry host;
                IPAddress[] localIPs;
                string nonLocalAdd;
            
                // An empty host name resolves the local machine. Every address it returns,
                // loopback and link-local included, is joined with ", ".
                host = Dns.GetHostEntry("");
                localIPs = host.AddressList;

                string nonLocalAddresses = "";
                foreach (IPAddress ip in host.AddressList) { if (nonLocalAddresses != "") nonLocalAddresses += ", "; nonLocalAddresses += ip; };
                nonLocalAdd = nonLocalAddresses.Trim();
                return nonLocalAdd;
            }
            catch (Exception e)
            {
                // Even the error logging is wrapped, so this method never throws and returns an
                // empty string on failure.
                try
                {
                    log.ErrorFormat("GetIPAddresses: Exception caughr {0}", e.ToString());
                }
                catch (Exception)
                {
                    
                }
            }
            return "";
        }
        /// <summary>
        /// Get selected systeminfo on arrays   assembly version given by FileName
        /// </summary>
        /// <param name="SubSystemName"></param>
        /// <returns></returns>
        public static string[] GetSystemInfo(string SubSystemName)
        {
            // The current process's main executable supplies the file version reported in the
            // first line.
            return GetSystemInfo(SubSystemName, Process.GetCurrentProcess().MainModule.FileName);
        }

        public static string[] GetSystemInfo(string SubSystem, string AssemblyOrExePath)
        {
            // Seven fixed lines are produced. Any exception while building them discards the lot
            // and returns null instead of a partial array.
            var si = new string[7];
            string fileVersion = "";
            try
            {
                if (AssemblyOrExePath != null && AssemblyOrExePath != "")
                {
                    // The file-version suffix is added only when the path exists. A missing or
                    // empty path leaves it out, and no error is raised.
                    if (File.Exists(AssemblyOrExePath)) fileVersion = string.Format(", file version of {0} is {1}", Path.GetFileName(AssemblyOrExePath), FileVersionInfo.GetVersionInfo(AssemblyOrExePath).FileVersion);
                }

                si[0] = string.Format("{0} version {1} starting{2}", SubSystem, new NoahVersion().ToString(), fileVersion);
                si[1] = string.Format("CmdLine: {0}", Environment.CommandLine);
                si[2] = string.Format("OS: {0}, Processor architecture {1}", OSVersionString(), getOSArchitectureLegacy());
                si[3] = string.Format(@"DomainName: {0}, MachineName: {1}, NoOfProcessors: {2}, UserName: {3}",
                                  Environment.UserDomainName, Environment.MachineName, Environment.ProcessorCount, Environment.UserName);
                si[4] = string.Format(@"ProcessID: {0}, IP Addresses: {1}", Process.GetCurrentProcess().Id, GetIPAddresses());
                si[5] = string.Format(@".NET Release: {0}", Get45PlusFromRegistry());
                // The offset is local time minus its UTC conversion, in hours: 1 at UTC+01:00, and
                // -5.5 at UTC-05:30.
                si[6] = string.Format(@"Log time stamps is in UTC, local time is {0}, Difference between local time and UTC is {1} hour(s)", DateTime.Now, DateTime.Now.Subtract(TimeZoneInfo.ConvertTimeToUtc(DateTime.Now)).TotalHours);
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.GetSystemInfo: Exception caught {0}", e.ToString());
                return null;
            }
            return si;
        }

        /// <summary>
        /// Checks the .NET framework version  from regiestry
        /// </summary>
        /// <returns>The .NET 4 release number or an empty string</returns>
        private static string Get45PlusFromRegistry()
        {
            // Reads the Release value through the 32-bit view and returns its text, or an empty
            // string when the key or value is missing.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    return ndpKey.GetValue("Release").ToString();
                }
                return string.Empty;
            }
        }
		#endregion //System support


		#region Serialization
		/// <summary>
		/// Cannot make XML seralization of Hashtable etc work. Gave up
		/// </summary>
		/// <param name="o">Objecct to encode</param>
		/// <returns>UTF8 byte array</returns>
		public static Byte[] EncodeObjectXMLByteArray(object o)
        {
            // Null input gives null. The serializer is built for the runtime type of o, so
            // DecodeObjectXMLByteArray must be given that same type.
            if (o == null) return null;

            using (MemoryStream ms = new MemoryStream(1024 * 10))
            {
                // Encoding.UTF8 writes a byte-order mark, so the returned bytes start with it; the
                // UTF-8 StreamReader in the decoder recognises and skips it.
                using (StreamWriter streamWriter = new StreamWriter(ms, System.Text.Encoding.UTF8))
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(o.GetType());
                    ser.Serialize(streamWriter, o);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Cannot make XML seralization of Hashtable etc work. Gave up
        /// </summary>
        public static object DecodeObjectXMLByteArray(Byte[] ba, Type ObjType)
        {
            // Null or empty input gives null. ObjType must match the type the bytes were
            // serialized from, or Deserialize throws InvalidOperationException.
            if (ba == null || ba.Length == 0) return null;

            using (MemoryStream ms = new MemoryStream(ba))
            {
                using (StreamReader streamReader = new StreamReader(ms, System.Text.Encoding.UTF8))
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(ObjType);
                    return ser.Deserialize(streamReader);
                }
            }
        }


        #endregion

        #region Debug
        public static string FormatDateTimeYMWHMS(DateTime dt)
        {
            // Zero-padded 24-hour text with a four-digit year; milliseconds and Kind are dropped,
            // and no time zone conversion is made.
            return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}",
                                    dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }

        public static void DumpLoadedDllsCurAppDomain(string calledFrom)
        {
            log.InfoFormat("Util.DumpLoadedDllsCurAppDomain: calledFrom: {0}, Dumping loaded assemblies for CurrentDomain.FriendlyName {1} ", calledFrom, AppDomain.CurrentDomain.FriendlyName);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string s = "";
                try
                {
                    // CodeBase throws for dynamic assemblies, so the catch keeps the loop going
                    // and logs those assemblies with an empty location.
                    s = assembly.CodeBase;
                }
                catch (System.Exception)
                {
                }

                log.InfoFormat("  {0} {1}", assembly.FullName, s);
            }
        }

        #endregion //DEbug
        #region Command line functions
        private static int? GetNumber(ref string s, string Key)
        {
            // The caller has already checked that s starts with Key, so Key is stripped blindly.
            // The leading digit run is parsed, and s is advanced past it by reference. Example:
            // "Module12StartHidden1" with Key "Module" gives 12 and leaves "StartHidden1".
            s = s.Substring(Key.Length);
            int i;
            for (i = 0; i < s.Length; i++)
            {
                if (!Char.IsDigit(s, i)) break;
            }
            // No digit straight after the key is an error, so the parse loops always consume text
            // or throw and cannot spin forever.
            if (i == 0)
            {
                throw new ArgumentException(string.Format("Number expected to follow {0}", Key));
            }
            int? result;
            
            // With digits to the end the whole remainder is parsed; otherwise Remove(i) keeps only
            // the first i digits. Too many digits make int.Parse throw OverflowException.
            if ( i == s.Length) result = int.Parse(s); else result = int.Parse(s.Remove(i));
            s = s.Substring(i);
            return result; 
        }
        private static long? GetNumberLong(ref string s, string Key)
        {
            // Same scheme as GetNumber, but with a long result, because ActionGroup carries a
            // DateTime.ToBinary value that needs 64 bits.
            s = s.Substring(Key.Length);
            int i = 0;
            while (i < s.Length)
            {
                // A leading '-' is accepted only at position 0 and only for "ActionGroup=",
                // because ToBinary of a Local-kind DateTime is negative; "-123Print=True" yields
                // -123 and leaves "Print=True".
                if (Key == "ActionGroup=" && s.StartsWith("-") && i == 0) { }
                else if (!Char.IsDigit(s, i)) break;
                i++;
            }
            if (i == 0)
            {
                throw new ArgumentException(string.Format("Number expected to follow {0}", Key));
            }
            long? result;

            if (i == s.Length) result = long.Parse(s); else result = long.Parse(s.Remove(i));
            s = s.Substring(i);
            return result;
        }
        private static bool? GetPrintValue(ref string s, String Key)
        {
            s = s.Substring(Key.Length);

            // Equals, not StartsWith, is used, so the value is accepted only when "True" or
            // "False" is the whole remainder, which means Print= must be the last token.
            // "TrueModule=1" returns null and leaves s as "TrueModule=1", which the module
            // parser's next pass rejects with ArgumentException.
            if (s.Equals("True"))
            {
                s = s.Substring("True".Length);
                return true;
            }
            else if (s.Equals("False"))
            {
                s = s.Substring("False".Length);
                return false;
            }
            else
            {
                // An empty remainder after "Print=" also lands here and returns null, which ends
                // the parse loop with Print unset.
                return null;
            }
        }
        private static string GetStringValue(ref string str, string key)
        {
            string value = string.Empty;
            // The key is looked for anywhere in str, but the value is then taken from str's start,
            // after the key's length.
            if (!str.Contains(key)) return value;

            // The value is everything after the key, so PlugIn must be the last token:
            // "PlugInFoo.dll" yields "Foo.dll".
            value = str.Substring(key.Length);

            // Emptying str ends the caller's parse loop after this value.
            str = value.Remove(0, value.Length);

            return value;
        }

        public static string MakeCmdLineBusinessAPI(CmdLineBusinessAPI cmdLine)
        {
            // Builds one token with no separators. AppToConnect 2, Module 4001, StartHidden true
            // and PlugIn "X" give "-NoahBusinessAPIAppToConnect2Module4001StartHidden1PlugInX".
            // PlugIn is appended last because the parser takes the whole rest of the token as its
            // value.
            string s = "-NoahBusinessAPI";
            s += "AppToConnect" + ((int)cmdLine.AppToConnect).ToString();
            if (cmdLine.ModuleID.HasValue) s += "Module" + cmdLine.ModuleID.ToString();
            if (cmdLine.StartHidden.HasValue) s += "StartHidden" + (cmdLine.StartHidden.Value ? 1 : 0).ToString();
            if (cmdLine.PlugIn != null) s += "PlugIn" + cmdLine.PlugIn;
            return s;
        }

        public static CmdLineBusinessAPI ParseCmdLineBusinessAPI(string[] args)
        {
            CmdLineBusinessAPI cmdLine = new CmdLineBusinessAPI();
            string s;
            foreach (string arg in args)
            {
                // Only the first argument with the prefix is parsed; the break below skips any
                // later ones.
                if (arg.StartsWith("-NoahBusinessAPI"))
                {
                    s = arg.Substring("-NoahBusinessAPI".Length);

                    while (s.Length > 0)
                    {
                        // The remainder at the start of each pass is kept so an error can show
                        // where parsing stopped.
                        string s_last = s;

                        // Each branch consumes its key and value from s, or throws, so s shrinks
                        // every pass. The cast accepts any int, including values that are not
                        // defined in the enum, and any nonzero StartHidden counts as true.
                        if (s.StartsWith("AppToConnect")) cmdLine.AppToConnect = (CmdLineBusinessAPI.AppToConnectType)GetNumber(ref s, "AppToConnect").Value;
                        else if (s.StartsWith("Module")) cmdLine.ModuleID = GetNumber(ref s, "Module");
                        else if (s.StartsWith("StartHidden")) cmdLine.StartHidden = GetNumber(ref s, "StartHidden") != 0;
                        else if (s.StartsWith("PlugIn")) cmdLine.PlugIn = GetStringValue(ref s, "PlugIn");
                        else
                        {
                            string e = string.Format("Error in command line {0}, near {1}", arg, s_last);
                            log.ErrorFormat("Util.ParseCmdLineBusinessAPI: {0}", e);
                            throw new ArgumentException(e);
                        }
                    }
                    break;
                }
            }
            return cmdLine;
        }

        /// <summary>
        /// NB The ActionGroup is sent as DateTime.ToBinary() because the action group may contain a non zero milliseconds component.
        /// Seconds is enough precision so sending milliseconds just makes the C.sttings Stor more compicated because the
        /// function DateTime.ToString(roundTripDate) gives a result where milliseconds are cropped: "2014-06-02T13:53:59.2701059+02:00"
        /// </summary>
        /// <param name="cmdLine"></param>
        /// <returns></returns>
        public static string MakeCmdLineModuleAPI(CmdLineModuleAPI cmdLine)
        {
            // "Key=value" tokens are concatenated with no separators. Key spellings, including
            // "AchivedAction=", must match ParseCmdLineModuleAPI exactly. ActionGroup uses
            // ToBinary, which keeps both ticks and Kind, so the parser can restore the exact
            // value.
            string s = "-NoahModuleAPI";

            if (cmdLine.ActionID.HasValue) s += "Action=" + cmdLine.ActionID.Value.ToString();
            if (cmdLine.ArchivedActionID.HasValue) s += "AchivedAction=" + cmdLine.ArchivedActionID.Value.ToString();
            if (cmdLine.UnboundActionID.HasValue) s += "UnboundAction=" + cmdLine.UnboundActionID.Value.ToString();
            if (cmdLine.ModuleID.HasValue) s += "Module=" + cmdLine.ModuleID.Value.ToString();
            if (cmdLine.ActionGroup.HasValue) s += "ActionGroup=" + cmdLine.ActionGroup.Value.ToBinary();
            // Print is written only when true, as "Print=True", and it is the last token, because
            // GetPrintValue accepts the value only when it is the whole remainder.
            if (cmdLine.Print == true) s += "Print=" + cmdLine.Print;

            //Allow any other parameters
            if (!string.IsNullOrWhiteSpace(cmdLine.CustomCmdLineArg))
                s += " " + cmdLine.CustomCmdLineArg;

            return s;
        }

        public static CmdLineModuleAPI ParseCmdLineModuleAPI(string[] args)
        {
            CmdLineModuleAPI cmdLine = new CmdLineModuleAPI();
            string s;
            foreach (string arg in args)
            {
                // Unlike the business parser there is no break: every argument with the prefix is
                // parsed, and later values overwrite earlier ones.
                if (arg.StartsWith("-NoahModuleAPI"))
                {
                    s = arg.Substring("-NoahModuleAPI".Length);

                    while (s.Length > 0)
                    {
                        string s_last = s;

                        // The trailing '=' keeps "Action=" from matching "ActionGroup=", since the
                        // seventh character differs, so the order of these checks does not matter.
                        if (s.StartsWith("Action="))
                        {
                            cmdLine.ActionID = GetNumber(ref s, "Action=");
                        }
                        else if (s.StartsWith("UnboundAction="))
                        {
                            cmdLine.UnboundActionID = GetNumber(ref s, "UnboundAction=");
                        }
                        else if (s.StartsWith("AchivedAction="))
                        {
                            cmdLine.ArchivedActionID = GetNumber(ref s, "AchivedAction=");
                        }
                        else if (s.StartsWith("Module="))
                        {
                            cmdLine.ModuleID = GetNumber(ref s, "Module=");
                        }
                        else if (s.StartsWith("ActionGroup="))
                        {
                            long? l = GetNumberLong(ref s, "ActionGroup=");
                            // DateTime.FromBinary reverses the ToBinary in MakeCmdLineModuleAPI. A
                            // Local-kind value comes back adjusted to the local time zone of the
                            // parsing process.
                            if (l.HasValue) cmdLine.ActionGroup = DateTime.FromBinary(l.Value);
                            else cmdLine.ActionGroup = null;
                        }
                        else if (s.StartsWith("Print="))
                        {
                            cmdLine.Print = GetPrintValue(ref s, "Print=");
                        }
                        else
                        {
                            string e = string.Format("Error in command line {0}, near {1}", arg, s_last);
                            log.ErrorFormat("Util.ParseCmdLineModuleAPI: {0}", e);
                            throw new ArgumentException(e);
                        }
                    }
                }
            }

            // This check runs after every argument is parsed, so the two ids are rejected together
            // even when they come from different arguments.
            if (cmdLine.ActionID.HasValue && cmdLine.UnboundActionID.HasValue)
            {
                //We have deceded that an unbound action in the command line (whithout sourceModule exeName) is equal to not specifing
                //the module so this never happens 
                throw new ArgumentException("ParseCmdLine: Action ID and unbound action id must not be set at the same time");
            }

            return cmdLine;
        }

        #endregion //Command line 
        #region FileBackupFunctions


        /// <summary>
        /// Return the higest archive file number by looking at the file extensions
        /// </summary>
        /// <param name="Files">Sorted list of file</param>
        /// <param name="Zip">Adjust for zip</param>
        /// <returns>Next archive file number</returns>
        private static int GetNextNumber(string[] Files, bool Zip)
        {
            string Ext = "";
            int Count = -1;

            // With no existing files numbering starts at 1.
            if (Files == null || Files.Length == 0) return 1;

            // Scans from the end of the sorted list, the highest number, for the first usable
            // extension. With Zip the ".zip" is stripped first, so "a.xml.00002.zip" yields
            // ".00002", a count of 2 and a result of 3.
            for (int n = Files.Length - 1; n > -1; n--)
            {
                try
                {
                    if (Zip)
                        Ext = Path.GetExtension(Path.GetFileNameWithoutExtension(Files[n]));
                    else
                        Ext = Path.GetExtension(Files[n]);

                    if (Ext != null && Ext != "")
                    {
                        // A non-numeric extension such as ".bak" makes Convert throw; it is logged
                        // and the scan moves on to the previous file.
                        Count = Convert.ToInt32(Ext.TrimStart(new char[] { '.' }));
                        break;
                    }
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Util.GetNextNumber: File {0} caused an exception {1}", Files[n], e);
                }

            } //for

            //Count contain highest sequence number

            return Count == -1 ? 1 : Count + 1;
        }

        private static bool NotZip(string s)
        {
            // Case-sensitive test, used to drop ".zip" archives when plain copies are listed, so
            // plain and zipped backups of one file are numbered and pruned separately.
            return !s.EndsWith(ZipExt);
        }

        private static string GetBackupFile(string RelativeOutPath, string FileToBackup, bool Zip, int Generations, out string[] Files)
        {
            string OutPath = Path.Combine(BasePath, RelativeOutPath);

            // The backup folder is created on demand, so even BackupLastDateTime creates it as a
            // side effect.
            if (!Directory.Exists(OutPath)) 
                Directory.CreateDirectory(OutPath);

            Files = Directory.GetFiles(OutPath, Path.GetFileName(FileToBackup) + "*" + (Zip ? ZipExt : ""));

            if (!Zip) Files = Array.FindAll(Files, NotZip);

            // Sorting puts the oldest backup first. Five-digit zero padding keeps text order equal
            // to numeric order up to 99999. The target name is the file name plus, for example,
            // ".00003" (and ".zip" when zipping), taken from GetNextNumber over this pre-existing
            // list.
            Array.Sort(Files);

            //Make target file name
            return Path.Combine(OutPath, Path.GetFileName(FileToBackup) + String.Format(".{0,5:00000}{1}", GetNextNumber(Files, Zip), Zip ? ZipExt : ""));
        }

        private static void MakeZipFile(string SrcFile, string ArchivePath)
        {
            try
            {
                // FileMode.Create overwrites any archive already at this path.
                using (FileStream fsOut = File.Open(ArchivePath, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (ZipOutputStream zipStream = new ZipOutputStream(fsOut))
                    {
                        // Level 9 is the highest SharpZipLib compression level.
                        zipStream.SetLevel(9); //high compression

                        byte[] dataBuffer = new byte[1024 * 50];
                        // The archive holds a single entry named after the source file without its
                        // folders.
                        ICSharpCode.SharpZipLib.Zip.ZipEntry newEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(Path.GetFileName(SrcFile));
                        // The entry timestamp is the time of archiving, not the source file's own
                        // modification time.
                        newEntry.DateTime = DateTime.Now;
                        zipStream.PutNextEntry(newEntry);

                        using (FileStream inpData = File.OpenRead(SrcFile))
                        {
                            int nSize;
                            // Using a fixed size buffer here makes no noticeable difference for output
                            // but keeps a lid on memory usage.
                            do
                            {
                                nSize = inpData.Read(dataBuffer, 0, dataBuffer.Length);
                                // The final Read returns 0 and writes nothing, which also ends the
                                // loop, so an empty source still produces a valid archive with an
                                // empty entry.
                                zipStream.Write(dataBuffer, 0, nSize);
                            } while (nSize > 0);
                        }
                        zipStream.CloseEntry();
                    }
                }
            }
            catch (Exception e)
            {
                // A partial archive is deleted before the exception is logged and rethrown, so no
                // truncated backup is left to be counted by GetNextNumber.
                if (File.Exists(ArchivePath)) File.Delete(ArchivePath); //Try cleanup
                log.ErrorFormat("Uti.MakeZipFile: Failed to make zip file {0} using as source {1}, Exception {2}", ArchivePath, SrcFile, e);
                throw;
            }
        }

        private static void DeleteFiles(string[] Files, int Generations)
        {
            // Files is the listing made before the new backup was written, so the total is now
            // Files.Length + 1. Nothing is pruned while that total is within Generations.
            if (Files == null || Files.Length == 0 || Files.Length + 1 <= Generations) return;

            // Deletes the oldest Files.Length + 1 - Generations entries. With Generations 3 and
            // existing 1, 2 and 3, the new 4 is written and 1 is removed, keeping 2, 3 and 4.
            for (int n = 0; n < Files.Length + 1 - Generations; n++) File.Delete(Files[n]); 
        }

        private static void ChechArguments(string RelativeOutPath, int Generations)
        {
            // A rooted path is rejected so the target is always combined under BasePath.
            if (Path.IsPathRooted(RelativeOutPath))
            {
                log.ErrorFormat("Util.BackupFile: RelativeOutPath '{0}' is a rooted path", RelativeOutPath);
                throw new ArgumentException("Parameter must be a relative path", "RelativeOutPath");
            }

            // At least one generation is required, because DeleteFiles counts the new backup as
            // one of the Generations kept.
            if (Generations <= 0)
            {
                log.ErrorFormat("Util.BackupFile: Generations {0} must be larger than 0", Generations);
                throw new ArgumentException("Parameter must be a greater than 0", "Generation");
            }
        }
        /// <summary>
        /// Gets the date and time of the last creation of backup
        /// </summary>
        /// <param name="FileToBackup"></param>
        /// <param name="RelativeOutPath"></param>
        /// <param name="Zip"></param>
        /// <param name="MutexName"></param>
        /// <returns></returns>
        public static DateTime BackupLastDateTime(string FileToBackup, string RelativeOutPath, bool Zip, string MutexName)
        {
            string[] Files = null;
            GlobalLock mutex = null;

            // Generations 1 is passed only to satisfy validation; this lookup prunes nothing.
            ChechArguments(RelativeOutPath, 1);
            try
            {

                // When a name is given, a GlobalLock is constructed with 30000 ms and disposed in
                // finally, so the lookup shares the same lock as BackupFile.
                if (MutexName != null) mutex = new GlobalLock(MutexName, (int)TimeSpan.FromSeconds(30).TotalMilliseconds);
                GetBackupFile(RelativeOutPath, FileToBackup, Zip, 1, out Files);
                if (Files != null && Files.Length > 0)
                {
                    // The last sorted file is the newest backup, and its creation time is returned
                    // in local time. DateTime.MinValue means no backup exists yet.
                    return File.GetCreationTime(Files[Files.Length - 1]);
                }
                return DateTime.MinValue;
            }
            catch (Exception e)
            {
                log.ErrorFormat("Util.BackupLastDateTime: Exception caught {0}", e);
                throw;
            }
            finally
            {
                if (mutex != null) mutex.Dispose();
            }
        }

        /// <summary>
        /// Backups the file filename to displaypath/RelativeOutPath/filename.< sequenceno > file
        /// 
        /// Example:
        /// BackupFile("rpt.....xml", Path.Combine(Reports, "Footnotes"), 3, false)
        /// creates a file in
        /// %ProgramData%/PRIVEVEX/Noah/Backup/Adhoc Reports/Footnotes/rpt....xml.00001
        /// if this is the first backup. The last number is increased if a new backuup is created but is limited by Generations
        /// where 
        /// BackupFile("rpt.....xml", Path.Combine(Reports, "Footnotes"), 3, false) results in a number sequence of 1, 2, 3 
        /// Max number of files in the directory is limited by Generation number
        /// </summary>
        /// <param name="FileToBackup">Path to file to backup</param>
        /// <param name="RelativeOutPath">Output path relative to displaypath</param>
        /// <param name="Generations">Maximum number of generations stored</param>
        /// <param name="Zip">Use zip when storing file</param>
        /// <param name="MutexName">Name of mutex to us when accessing file system for parallell access, null = no mutex</param>
        public static void BackupFile(string FileToBackup, string RelativeOutPath, int Generations, bool Zip, string MutexName)
        {
            string BackupFileNamePath = null;
            GlobalLock mutex = null;

            // Arguments are validated before the lock is taken, so invalid input throws without
            // touching the file system.
            ChechArguments(RelativeOutPath, Generations);
            try
            {

                if (MutexName != null) mutex = new GlobalLock(MutexName, (int)TimeSpan.FromSeconds(30).TotalMilliseconds);

                string[] Files;

                // The steps run in a fixed order: list and name, write the new backup, then prune.
                // A failed write therefore leaves every old generation in place.
                BackupFileNamePath = GetBackupFile(RelativeOutPath, FileToBackup, Zip, Generations, out Files);
                if (Zip) MakeZipFile(FileToBackup, BackupFileNamePath);
                else File.Copy(FileToBackup, BackupFileNamePath);
                DeleteFiles(Files, Generations);
            }
            catch (Exception e)
            {
                // BackupFileNamePath is still null if the failure came before the name was
                // computed, and the log shows it as empty.
                log.ErrorFormat("Util.BackupFile: Backing up {0} to {1} caught an exception {2}", FileToBackup, BackupFileNamePath, e);
                throw;
            }
            finally
            {
                if (mutex != null) mutex.Dispose();
            }
        }
        #endregion //Filebackup
        #region ObjectFactory
        public static Object CreateInstanceFromInterface(Type interfaceType, string assemblyName, AppDomain appDomain, string typeFullname)
        {
            string assemblyPath = "";

            // The install path is read before the try, but a missing path only matters for a bare
            // file name, where combining with null throws inside the try and ends in a null
            // return.
            string InstallPath = GetNoah4InstallationPath();
            try
            {
                if (assemblyName == null || assemblyName == "")
                {
                    log.ErrorFormat("Util.CreateInstanceFromInterface: No communication DLL specified");
                    return null;
                }

                Object o = null;

                if (appDomain != null)
                {
                    // In the AppDomain path the extension is stripped, because
                    // CreateInstanceAndUnwrap expects an assembly name, not a file name. The type
                    // is chosen by typeFullname alone, and interfaceType is not consulted.
                    if (Path.HasExtension(assemblyName)) assemblyName = Path.GetFileNameWithoutExtension(assemblyName);
                    o = appDomain.CreateInstanceAndUnwrap(assemblyName, typeFullname);
                    if(log.IsDebugEnabled) log.DebugFormat("Util.CreateInstanceFromInterface: appDomain {0}, file {1}, typeFullname {2}", appDomain.FriendlyName, assemblyName, typeFullname);
                }
                else
                {
                    //If file name only no path is supplied look in installation path
                    if (Path.GetFileName(assemblyName) == assemblyName)
                    {
                        assemblyPath = Path.Combine(InstallPath, assemblyName);
                    }
                    else
                    {
                        assemblyPath = assemblyName;
                    }

                    if (!Path.HasExtension(assemblyPath)) assemblyPath += ".dll";

                    Assembly assembly = Assembly.LoadFrom(assemblyPath);
                    Type[] types = assembly.GetTypes();
                    foreach (Type type in types)
                    {
                        // Interfaces are matched by full name, not by Type identity, so a type
                        // built against a different loaded copy of the interface's assembly still
                        // matches.
                        if (type.GetInterface(interfaceType.FullName) != null)
                        {
                            // Every matching type is instantiated through its parameterless
                            // constructor. If several match, the last one created is returned and
                            // the earlier ones are discarded.
                            o = Activator.CreateInstance(type, null);
                            if (log.IsDebugEnabled) log.DebugFormat("InstanceIDCheck.CreateInstanceFromInterface: type {0} interfaceType {1}, path {2}", o.GetType(), interfaceType, assemblyPath);
                        }
                    }
                }
                return o;
            }
            catch (Exception e)
            {
                log.ErrorFormat("InstanceIDCheck.CreateInstanceFromInterface: interfaceType {0}, path {1}, Exception {2}", interfaceType, assemblyPath, e);

                // A type-load failure is logged with each of its loader exceptions and then
                // rethrown. Any other exception is logged and gives null.
                if (e is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException typeLoadException = e as ReflectionTypeLoadException;
                    Exception[] loaderExceptions = typeLoadException.LoaderExceptions;
                    log.ErrorFormat("InstanceIDCheck.CreateInstanceFromInterface: Number of exceptions {0}", loaderExceptions == null ? "null" : loaderExceptions.Length.ToString());
                    if (loaderExceptions != null)
                    {
                        foreach (Exception loaderEx in loaderExceptions)
                        {
                            log.ErrorFormat("ClientRoot.GetINoahServerProxy: loaderException {0}", loaderEx);
                        }
                    }
                    throw;
                }

                return null;
            }
        }
        #endregion // ObjectFactory

        #region Base64 encode decode
        
        public static string Base64Encode(string plainText)
        {
            // Text is encoded as UTF-8 before Base64, so "abc" becomes "YWJj". A null argument
            // throws ArgumentNullException.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Malformed Base64 throws FormatException. The bytes are decoded as UTF-8, which
            // reverses Base64Encode.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
        #endregion
    }//End class Utill
}
