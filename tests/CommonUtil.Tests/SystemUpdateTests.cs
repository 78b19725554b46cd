using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [Collection("Noah machine")]
    public class SystemUpdateTests
    {
        [Fact]
        public void NewerExternalUpdateInstallsItsSchemasAndConverters()
        {
            using (var temp = new TempFolder())
            {
                // Any earlier system update is removed, so the external package is compared only
                // with the embedded version.
                if (Directory.Exists(Util.GetSystemUpdatePath())) Directory.Delete(Util.GetSystemUpdatePath(), true);

                // The installation's CoreUtil.dll carries an older system update.
                string embedded = temp.Sub("embedded");
                // A comment line and "\n" here, "\r\n" in the update: both forms of version.txt
                // must parse.
                File.WriteAllText(Path.Combine(embedded, "version.txt"), "// schemas\nversion = 5\n");
                File.WriteAllText(Path.Combine(temp.Sub("embedded/WSI"), "Old.xsd"), "<schema/>");
                string resource = Path.Combine(temp.Path, "CoreUtil.Resources.Schemas.zip");
                new FastZip().CreateZip(resource, embedded, true, null);
                string install = temp.Sub("install");
                // The zip is embedded as a resource of the compiled CoreUtil.dll in the install
                // folder.
                NoahMachine.Compile("class CoreUtil {}", Path.Combine(install, "CoreUtil.dll"), resource);

                string update = temp.Sub("update");
                File.WriteAllText(Path.Combine(update, "version.txt"), "version = 7\r\n");
                File.WriteAllText(Path.Combine(temp.Sub("update/WSI"), "Audiogram.xsd"), "<schema/>");
                File.WriteAllText(Path.Combine(temp.Sub("update/Actions"), "1-100-500.xsd"), "<schema/>");
                // The converter ships inside the package's Converters folder.
                NoahMachine.Compile(NoahMachine.AudiogramConverter, Path.Combine(temp.Sub("update/Converters"), "AudiogramConverter.dll"));
                string zip = Path.Combine(temp.Path, "Schemas.zip");
                new FastZip().CreateZip(zip, update, true, null);

                string output = NoahMachine.RunExample(NoahMachine.Registry(temp.Sub("registry"), install), "update", zip);

                Assert.Contains("System update version 7 (external), embedded version 5", output);
                Assert.Contains("Action converter package version 7", output);
                Assert.Contains(".NET converter: datatype 1, format 200 -> 500", output);
                Assert.True(File.Exists(Path.Combine(Util.GetSchemaFolderBase(), "WSI", "Audiogram.xsd")));
                Assert.True(File.Exists(Path.Combine(Util.GetSchemaFolderBase(), "Actions", "1-100-500.xsd")));
                // Installing the newer package replaces the schema folder, so the embedded
                // version's Old.xsd is gone.
                Assert.False(File.Exists(Path.Combine(Util.GetSchemaFolderBase(), "WSI", "Old.xsd")));
            }
        }

        [Fact]
        public void ConvertStepsThroughTheFormatsWithTheNetConverters()
        {
            using (var temp = new TempFolder())
            {
                // The converter goes into the machine-wide system update path. It is deleted in
                // finally so other tests do not pick it up.
                string converter = Path.Combine(Directory.CreateDirectory(Path.Combine(Util.GetSystemUpdatePath(), "Converters")).FullName, "AudiogramConverter.dll");
                NoahMachine.Compile(NoahMachine.AudiogramConverter, converter);
                string input = Path.Combine(temp.Path, "audiogram.100");
                string xml = Path.Combine(temp.Path, "audiogram.500");
                File.WriteAllText(input, "left 20 dB");
                try
                {
                    // No converter goes from 100 to 500 directly: 100 -> 200 -> 500.
                    NoahMachine.RunExample(temp.Sub("registry"), "convert", "1", "100", "500", input, xml);
                }
                finally
                {
                    File.Delete(converter);
                }
                Assert.Equal("<Audiogram>LEFT 20 DB</Audiogram>", File.ReadAllText(xml));
            }
        }
    }
}
