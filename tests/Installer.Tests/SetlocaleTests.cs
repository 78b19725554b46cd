using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Xunit;

namespace Installer.Tests
{
    public class SetlocaleTests
    {
        static void RunSetlocale(string registry, string verb)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BRIVAVIK.Setup.Setlocale.exe");
            // MONO_REGISTRY_PATH redirects Mono's registry into the temp folder as folders and
            // values.xml files. LANG decides the culture whose LCID gets written.
            Processes.Run("mono", "\"" + exe + "\" " + verb, "", "MONO_REGISTRY_PATH", registry, "LANG", "ja_JP.UTF-8");
        }

        [Fact]
        public void SetWritesTheInstalledLcidAndDelRemovesTheNoahSystemTree()
        {
            using (var reg = new TempFolder())
            {
                RunSetlocale(reg.Path, "set");

                string noahSystem = Path.Combine(reg.Path, "LocalMachine", "software", "privevex", "noah system");
                var values = XDocument.Load(Path.Combine(noahSystem, "version 3.0", "locale settings", "values.xml"));
                var value = values.Root.Element("value");
                Assert.Equal("Current Locale", (string)value.Attribute("name"));
                // The LCID is stored as decimal text; for ja-JP that is 1041.
                Assert.Equal(new CultureInfo("ja-JP").LCID.ToString(), value.Value);

                RunSetlocale(reg.Path, "del");

                Assert.False(Directory.Exists(noahSystem));
                // del removes only the "noah system" key and keeps its parent "privevex".
                Assert.True(Directory.Exists(Path.GetDirectoryName(noahSystem)));
            }
        }
    }
}
