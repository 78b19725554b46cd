using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// A machine for the setup: the bundle folder it is started from (Noah4Pkg.zip holding the stand-in
    /// Setup programs, the sync MSI placeholder, the module migrator), and a registry, temp folder and data
    /// root of its own. Run starts the Worker in WorkerHost, as InstallerController runs it.
    /// </summary>
    sealed class SetupMachine : IDisposable
    {
        /// <summary>BRIVAVIK.Setup's Settings.CurrentNoah4Version.</summary>
        public const string SettingsVersion = "4.15.1.6210";
        public const string PackageFolder = "Noah_System_4.16.1.6642";
        /// <summary>The product code the stand-in Noah 4 Setup.exe registers.</summary>
        public const string Noah4Code = "{5D1C7A3E-4B2F-4E8A-9C61-0F3B7D2A8E41}";
        const string Uninstall = "LocalMachine/software/microsoft/windows/currentversion/uninstall";

        readonly TempFolder _root = new TempFolder();
        public string Bundle { get { return Folder("bundle"); } }
        public string Temp { get { return Folder("tmp"); } }
        public string Data { get { return Folder("ixdavia"); } }
        string Registry { get { return Folder("registry"); } }
        public static string Bin { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        public static string StandIn { get { return Path.Combine(Bin, "InstallerStandIn.exe"); } }

        public SetupMachine()
        {
            UnpackedPackage(Folder("package"));
            new FastZip().CreateZip(Path.Combine(Bundle, "Noah4Pkg.zip"), Folder("package"), true, null);
            File.Copy(StandIn, Path.Combine(Bundle, "Module_migrater_for_Noah4.exe"));
            File.WriteAllText(Path.Combine(Bundle, "ValvaVexSync47.msi"), "ProductCode={C0FFEE47-0000-4000-8000-000000000047}\nProductName=Ixdavia NOAH Sync 4.7\nProductVersion=4.7.0\n");
            Directory.CreateDirectory(Path.Combine(Registry, Uninstall));
        }

        string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(_root.Path, name)).FullName;
        }

        /// <summary>The Noah 4 package as Noah4Pkg.zip holds it and InstallNoah4 unpacks it, under parent.</summary>
        public static void UnpackedPackage(string parent)
        {
            string basicModules = Directory.CreateDirectory(Path.Combine(parent, PackageFolder, "Installation", "BasicModules")).FullName;
            File.Copy(StandIn, Path.Combine(parent, PackageFolder, "Setup.exe"), true);
            File.Copy(StandIn, Path.Combine(basicModules, "Setup.exe"), true);
        }

        /// <summary>An Uninstall entry, as an earlier install left it.</summary>
        public void Installed(string code, string displayName, string version, string uninstallString)
        {
            WriteValues(Path.Combine(Uninstall, code.ToLowerInvariant()), "DisplayName", displayName, "DisplayVersion", version, "UninstallString", uninstallString);
        }

        public void Noah4Installed(string version, string uninstallString)
        {
            Installed(Noah4Code, "Noah 4", version, uninstallString);
            WriteValues("LocalMachine/software/wow6432node/privevex/installationinfo/noah/v4", "Version", version);
        }

        void WriteValues(string key, params string[] namesAndValues)
        {
            var values = new XElement("values");
            for (int i = 0; i < namesAndValues.Length; i += 2)
                values.Add(new XElement("value", new XAttribute("name", namesAndValues[i]), new XAttribute("type", "string"), namesAndValues[i + 1]));
            Directory.CreateDirectory(Path.Combine(Registry, key));
            values.Save(Path.Combine(Registry, key, "values.xml"));
        }

        /// <summary>DisplayName and DisplayVersion of every Uninstall entry, sorted.</summary>
        public string[] Products()
        {
            return Directory.GetDirectories(Path.Combine(Registry, Uninstall)).Select(key => XDocument.Load(Path.Combine(key, "values.xml")).Root.Elements("value"))
                .Select(v => (string)v.First(e => (string)e.Attribute("name") == "DisplayName") + " " + (string)v.First(e => (string)e.Attribute("name") == "DisplayVersion"))
                .OrderBy(p => p).ToArray();
        }

        /// <summary>WorkerHost's output, started from the bundle folder with the stand-ins on PATH.</summary>
        public string[] Run(params string[] hostArguments)
        {
            // The Worker's Windows paths (Privevex\noah) become folders.
            return Processes.Run("mono", "\"" + Path.Combine(Bin, "WorkerHost.exe") + "\" " + string.Join(" ", hostArguments), Bundle,
                "MONO_REGISTRY_PATH", Registry, "TMPDIR", Temp, "IXDAVIA_FOLDER", Data, "PATH", Bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"),
                "LANG", "en_US.UTF-8", "MONO_IOMAP", "all").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The task list the setup shows for DoInstall's status events (one row per component, as
        /// InstallerController.bw_ProgressChanged keeps it), and last the success flag.
        /// </summary>
        public List<string> Install()
        {
            var rows = new List<string>();
            var tasks = new Dictionary<string, string>();
            string[] output = Run(SettingsVersion);
            foreach (string[] status in output.Where(l => l.StartsWith("status|")).Select(l => l.Split('|')))
            {
                if (!tasks.ContainsKey(status[1]))
                    rows.Add(status[1]);
                tasks[status[1]] = (status[4] != "" ? "ERROR " : status[2] == "True" ? "COMPLETE " : "RUNNING ") + status[3];
            }
            return rows.Select(r => r + ": " + tasks[r]).Concat(output.Where(l => l.StartsWith("success|")).Select(l => l.Replace("|", ": "))).ToList();
        }

        public void Dispose()
        {
            _root.Dispose();
        }
    }
}
