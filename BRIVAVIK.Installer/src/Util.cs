/*
 * Finds Windows uninstall commands in the HKLM Uninstall registry key, reads an installed version
 * from one of two registry paths, and waits for Windows Installer to become idle.
 * SearchUninstallString tries the default, 32-bit and 64-bit registry views in turn and stops at
 * the first non-empty result. The shorter name overloads all pass through to the three-argument
 * GetUninstallCommandByProductName with exact matching. When no entry matches, the lookups return
 * string.Empty, so callers test results with string.IsNullOrEmpty.
 */
using Microsoft.Win32;
using ValvaVex.BusinessSytem;
using System;
using System.Linq;
using System.Threading;

namespace BRIVAVIK.Installer
{
    public class Util
    {
        /// <summary>
        /// Views are tried in the order Default, Registry32, Registry64, and each later view is
        /// read only while the result is still null or empty. An empty result after all three
        /// passes means no view holds a matching entry.
        /// </summary>
        public static string SearchUninstallString(string productDisplayName,bool filterByStartsWith)
        {
            string res = GetUninstallCommandByProductName(productDisplayName,filterByStartsWith, RegistryView.Default);
            if (string.IsNullOrEmpty(res))
            {
                res = GetUninstallCommandByProductName(productDisplayName, filterByStartsWith,RegistryView.Registry32);
            }

            if (string.IsNullOrEmpty(res))
            {
                res = GetUninstallCommandByProductName(productDisplayName, filterByStartsWith, RegistryView.Registry64);
            }

            return res;
        }
        /// <summary>
        /// Exact display-name match, searched in the default registry view only.
        /// </summary>
        public static string GetUninstallCommandByProductName(string productDisplayName)
        {
            return GetUninstallCommandByProductName(productDisplayName, false,RegistryView.Default);
        }


        /// <summary>
        /// Exact display-name match in the caller's chosen view.
        /// </summary>
        public static string GetUninstallCommandByProductName(string productDisplayName, RegistryView regKind)
        {
            return GetUninstallCommandByProductName(productDisplayName, false, regKind);
        }

        /// <summary>
        /// Only subkeys that carry both DisplayName and UninstallString values can match.
        /// DisplayName is compared either with StartsWith, which is case- and culture-sensitive, or
        /// with exact ==. For example, the prefix "Tool" matches "Tool 3.1", but an exact search
        /// for "Tool" does not. The first match in GetSubKeyNames order wins.
        /// </summary>
        public static string GetUninstallCommandByProductName(string productDisplayName, bool filterByStartsWith,RegistryView regKind)
        {
            RegistryKey localMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regKind);
            const string registryKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            RegistryKey products = localMachine32.OpenSubKey(registryKeyName);
            var productsKeyNames = products.GetSubKeyNames();
            if (filterByStartsWith)
            {
                // The query is deferred, so Count() runs it once and FirstOrDefault() runs it
                // again, reopening every subkey each time. The result is read with "as string", so
                // an UninstallString that is not a string yields null.
                var productsWithDisplayNameList = productsKeyNames.Where(p => products.OpenSubKey(p).GetValueNames().Contains("DisplayName") && products.OpenSubKey(p).GetValueNames().Contains("UninstallString") && products.OpenSubKey(p).GetValue("DisplayName").ToString().StartsWith(productDisplayName)).Select(p => new { DisplayName = products.OpenSubKey(p).GetValue("DisplayName"), UninstalString = products.OpenSubKey(p).GetValue("UninstallString") });
                if (productsWithDisplayNameList.Count() > 0)
                {
                    return productsWithDisplayNameList.FirstOrDefault().UninstalString as string;
                }
            }
            else
            {
                var productsWithDisplayNameList = productsKeyNames.Where(p => products.OpenSubKey(p).GetValueNames().Contains("DisplayName") && products.OpenSubKey(p).GetValueNames().Contains("UninstallString") && products.OpenSubKey(p).GetValue("DisplayName").ToString() == productDisplayName).Select(p => new { DisplayName = products.OpenSubKey(p).GetValue("DisplayName"), UninstalString = products.OpenSubKey(p).GetValue("UninstallString") });
                if (productsWithDisplayNameList.Count() > 0)
                {
                    return productsWithDisplayNameList.FirstOrDefault().UninstalString as string;
                }
            }

            // Empty rather than null lets SearchUninstallString fall through to the next registry
            // view.
            return string.Empty;

        }
        /// <summary>
        /// Compares each Uninstall subkey name with productCode using case-sensitive == in the
        /// process's default view of HKLM. It returns that subkey's UninstallString, or empty when
        /// no name matches.
        /// </summary>
        public static string GetUninstallCommandByProductCode(string productCode)
        {

            RegistryKey machine64 = Registry.LocalMachine;
            const string registryKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            RegistryKey products = machine64.OpenSubKey(registryKeyName);
            foreach (var x in products.GetSubKeyNames())
            {
                if (x == productCode)
                {
                    RegistryKey machineX64 = products.OpenSubKey(x);
                    if (machineX64 != null)
                    {
                        return (string)machineX64.GetValue("UninstallString");
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the WOW6432Node path through the 64-bit view first, then the plain path through
        /// the 32-bit view. It returns the literal "#error#" when neither key exists, and
        /// InstallNoah4 passes this value on to CompareVersion as the installed version.
        /// </summary>
        public static string ReadNoa4VersionFromRegistry()
        {
            RegistryKey localMachine64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            localMachine64 = localMachine64.OpenSubKey(@"SOFTWARE\WOW6432Node\PRIVEVEX\Installationinfo\Noah\v4");

            if (localMachine64 != null)
            {
                return localMachine64.GetValue("Version").ToString();
            }
            else
            {
                RegistryKey localMachine32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                localMachine32 = localMachine32.OpenSubKey(@"SOFTWARE\PRIVEVEX\Installationinfo\Noah\v4");

                if (localMachine32 != null)
                {

                    return localMachine32.GetValue("Version").ToString();
                }

            }

            return "#error#";
        }


        /// <summary>
        /// Returns true when the Windows Installer execution mutex is acquired within maxWaitTime
        /// or does not exist at all. It returns false only when the wait times out; any other
        /// exception propagates.
        /// </summary>
        public static bool WaitForInstallerServiceToBeFree(TimeSpan maxWaitTime)
        {
            try
            {
                // Synchronize and Modify rights are requested, which is enough to wait on and release the mutex.
                using (Mutex msiExec = Mutex.OpenExisting(@"Global\_MSIExecute", System.Security.AccessControl.MutexRights.Synchronize | System.Security.AccessControl.MutexRights.Modify))
                {
                    // isFree is false when maxWaitTime elapses before the mutex is signalled.
                    bool isFree = msiExec.WaitOne(maxWaitTime, false);
                    if (isFree)
                    {
                        // Ownership is given back at once, so the mutex is only probed and never
                        // held by this thread.
                        msiExec.ReleaseMutex();
                    }
                    return isFree;
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // we haven't managed to open the mutex, therefore it means it doesn't exist, therefore no other MSI install is running.
                return true;
            }
            catch (ObjectDisposedException)
            {
                // A handle that is disposed during the wait is also treated as a free installer
                // service.
                return true;
            }
        }
    }
}
