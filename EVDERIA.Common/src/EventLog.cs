using System;
using System.Diagnostics;

namespace EVDERIA.Common
{
    public static class EventLog
    {
        private const string SOURCE = "EVDERIA";

        /// <summary>
        /// Writes an error entry with the exception's details to the Windows event log.
        /// </summary>
        public static void WriteEntry(string message, Exception ex)
        {
            System.Diagnostics.EventLog.WriteEntry(SOURCE, message + Environment.NewLine + ex, EventLogEntryType.Error);
        }
    }
}
