using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The sync MSI's custom actions, raised by the CustomActionsHost example in a process of its own, with an
    /// install folder and an EVDERIA data root of the test's own.
    /// </summary>
    [Collection("Noah common data")]
    public class CustomActionsTests
    {
        /// <summary>
        /// AfterInstall reads these from the install folder, so they are copied there from the
        /// test's output folder.
        /// </summary>
        static readonly string[] InstallDirFiles = { "evderia_Defaults.config", "EVDERIA.Empty.mdb", "EVDERIA.Offline.xml" };

        static void RunHost(string folder, params string[] arguments)
        {
            // Each argument is quoted so values with spaces, such as the install folder, reach the
            // host whole. MONO_REGISTRY_PATH keeps Mono's registry inside the test folder, and any
            // text returned from the run fails the test.
            string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomActionsHost.exe");
            // The custom actions' Windows paths (Privevex\Noah\...) become folders.
            Assert.Equal("", Processes.Run("mono", "\"" + host + "\" " + string.Join(" ", arguments.Select(a => "\"" + a + "\"")), folder,
                "IXDAVIA_FOLDER", Path.Combine(folder, "Ixdavia"), "MONO_REGISTRY_PATH", Path.Combine(folder, "registry"), "MONO_IOMAP", "all"));
        }

        /// <summary>The install folder as the MSI lays it out, with the files AfterInstall reads.</summary>
        static string InstallDir(TempFolder folder)
        {
            // This folder name has spaces, which the quoting in RunHost must carry through.
            string installDir = Directory.CreateDirectory(Path.Combine(folder.Path, "Ixdavia NOAH Sync 4")).FullName;
            foreach (string file in InstallDirFiles)
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(installDir, file));
            // Install is expected to leave a ShortcutCreator_.exe beside this file.
            File.Copy(SetupMachine.StandIn, Path.Combine(installDir, "BRIVAVIKInstaller.ShortcutCreator.exe"));
            return installDir;
        }

        static string Setting(TempFolder folder, string key)
        {
            // SingleOrDefault returns null for a missing key and throws on a duplicate one.
            var add = XDocument.Load(Path.Combine(folder.Path, "Ixdavia", "EVDERIA.config")).Descendants("add").SingleOrDefault(a => (string)a.Attribute("key") == key);
            return add == null ? null : (string)add.Attribute("value");
        }

        [Fact]
        public void AfterInstallSetsUpNoahAndTheEvderiaData()
        {
            using (var noah = new NoahCommonData())
            using (var folder = new TempFolder())
            {
                // Install is expected to drop ServerProfiles and keep Language.
                string business = noah.File("Noah/BusinessSystemSettings.xml", "<Settings><ServerProfiles><Profile /></ServerProfiles><Language /></Settings>");
                // Install replaces the server name server7 with localhost.
                string client = noah.File("Noah/ClientSettings.xml", @"<Items><item><key><string>NOAH\Version-4.0\ServerCommunication\ServerName</string></key><value><DataItem><Data>server7</Data></DataItem></value></item></Items>");
                string installDir = InstallDir(folder);
                // The vouchers flag, which a new install removes.
                string evderia = Directory.CreateDirectory(Path.Combine(folder.Path, "Ixdavia", "EVDERIA")).FullName;
                File.WriteAllText(Path.Combine(evderia, "EVDERIA.xml"), "<EVDERIA />");

                RunHost(folder.Path, "install", "InstallDir=" + installDir, "SNSID=SN-1001", "INSTALLMODE=STANDALONE");

                Assert.Equal("<Settings><Language /></Settings>", XDocument.Load(business).ToString(SaveOptions.DisableFormatting));
                Assert.Equal("localhost", XDocument.Load(client).Descendants("Data").Single().Value);
                Assert.Equal(new[] { "en-US", "SN-1001", "STANDALONE", "https://www.vendor.example/freecvs" }, new[] { "DefaultLocale", "EvderiaID", "InstallMode", "IxdaviaUrl" }.Select(k => Setting(folder, k)));
                // Ordinal order keeps the comparison stable. EVDERIA.xml is gone and
                // EVDERIA.Offline.Dummy.xml has been added.
                Assert.Equal(new[] { "EVDERIA.Empty.mdb", "EVDERIA.Offline.Dummy.xml", "EVDERIA.Offline.xml" }, Directory.GetFiles(evderia).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
                Assert.True(File.Exists(Path.Combine(installDir, "BRIVAVIKInstaller.ShortcutCreator_.exe")));
            }
        }

        [Fact]
        public void AReinstallKeepsTheStoredInstallMode()
        {
            using (var folder = new TempFolder())
            {
                string installDir = InstallDir(folder);
                RunHost(folder.Path, "install", "InstallDir=" + installDir, "SNSID=SN-1001", "INSTALLMODE=STANDALONE");

                // The reinstall takes the new SNSID but keeps STANDALONE over the INSTALLMODE it
                // is given.
                RunHost(folder.Path, "install", "InstallDir=" + installDir, "SNSID=SN-1002", "INSTALLMODE=MSI", "Reinstall=ALL");

                Assert.Equal(new[] { "SN-1002", "STANDALONE" }, new[] { "EvderiaID", "InstallMode" }.Select(k => Setting(folder, k)));
            }
        }

        [Fact]
        public void UninstallingAllRestoresTheBackedUpNoahFiles()
        {
            using (var noah = new NoahCommonData())
            using (var folder = new TempFolder())
            {
                noah.File("noah/ClientSettings.xml", "<changed />");
                noah.File("noah/ConfigFiles/Modules.cfg", "changed");
                noah.File("noah/IxdaviaBKP/ClientSettings.xml", "<original />");
                noah.File("noah/IxdaviaBKP/ConfigFiles/Modules.cfg", "original");

                // removeprop=ALL with an empty upgradeprop is a full removal, which restores the
                // backups and deletes IxdaviaBKP.
                RunHost(folder.Path, "uninstall", "InstallDir=" + folder.Path, "removeprop=ALL", "upgradeprop=");

                Assert.Equal("<original />", File.ReadAllText(noah.File("noah/ClientSettings.xml")));
                Assert.Equal("original", File.ReadAllText(noah.File("noah/ConfigFiles/Modules.cfg")));
                Assert.False(Directory.Exists(Path.Combine(NoahCommonData.Privevex, "noah", "IxdaviaBKP")));
            }
        }

        [Fact]
        public void RollbackRestoresServerSettingsFromItsBackup()
        {
            using (var noah = new NoahCommonData())
            using (var folder = new TempFolder())
            {
                // Rollback copies this .bk file back over ServerSettings.xml.
                noah.File("noah/ServerSettings.xml.bk", "<ServerSettings />");

                RunHost(folder.Path, "rollback", "InstallDir=" + folder.Path);

                Assert.Equal("<ServerSettings />", File.ReadAllText(noah.File("noah/ServerSettings.xml")));
            }
        }
    }
}
