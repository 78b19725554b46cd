using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [Collection("Noah machine")]
    public class UtilTests
    {
        [Fact]
        public void ConfigurableMarkerLivesInTheTempPath()
        {
            string marker = Path.Combine(Path.GetTempPath(), "n4Installing.dat");
            // Setting true creates the marker file in the temp path and setting false deletes it.
            // The getter follows the file.
            Util.IsNoahConfigurable = true;
            Assert.True(File.Exists(marker));
            Assert.True(Util.IsNoahConfigurable);
            Util.IsNoahConfigurable = false;
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void BackupKeepsTheNewestZippedGenerations()
        {
            using (var temp = new TempFolder())
            {
                string file = Path.Combine(temp.Path, "Report.xml");
                // A unique relative folder under NoahMachine.BackupFolder, deleted in finally,
                // keeps runs apart.
                string relative = Path.Combine("CommonUtilTests-" + Guid.NewGuid().ToString("N"), "Reports");
                // With no backup yet, the last backup time is DateTime.MinValue.
                Assert.Equal(DateTime.MinValue, Util.BackupLastDateTime(file, relative, true, null));
                for (int i = 1; i <= 3; i++)
                {
                    File.WriteAllText(file, "<report>" + i + "</report>");
                    // Three backups with a limit of 2: generation 00001 is removed while the
                    // counter keeps rising to 00003.
                    Util.BackupFile(file, relative, 2, true, @"Global\CommonUtilTests_Backup");
                }

                string folder = Path.Combine(NoahMachine.BackupFolder, relative);
                try
                {
                    Assert.Equal(new[] { "Report.xml.00002.zip", "Report.xml.00003.zip" },
                                 Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
                    var zip = new ZipFile(Path.Combine(folder, "Report.xml.00003.zip"));
                    using (var reader = new StreamReader(zip.GetInputStream(zip.GetEntry("Report.xml"))))
                    {
                        Assert.Equal("<report>3</report>", reader.ReadToEnd());
                    }
                    // The zip is closed so the folder can be deleted in finally.
                    zip.Close();
                    Assert.NotEqual(DateTime.MinValue, Util.BackupLastDateTime(file, relative, true, null));
                    // A rooted folder instead of a relative one is refused with ArgumentException.
                    Assert.Throws<ArgumentException>(() => Util.BackupFile(file, temp.Path, 2, true, null));
                }
                finally
                {
                    Directory.Delete(Path.GetDirectoryName(folder), true);
                }
            }
        }

        [Fact]
        public void RegistryGivesTheNoahVersionAndInstallation()
        {
            using (var temp = new TempFolder())
            {
                string install = temp.Sub("install");
                string output = NoahMachine.RunExample(NoahMachine.Registry(temp.Sub("registry"), install), "info");

                Assert.Contains("CommonUtilExample version 4.12.3.4 starting", output);
                Assert.Contains("Noah installation path: " + install, output);
                Assert.Contains("Noah license upgrade: " + Path.Combine(install, "NoahLicenseUpgrade.exe"), output);
            }
        }

        [Fact]
        public void ServiceAppLoginNamesAreRecognised()
        {
            string name = Util.MakeServiceAppLoginName(4001);
            // The module id is wrapped in "*#%" on both sides. Non-numeric text between the
            // markers is not recognised.
            Assert.Equal("*#%4001*#%", name);
            Assert.True(Util.IsServiceAppLoginName(name));
            Assert.False(Util.IsServiceAppLoginName("*#%DD*#%"));
            Assert.False(Util.IsServiceAppLoginName("bob"));
        }

        [Fact]
        public void ByteArraysAndObjectsRoundTrip()
        {
            byte[] data = Enumerable.Range(0, 10).Select(i => (byte)i).ToArray();
            byte[][] chunks = Util.GetByteArrayChunks(data, 4);
            // Ten bytes in chunks of 4 give 4, 4 and 2; the last chunk holds the remainder.
            Assert.Equal(new[] { 4, 4, 2 }, chunks.Select(c => c.Length));
            Assert.Equal(data, Util.CombineByteArrays(chunks));

            byte[] xml = Util.EncodeObjectXMLByteArray(new CommonUtil.Payload { Guid = "g-1", ServerName = "noahserver" });
            var payload = (CommonUtil.Payload)Util.DecodeObjectXMLByteArray(xml, typeof(CommonUtil.Payload));
            Assert.Equal("noahserver", payload.ServerName);
            // An empty array decodes to null.
            Assert.Null(Util.DecodeObjectXMLByteArray(new byte[0], typeof(CommonUtil.Payload)));
        }
    }
}
