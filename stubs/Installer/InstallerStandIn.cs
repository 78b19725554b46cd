// Stand-in for the programs that the setup's install Worker (BRIVAVIK.Installer) starts and that are not part of this code:
// Windows Installer (msiexec.exe, through the msiexec.exe script beside this file) and, as copies of this
// program under their names, the Noah 4 package's Setup.exe and Installation\BasicModules\Setup.exe,
// Module_migrater_for_Noah4.exe, Noah 4's NoahLicenseUpgrade.exe and the sync's
// BRIVAVIKInstaller.ShortcutCreator(_).exe. Each does what the Worker then reads back: an install writes its
// product's entry under HKLM's Uninstall key (under Mono, the registry folder named by MONO_REGISTRY_PATH), an
// uninstall removes it.
// Exit codes are Windows Installer's. 3010 (done, reboot required) is never given: Linux keeps only the low
// 8 bits of an exit code, so 3010 would read back as 194, a failure; no reboot is ever needed here.
// The Uninstall entries written here name it msiexec.exe (Windows writes MsiExec.exe; Linux file names differ by
// case). An .msi here is a text file of Property=Value lines (ProductCode, ProductName, ProductVersion), the
// properties msiexec reads from a real package.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace InstallerStandIn
{
    static class Program
    {
        const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        const string NOAH4_CODE = "{5D1C7A3E-4B2F-4E8A-9C61-0F3B7D2A8E41}";
        const string BASIC_MODULES_CODE = "{8A2E6F14-7C3D-4A95-B0E2-6D4F1C9B3A72}";
        const string NOAH4_NAME = "Noah 4";
        const int ERROR_INSTALL_FAILURE = 1603;
        const int ERROR_UNKNOWN_PRODUCT = 1605;
        const int ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619;
        const int ERROR_INVALID_COMMAND_LINE = 1639;

        static int Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            string name = Path.GetFileName(self);
            if (name == "InstallerStandIn.exe")
            {
                // Started by a script: the first argument names the program.
                name = args[0] + ".exe";
                args = args.Skip(1).ToArray();
            }
            Console.WriteLine(name + ": " + string.Join(" ", args));

            switch (name)
            {
                case "msiexec.exe":
                    return Msiexec(args);
                case "Setup.exe":
                    string folder = Path.GetDirectoryName(self);
                    if (Path.GetFileName(folder) == "BasicModules")
                        return InstallBasicModules();
                    return InstallNoah4(self, Path.GetFileName(folder).Replace("Noah_System_", ""));
                case "Module_migrater_for_Noah4.exe":
                    // Nothing is kept of the legacy system's modules here; the migrator needs Noah 4.
                    return FindEntry(NOAH4_NAME) == null ? ERROR_INSTALL_FAILURE : 0;
                case "NoahLicenseUpgrade.exe":
                    Console.WriteLine("NoahLicenseUpgrade.exe: no licence can be upgraded here.");
                    return 1;
                case "BRIVAVIKInstaller.ShortcutCreator_.exe":
                    // The copy the custom actions start to uninstall Noah 4.
                    return RemoveEntry(NOAH4_CODE) ? 0 : ERROR_UNKNOWN_PRODUCT;
            }
            return ERROR_INVALID_COMMAND_LINE;
        }

        /// <summary>
        /// /I package installs it; /I {code} of an installed product is a maintenance run that changes
        /// nothing; /X {code} or /X package removes the product.
        /// </summary>
        static int Msiexec(string[] args)
        {
            int i = Array.FindIndex(args, a => a.StartsWith("/I", StringComparison.OrdinalIgnoreCase) || a.StartsWith("/X", StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                return ERROR_INVALID_COMMAND_LINE;
            bool install = char.ToUpperInvariant(args[i][1]) == 'I';
            string target = args[i].Length > 2 ? args[i].Substring(2) : (i + 1 < args.Length ? args[i + 1] : "");

            string code = target;
            if (!target.StartsWith("{"))
            {
                if (!File.Exists(target))
                    return ERROR_INSTALL_PACKAGE_OPEN_FAILED;
                var properties = File.ReadAllLines(target).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
                code = properties["ProductCode"];
                if (install)
                {
                    WriteEntry(code, properties["ProductName"], properties["ProductVersion"], "msiexec.exe /I" + code);
                    return 0;
                }
            }
            if (Registry.LocalMachine.OpenSubKey(UNINSTALL + code) == null)
                return ERROR_UNKNOWN_PRODUCT;
            if (!install)
                RemoveEntry(code);
            return 0;
        }

        /// <summary>
        /// Noah 4's Setup.exe: registers Noah 4 with the version of its package folder, and puts the licence
        /// upgrade program in Noah 4's program folder.
        /// </summary>
        static int InstallNoah4(string self, string version)
        {
            WriteEntry(NOAH4_CODE, NOAH4_NAME, version, "msiexec.exe /X" + NOAH4_CODE);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\PRIVEVEX\Installationinfo\Noah\v4"))
                key.SetValue("Version", version);

            string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if (!Directory.Exists(programFiles))
                programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string noah4Folder = Path.Combine(programFiles, "Privevex", "noah 4");
            Directory.CreateDirectory(noah4Folder);
            File.Copy(self, Path.Combine(noah4Folder, "NoahLicenseUpgrade.exe"), true);
            return 0;
        }

        static int InstallBasicModules()
        {
            RegistryKey noah4 = FindEntry(NOAH4_NAME);
            if (noah4 == null)
                return ERROR_INSTALL_FAILURE;
            WriteEntry(BASIC_MODULES_CODE, "Noah 4 Basic Modules", (string)noah4.GetValue("DisplayVersion"), "msiexec.exe /X" + BASIC_MODULES_CODE);
            return 0;
        }

        static RegistryKey FindEntry(string displayName)
        {
            RegistryKey products = Registry.LocalMachine.OpenSubKey(UNINSTALL);
            return products == null ? null : products.GetSubKeyNames().Select(n => products.OpenSubKey(n)).FirstOrDefault(k => (string)k.GetValue("DisplayName") == displayName);
        }

        static void WriteEntry(string code, string displayName, string version, string uninstallString)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UNINSTALL + code))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayVersion", version);
                key.SetValue("UninstallString", uninstallString);
            }
        }

        static bool RemoveEntry(string code)
        {
            using (RegistryKey products = Registry.LocalMachine.OpenSubKey(UNINSTALL, true))
            {
                if (products == null || products.OpenSubKey(code) == null)
                    return false;
                products.DeleteSubKeyTree(code);
                return true;
            }
        }
    }
}
