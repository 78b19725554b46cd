using System;
using System.IO;
using System.Xml;
using EVDERIA.Common;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Installer.Tests
{
    public class EvderiaCommonTests
    {
        /// <summary>Runs C# statements in a mono process of their own, with Config's folders under root.</summary>
        static string RunInOtherProcess(string root, string statements)
        {
            // EVDERIA.Common.dll is taken from the test's own base folder and handed to the mono
            // csharp tool with -r.
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EVDERIA.Common.dll");
            // IXDAVIA_FOLDER moves Config's folders under root, so both processes use one config
            // file. The statements are wrapped in single quotes, so they must not contain any.
            return Processes.Run("csharp", "-r:\"" + dll + "\" -e '" + statements + "'", "", "IXDAVIA_FOLDER", root).Trim();
        }

        [Fact]
        public void ConfigWrittenByOneProcessIsReadByAnother()
        {
            using (var root = new TempFolder())
            {
                // The setup writes the mode before the old sync's uninstall, whose custom action reads it back.
                RunInOtherProcess(root.Path, "EVDERIA.Common.Config.SetInstallationParams(\"SN-1\", \"MSI\"); EVDERIA.Common.Config.SetIxdaviaUrlParam(\"http://127.0.0.1:1/\");");

                // The four values are joined with "|" so that one assertion checks everything the
                // second process read.
                string read = RunInOtherProcess(root.Path, "System.Console.Write(EVDERIA.Common.Config.InstallMode + \"|\" + EVDERIA.Common.Config.EvderiaID + \"|\" + EVDERIA.Common.Config.SyncServicePostUrl + \"|\" + EVDERIA.Common.Config.ConfigFilePath);");

                Assert.Equal("MSI|SN-1|http://127.0.0.1:1/|" + Path.Combine(root.Path, "EVDERIA.config"), read);
            }
        }

        [Fact]
        public void EscapedTextWrittenAsXmlTextIsUnescapedToTheSameText()
        {
            // The text mixes markup characters, entities that are already escaped, a control
            // character and CRLF. The entities must come back as literal text, not be decoded.
            string text = "a < b && \"c\" > 'd' &amp; &lt;\u0001\r\n";
            var doc = new XmlDocument();
            XmlElement element = doc.CreateElement("Description");
            element.InnerText = Util.EscapeXML(Util.ReplaceNonPrintableChars(text, "?"));

            var read = new XmlDocument();
            read.LoadXml(element.OuterXml);

            Assert.Equal(text.Replace("\u0001", "?"), Util.UnescapeXML(read.DocumentElement.InnerText));
        }

        [Fact]
        public void ExtractZipFileKeepsTheFoldersAndOverwrites()
        {
            using (var temp = new TempFolder())
            {
                string zip = Path.Combine(temp.Path, "Noah4Pkg.zip");
                using (var output = new ZipOutputStream(File.Create(zip)))
                {
                    foreach (string name in new[] { "Noah_System/Setup.exe", "Noah_System/Installation/BasicModules/Setup.exe" })
                    {
                        output.PutNextEntry(new ZipEntry(name));
                        byte[] content = System.Text.Encoding.ASCII.GetBytes("new " + name);
                        output.Write(content, 0, content.Length);
                    }
                }
                string outFolder = Path.Combine(temp.Path, "out");
                // An older Setup.exe already sits where the first entry goes, so the extraction
                // has to overwrite it.
                Directory.CreateDirectory(Path.Combine(outFolder, "Noah_System"));
                File.WriteAllText(Path.Combine(outFolder, "Noah_System", "Setup.exe"), "old");

                // The nested entry's folders do not exist beforehand, so the extraction has to
                // create them from the entry name.
                Util.ExtractZipFile(zip, "", outFolder);

                Assert.Equal("new Noah_System/Setup.exe", File.ReadAllText(Path.Combine(outFolder, "Noah_System", "Setup.exe")));
                Assert.Equal("new Noah_System/Installation/BasicModules/Setup.exe",
                    File.ReadAllText(Path.Combine(outFolder, "Noah_System", "Installation", "BasicModules", "Setup.exe")));
            }
        }
    }
}
