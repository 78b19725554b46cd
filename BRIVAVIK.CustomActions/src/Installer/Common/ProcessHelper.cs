/*
 * Starts external programs through the shell, asking for elevation on Windows Vista and later, and
 * optionally waits to check the exit code. The shorter overloads fill in defaults and forward to
 * the four-argument method.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;

namespace BRIVAVIK.Installer.Common
{
    public class ProcessHelper
    {
        public static void LaunchProces(string ExeName, string arguments)
        {
            LaunchProces(ExeName, arguments, false, true);
        }

        public static void LaunchProcessNoWait(string ExeName, string arguments)
        {
            LaunchProces(ExeName, arguments, false, false);
        }

        public static void LaunchProces(string ExeName, string arguments, bool hiddenWindow)
        {
            LaunchProces(ExeName, arguments, hiddenWindow, true);
        }

        public static void LaunchProces(string ExeName, string arguments, bool hiddenWindow, bool WaitForFinish)
        {

            EventLog.WriteEntry("BRIVAVIK4", "Launching process - " + ExeName + " " + arguments, EventLogEntryType.Information);

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.Arguments = arguments;
            psi.FileName = ExeName;
            psi.UseShellExecute = true;
            // Major version 6 and above is Vista or later; the runas verb requests elevation and
            // needs UseShellExecute set to true.
            if (Environment.OSVersion.Version.Major > 5)
                psi.Verb = "runas";

            if (hiddenWindow) 
                psi.WindowStyle = ProcessWindowStyle.Hidden;
            else 
                psi.WindowStyle = ProcessWindowStyle.Normal;
            psi.CreateNoWindow = true;

            try
            {
                using (Process p = Process.Start(psi))
                {
                    if (WaitForFinish)
                    {
                        p.WaitForExit();
                        EventLog.WriteEntry("BRIVAVIK4", "Process exited with code: " + p.ExitCode, EventLogEntryType.Information);

                        // Exit codes 0 and 3010 pass, while any other code, e.g. 1, throws;
                        // without waiting the exit code is never checked.
                        if (!(new int[] { 0, 3010 }).Contains(p.ExitCode))
                            throw new OperationCanceledException("Process cancelled or finished with errors");
                    }
                }
            }
            catch (Win32Exception ex)
            {
                EventLog.WriteEntry("BRIVAVIK4", "Error launching process - " + ex.Message, EventLogEntryType.Information);
                // A declined elevation prompt or a missing file surfaces as Win32Exception and is
                // rethrown with the original kept as inner exception.
                throw new OperationCanceledException("Process cancelled by user", ex);
            }

        }
    }
}
