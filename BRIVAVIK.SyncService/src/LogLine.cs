/*
 * Holds one buffered log message and its optional exception until it is flushed.
 */
using System;

namespace BRIVAVIK.Sync
{
    public class LogLine
    {
        public string Line { get; set; }
        public Exception Exception { get; set; }
    }
}
