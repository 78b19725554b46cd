using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CSharp;
using Privevex.Utility;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    [CollectionDefinition("Noah machine")]
    public class NoahMachineCollection : ICollectionFixture<NoahMachine>
    {
    }

    /// <summary>
    /// CommonUtil keeps its files in fixed machine folders (ProgramData is /usr/share under Mono, and
    /// the code's backslashed names are single folder names there); the folders the tests create are
    /// removed afterwards. Before the first test the settings file turns COM converters off, as Mono
    /// cannot activate COM.
    /// </summary>
    public sealed class NoahMachine : IDisposable
    {
        static readonly string ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string SettingsFile = Path.Combine(ProgramData, @"PRIVEVEX\Noah", "NoahSettings.xml");
        public const string SettingsMutex = @"Global\PRIVEVEX_NOAH_Settings_GlobalLock";
        public static readonly string BackupFolder = ProgramData + @"\PRIVEVEX\NOAH\Backup";
        readonly string[] _created;

        public NoahMachine()
        {
            _created = new[] { Path.GetDirectoryName(SettingsFile), Util.GetSystemUpdatePath(), Util.GetSchemaFolderBase(), BackupFolder }
                .Where(f => !Directory.Exists(f)).ToArray();
            var settings = new SettingsCollection(SettingsFile, SettingsMutex);
            settings["UseCOMConverters"] = false;
            settings.Save();
        }

        public void Dispose()
        {
            foreach (string folder in _created.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Runs the example with a registry folder of its own; returns its output once it succeeded.</summary>
        public static string RunExample(string registry, params string[] args)
        {
            string output;
            int exitCode = RunExample(registry, out output, args);
            Assert.True(exitCode == 0, output);
            return output;
        }

        /// <summary>Runs the example with a registry folder of its own; returns its exit code, and its output and errors.</summary>
        public static int RunExample(string registry, out string output, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommonUtilExample.exe");
            var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (var p = Process.Start(psi))
            {
                var error = p.StandardError.ReadToEndAsync();
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                output += error.Result;
                return p.ExitCode;
            }
        }

        /// <summary>A registry folder holding the Noah version and installation path.</summary>
        public static string Registry(string folder, string installPath)
        {
            string key = Path.Combine(folder, "LocalMachine", "software", "privevex", "installationinfo", "noah", "v4");
            Directory.CreateDirectory(key);
            new XElement("values",
                new XElement("value", new XAttribute("name", "Version"), new XAttribute("type", "string"), "4.12.3.4"),
                new XElement("value", new XAttribute("name", "InstallPath"), new XAttribute("type", "string"), installPath))
                .Save(Path.Combine(key, "values.xml"));
            return folder;
        }

        public static void Compile(string source, string assemblyPath, params string[] resources)
        {
            var parameters = new CompilerParameters { OutputAssembly = assemblyPath };
            parameters.EmbeddedResources.AddRange(resources);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
            Assert.False(results.Errors.HasErrors, string.Join("\n", results.Errors.Cast<CompilerError>()));
        }

        /// <summary>A .NET action converter for audiograms (data type 1): 100 -> 200 upper-cases, 200 -> 500 makes XML.</summary>
        public const string AudiogramConverter = @"
using System; using System.Collections.Generic; using System.Text;
public class AudiogramConverter
{
    public List<Tuple<short, short, short, bool>> GetActionConverterInf()
    {
        return new List<Tuple<short, short, short, bool>> { Tuple.Create((short)1, (short)100, (short)200, false), Tuple.Create((short)1, (short)200, (short)500, true) };
    }
    public byte[] ConvertData(short dataType, short fromFormat, short toFormat, byte[] data)
    {
        string s = Encoding.UTF8.GetString(data);
        return Encoding.UTF8.GetBytes(toFormat == 500 ? ""<Audiogram>"" + s + ""</Audiogram>"" : s.ToUpperInvariant());
    }
}";
    }

    /// <summary>A folder of the test's own under the temp path, removed when disposed.</summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "commonutil-test-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string Sub(string name)
        {
            return Directory.CreateDirectory(System.IO.Path.Combine(Path, name)).FullName;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
