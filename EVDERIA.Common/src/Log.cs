using System;
using System.IO;

namespace EVDERIA.Common
{
    /// <summary>
    /// Appends timestamped lines to a log file. Each line is written at once, so instances of several
    /// threads or processes on the same file do not overwrite each other.
    /// </summary>
    public class Log
    {
        private static readonly object _lock = new object();
        private readonly string _filePath;

        /// <summary>
        /// Throws when the file cannot be opened for appending.
        /// </summary>
        public Log(string filePath)
        {
            _filePath = filePath;
            File.AppendAllText(_filePath, "");
        }

        public void Write(string line)
        {
            Write(line, null);
        }

        public void Write(string line, Exception ex)
        {
            string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + line + Environment.NewLine;
            if (ex != null)
                text += ex.ToString() + Environment.NewLine;
            lock (_lock)
            {
                File.AppendAllText(_filePath, text);
            }
        }
    }
}
