using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>A folder of the test's own under the temp path, removed when disposed.</summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "inst-test-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }

    static class Processes
    {
        /// <summary>
        /// Runs the program to its end with no input, in the folder and with the environment values (name, value,
        /// ...) given; it must exit with 0 and write nothing to stderr. Returns its output.
        /// </summary>
        public static string Run(string file, string arguments, string folder, params string[] environment)
        {
            var psi = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = folder,
            };
            for (int i = 0; i < environment.Length; i += 2)
                psi.EnvironmentVariables[environment[i]] = environment[i + 1];
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0 && err.Length == 0, err + output);
                return output;
            }
        }
    }
}
