using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace NoahClient.Tests
{
    /// <summary>
    /// Starts NoahClient.exe as the README does, from a copy of its build folder in a temp folder, so
    /// that the log its config names (NoahClient.log beside the exe) lands there.
    /// </summary>
    public sealed class StartTests : IDisposable
    {
        /// <summary>
        /// Four levels up from the test output to the client's Debug build, which must exist before
        /// these tests run.
        /// </summary>
        static readonly string Build = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../NoahClient/bin/Debug"));
        /// <summary>
        /// A fresh folder per test, so logs and lock files never mix between runs.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "NoahClient.Tests." + Guid.NewGuid().ToString("N"));

        public StartTests()
        {
            Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(Build))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Empty until the client first writes the log, so callers poll.
        /// </summary>
        string Log => File.Exists(Path.Combine(dir, "NoahClient.log")) ? File.ReadAllText(Path.Combine(dir, "NoahClient.log")) : "";

        Process Start(string file, string args, bool input = false)
        {
            var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = input, RedirectStandardOutput = true, RedirectStandardError = true };
            var p = Process.Start(psi);
            // Reading output in the background keeps the child from blocking on a full pipe.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        void WaitForLog(string text, Process p)
        {
            // Polls up to 300 × 100 ms = 30 s, failing at once if the process has already exited.
            for (int i = 0; i < 300 && !Log.Contains(text); i++)
            {
                Assert.False(p.HasExited, "exited early:\n" + Log);
                Thread.Sleep(100);
            }
            Assert.Contains(text, Log);
        }

        static void Ended(Process p, int exitCode)
        {
            Assert.True(p.WaitForExit(30000), "still running");
            Assert.Equal(exitCode, p.ExitCode);
        }

        [Fact]
        public void ServiceStartsUnderMonoServiceRefusesASecondAndStopsOnSigterm()
        {
            string lockFile = Path.Combine(dir, "NoahClient.lock");
            // The lock file is in the temp folder, so the second start sees this one and no other
            // run's.
            Process service = Start("mono-service", "--no-daemon -l:" + lockFile + " NoahClient.exe");
            try
            {
                WaitForLog("OnStart2", service);
                Assert.Contains("ClientApp.Start instance:1", Log);

                Process second = Start("mono-service", "--no-daemon -l:" + lockFile + " NoahClient.exe");
                Ended(second, 1);

                // SIGTERM makes mono-service stop the service and exit with 0.
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                Ended(service, 0);
                Assert.Contains("ClientApp.Stop instance:1", Log);
                Assert.Contains("OnStop", Log);
            }
            finally
            {
                // Kills a run left over by a failed assert before Dispose deletes its folder.
                if (!service.HasExited)
                    service.Kill();
            }
        }

        [Fact]
        public void ConsoleModeRunsUntilCtrlC()
        {
            // Mono hands Ctrl+C to Console.CancelKeyPress only on a terminal: script gives it one. Its shell
            // execs mono, so that no shell waits in the terminal's process group and dies of the SIGINT.
            Process console = Start("script", "-qec \"exec env TERM=xterm mono NoahClient.exe -console\" /dev/null", true);
            try
            {
                WaitForLog("Console mode instance:1", console);
                // Ctrl+C typed into the terminal, which the terminal turns into SIGINT for mono.
                console.StandardInput.Write('\u0003');
                console.StandardInput.Flush();
                Ended(console, 0);
                Assert.Contains("ClientApp.Stop instance:1", Log);
                Assert.Contains("Console mode stopped", Log);
            }
            finally
            {
                if (!console.HasExited)
                    console.Kill();
            }
        }
    }
}
