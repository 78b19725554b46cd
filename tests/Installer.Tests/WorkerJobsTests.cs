using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Installer.Tests
{
    public class WorkerJobsTests
    {
        /// <summary>
        /// Each row reads "job: STATUS text", in the order the Worker reports them. Groups of rows
        /// are joined with "|".
        /// </summary>
        internal const string Installed = "NOAH 4 package: COMPLETE NOAH 4 package unzipped|NOAH 4 install: COMPLETE NOAH 4 installed|Ixdavia NOAH Sync install: COMPLETE Ixdavia NOAH Sync installed";
        internal const string BasicModulesInstalled = "NOAH 4 basic modules: COMPLETE Basic modules installed";
        // DoInstall gives false in every case, so the setup never starts the licence upgrade.
        const string NoLicenseUpgrade = "success: False";

        /// <summary>
        /// Flattens groups into one entry per row. For example, Rows(Installed,
        /// BasicModulesInstalled) gives four entries.
        /// </summary>
        internal static string[] Rows(params string[] rows)
        {
            return string.Join("|", rows).Split('|');
        }

        [Fact]
        public void FreshInstallReportsEveryComponentInstalledInOrder()
        {
            using (var machine = new SetupMachine())
            {
                Assert.Equal(Rows(Installed, BasicModulesInstalled, NoLicenseUpgrade), machine.Install());

                Assert.Equal(new[] { "Ixdavia NOAH Sync 4.7 4.7.0", "Noah 4 4.16.1.6642", "Noah 4 Basic Modules 4.16.1.6642" }, machine.Products());
            }
        }

        [Fact]
        public void AnOldSyncIsRemovedAndAnOlderNoah4Upgraded()
        {
            using (var machine = new SetupMachine())
            {
                machine.Installed("{0B5E7A11-0000-4000-8000-000000000004}", "Ixdavia NOAH Sync 4", "4.0.0", "msiexec.exe /I{0B5E7A11-0000-4000-8000-000000000004}");
                // A Noah 4 older than the bundle is upgraded when a sync is present, and the
                // status row carries the old version.
                machine.Noah4Installed("4.10.0.100", "msiexec.exe /X" + SetupMachine.Noah4Code);

                // The old sync's uninstall comes first, before the Noah 4 upgrade and the install
                // rows.
                Assert.Equal(Rows("Ixdavia NOAH Sync uninstall: COMPLETE Ixdavia NOAH Sync uninstalled", "NOAH 4 upgrade: COMPLETE Upgrading NOAH 4 from version 4.10.0.100", Installed, BasicModulesInstalled, NoLicenseUpgrade), machine.Install());

                Assert.Equal(new[] { "Ixdavia NOAH Sync 4.7 4.7.0", "Noah 4 4.16.1.6642", "Noah 4 Basic Modules 4.16.1.6642" }, machine.Products());
                // Stored before the old sync's uninstall, whose custom actions then leave Noah 4 in place.
                var mode = XDocument.Load(Path.Combine(machine.Data, "EVDERIA.config")).Descendants("add").Single(a => (string)a.Attribute("key") == "InstallMode");
                Assert.Equal("MSI", (string)mode.Attribute("value"));
            }
        }

        [Fact]
        public void Noah4AtTheSameVersionIsReportedAlreadyInstalledAndTheRestGoesOn()
        {
            using (var machine = new SetupMachine())
            {
                machine.Installed("{C0FFEE47-0000-4000-8000-000000000047}", "Ixdavia NOAH Sync 4.7", "4.7.0", "msiexec.exe /I{C0FFEE47-0000-4000-8000-000000000047}");
                machine.Noah4Installed(SetupMachine.SettingsVersion, "msiexec.exe /X" + SetupMachine.Noah4Code);

                // There is no "NOAH 4 package" row, because the package is not unzipped when Noah
                // 4 is already at this version. The sync row still reads "installed".
                Assert.Equal(Rows("NOAH 4 install: COMPLETE NOAH 4 already installed", "Ixdavia NOAH Sync install: COMPLETE Ixdavia NOAH Sync installed", BasicModulesInstalled, NoLicenseUpgrade), machine.Install());

                // Noah 4 and its basic modules keep version 4.15.1.6210 rather than moving to the
                // bundled 4.16.1.6642.
                Assert.Equal(new[] { "Ixdavia NOAH Sync 4.7 4.7.0", "Noah 4 4.15.1.6210", "Noah 4 Basic Modules 4.15.1.6210" }, machine.Products());
            }
        }

        [Fact]
        public void ALegacyNoahSystemHasItsModulesMigratedAfterTheSync()
        {
            using (var machine = new SetupMachine())
            {
                machine.Installed("{A3A3A3A3-0000-4000-8000-000000000003}", "NOAH System 3.7", "3.7", "msiexec.exe /X{A3A3A3A3-0000-4000-8000-000000000003}");

                // The migration row comes after the three install rows and before the basic
                // modules.
                Assert.Equal(Rows(Installed, "Modules migration: COMPLETE Modules migrated", BasicModulesInstalled, NoLicenseUpgrade), machine.Install());

                // The legacy system is left installed beside the new products.
                Assert.Contains("NOAH System 3.7 3.7", machine.Products());
            }
        }

        [Fact]
        public void TheLicenseUpgradeStartsNoah4sLicenseUpgradeProgram()
        {
            using (var machine = new SetupMachine())
            {
                // Where the Noah 4 install put it: ProgramFiles is "" under Mono, so under the current folder.
                string noah4Folder = Directory.CreateDirectory(Path.Combine(machine.Bundle, "Privevex", "noah 4")).FullName;
                // The program is placed where Worker looks for it, and the Noah 4 install is
                // skipped.
                File.Copy(SetupMachine.StandIn, Path.Combine(noah4Folder, "NoahLicenseUpgrade.exe"));

                // The "license" verb runs only the licence upgrade. Its output is the program's
                // lines, each prefixed with its name, then "license|" and the result.
                string[] output = machine.Run(SetupMachine.SettingsVersion, "license");

                // The stand-in refuses, as every licence stand-in here does; the Worker reports it as false.
                Assert.Equal(new[] { "NoahLicenseUpgrade.exe: ", "NoahLicenseUpgrade.exe: no licence can be upgraded here.", "license|False" }, output);
            }
        }
    }

    /// <summary>
    /// Both tests write the shared Noah common data folder. The collection keeps xUnit from running
    /// them at the same time.
    /// </summary>
    [Collection("Noah common data")]
    public class WorkerNoah4RemovalTests
    {
        [Fact]
        public void Noah4WithoutSyncIsBackedUpRemovedAndInstalledAgain()
        {
            using (var noah = new NoahCommonData())
            using (var machine = new SetupMachine())
            {
                // The uninstall must back these up to noah/IxdaviaBKP, keeping their relative
                // paths.
                noah.File("noah/ClientSettings.xml", "<client/>");
                noah.File("noah/ConfigFiles/Modules.cfg", "modules");
                // Without a sync, an older Noah 4 is uninstalled and then installed again, rather
                // than upgraded.
                machine.Noah4Installed("4.10.0.100", "msiexec.exe /X" + SetupMachine.Noah4Code);

                Assert.Equal(WorkerJobsTests.Rows("NOAH 4 uninstall: COMPLETE NOAH 4 uninstalled", WorkerJobsTests.Installed, WorkerJobsTests.BasicModulesInstalled, "success: False"), machine.Install());

                Assert.Equal("<client/>", File.ReadAllText(noah.File("noah/IxdaviaBKP/ClientSettings.xml")));
                Assert.Equal("modules", File.ReadAllText(noah.File("noah/IxdaviaBKP/ConfigFiles/Modules.cfg")));
                Assert.Equal(new[] { "Ixdavia NOAH Sync 4.7 4.7.0", "Noah 4 4.16.1.6642", "Noah 4 Basic Modules 4.16.1.6642" }, machine.Products());
            }
        }

        [Fact]
        public void AFailedNoah4UninstallIsReportedAbortedAndStopsTheInstall()
        {
            using (var noah = new NoahCommonData())
            using (var machine = new SetupMachine())
            {
                // Windows Installer knows no such product, and exits with 1605.
                machine.Noah4Installed("4.10.0.100", "msiexec.exe /X{00000000-0000-4000-8000-0000000000FF}");

                // An error row ends the run: no install rows follow, only the final success row.
                Assert.Equal(new[] { "NOAH 4 uninstall: ERROR NOAH 4 uninstall aborted", "success: False" }, machine.Install());
            }
        }
    }
}
