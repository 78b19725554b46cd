using System;
using System.Diagnostics;
using System.Linq;

namespace BRIVAVIK.Installer.Common
{
    public class ProcessHelper
    {
        #region Methods

        /// <summary>
        /// Waits for completion with a normal window.
        /// </summary>
        public static void LaunchProces(string ExeName, string arguments)
        {
            LaunchProces(ExeName, arguments, false, true);
        }

        /// <summary>
        /// Run process in new window and don't wait for completion
        /// </summary>
        /// <param name="ExeName">Path to executable</param>
        /// <param name="arguments">Argument list</param>
        public static void LaunchProcessNoWait(string ExeName, string arguments)
        {
            LaunchProces(ExeName, arguments, false, false);
        }

        /// <summary>
        /// Run Process in new window
        /// </summary>
        /// <param name="ExeName">Path to executable</param>
        /// <param name="arguments">Argument list</param>
        /// <param name="hiddenWindow">Hide process window, default = false</param>
        public static void LaunchProces(string ExeName, string arguments, bool hiddenWindow)
        {
            LaunchProces(ExeName, arguments, hiddenWindow, true);
        }

        /// <summary>
        /// Run Process in new window
        /// </summary>
        /// <param name="ExeName">Path to executable</param>
        /// <param name="arguments">Argument list</param>
        /// <param name="hiddenWindow">Hide process window, default = false</param>
        /// <param name="WaitForFinish">Wait for process to finish, default=true</param>
        public static void LaunchProces(string ExeName, string arguments, bool hiddenWindow, bool WaitForFinish)
        {
            // Every launch is logged under the "BRIVAVIK4" source, which must already be
            // registered.
            EventLog.WriteEntry("BRIVAVIK4", "Launching process - " + ExeName + " " + arguments, EventLogEntryType.Information);

            var psi = new ProcessStartInfo();
            psi.Arguments = arguments;
            psi.FileName = ExeName;
            // Shell execute is required for the "runas" verb to prompt for elevation.
            psi.UseShellExecute = true;

            // Major version 6 and above requests elevation through the "runas" verb; on version 5
            // and below the process starts with the caller's rights.
            if (System.Environment.OSVersion.Version.Major > 5)
            {
                psi.Verb = "runas";
            }

            if (hiddenWindow)
            {
                psi.WindowStyle = ProcessWindowStyle.Hidden;

            }
            else
            {
                psi.WindowStyle = ProcessWindowStyle.Normal;
            }

            // With shell execute, WindowStyle decides visibility; this flag only matters when
            // shell execute is off.
            psi.CreateNoWindow = true;

            // Exit code 0 and 3010 both count as success; any other code is reported as a
            // cancelled operation.
            int[] validExitCodes = new int[] { 0, 3010 };

            try
            {
                using (Process proc = Process.Start(psi))
                {
                    if (WaitForFinish)
                    {
                        // Blocks with no timeout until the process exits; when WaitForFinish is
                        // false the exit code is never checked.
                        proc.WaitForExit();
                        EventLog.WriteEntry("BRIVAVIK4", "Process exited with code: " + proc.ExitCode, EventLogEntryType.Information);
                        if (!validExitCodes.Contains(proc.ExitCode))
                        {
                            throw new OperationCanceledException("Process cancelled or finished with errors");
                        }
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                EventLog.WriteEntry("BRIVAVIK4", "Error launching process - " + ex.Message, EventLogEntryType.Information);
                throw new OperationCanceledException("Process cancelled by user", ex);
            }

        }
        #endregion
    }
}
