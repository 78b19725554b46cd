/*
 * Records or removes the machine's installed UI culture identifier under a vendor key in the local
 * machine registry. Main runs SetNoahLocale when an argument is set and DeleteNoahLocale when one
 * is del; with both, the value is written and then its whole tree deleted.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace BRIVAVIK.Setup.Setlocale
{
    class Program
    {
        /// <summary>
        /// Opens the subkey writable and creates it only when that returns null, so an existing key
        /// keeps its values.
        /// </summary>
        static RegistryKey RegKeyCreateIfNotExist(RegistryKey ParentKey, string KeyName)
        {
            RegistryKey ret = ParentKey.OpenSubKey(KeyName, true);
            if (ret == null) {
                ret = ParentKey.CreateSubKey(KeyName);
            }
            return ret;
        }

        static void SetNoahLocale()
        {
            RegistryKey regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            // When WOW6432Node is absent from the 64-bit view, the 32-bit view's SOFTWARE is used
            // instead.
            RegistryKey regKeyPrivevex = regBase.OpenSubKey(@"SOFTWARE\WOW6432Node", true);
            if (regKeyPrivevex == null) {
                regKeyPrivevex = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE", true);
            }

            RegistryKey regKey = null;
            try {
                // Each level is opened writable or created, so any missing part of PRIVEVEX\Noah
                // System\Version 3.0\Locale Settings is built in order.
                regKey = RegKeyCreateIfNotExist(RegKeyCreateIfNotExist(RegKeyCreateIfNotExist(RegKeyCreateIfNotExist(regKeyPrivevex, @"PRIVEVEX"), @"Noah System"), @"Version 3.0"), @"Locale Settings");
            }
            catch (Exception ex) {
                Console.WriteLine("Error creating locale registry key" + ex.Message);
                // Waits for a key so the error stays visible; regKey stays null, so nothing is
                // written.
                Console.Read();
            }
            if (regKey != null) {
                // An int is stored as a DWORD, e.g. 1033 for en-US.
                regKey.SetValue("Current Locale", CultureInfo.InstalledUICulture.LCID);
            }
        }

        static void DeleteNoahLocale()
        {
            RegistryKey regBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            RegistryKey regKeyPrivevex = regBase.OpenSubKey(@"SOFTWARE\WOW6432Node\PRIVEVEX", true);
            if (regKeyPrivevex == null) {
                regKeyPrivevex = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\PRIVEVEX", true);
            }

            if (regKeyPrivevex != null) {
                // False makes a missing Noah System key no error; Locale Settings goes with it.
                regKeyPrivevex.DeleteSubKeyTree("Noah System", false);
            }
        }

        static void Main(string[] args)
        {
            // Arguments match whole and case-sensitively, so SET does nothing.
            if (args.Contains("set"))
            {
                SetNoahLocale();
            }
            if (args.Contains("del"))
            {
                DeleteNoahLocale();
            }
        }
    }
}
