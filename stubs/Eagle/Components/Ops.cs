/*
 * Ops.cs --
 *
 * Stand-in for the script engine's helper classes (Eagle._Components.Public), written from the add-on's calls:
 * only the members it calls, each doing the plain work its name and callers show. Not the engine itself.
 */

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class Utility
    {
        public static void DebugTrace(string message, string category, TracePriority priority)
        {
            Trace.WriteLine(message, category);
        }

        ///////////////////////////////////////////////////////////////////////

        public static string FormatWrapOrNull(object value)
        {
            return FormatOps.WrapOrNull(value);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The folder that holds the engine's binaries.
        /// </summary>
        public static string GetBinaryPath()
        {
            return Path.GetDirectoryName(typeof(Utility).Assembly.Location);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The flags of the CommandFlags attribute on a command class (or on the class of a command object).
        /// </summary>
        public static CommandFlags GetCommandFlags(object value)
        {
            Type type = (value as Type) ?? ((value != null) ? value.GetType() : null);
            object[] attributes = (type != null) ?
                type.GetCustomAttributes(typeof(Eagle._Attributes.CommandFlagsAttribute), false) : null;

            return ((attributes != null) && (attributes.Length > 0)) ?
                ((Eagle._Attributes.CommandFlagsAttribute)attributes[0]).Flags : CommandFlags.None;
        }

        ///////////////////////////////////////////////////////////////////////

        public static object TryParseFlagsEnum(Interpreter interpreter, Type enumType, string oldValue,
            string newValue, CultureInfo cultureInfo, bool allowInteger, bool unused, bool noCase, ref Result error)
        {
            return EnumOps.TryParseFlags(interpreter, enumType, oldValue, newValue, cultureInfo, allowInteger,
                unused, noCase, ref error);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class FormatOps
    {
        public static string WrapOrNull(object value)
        {
            return (value != null) ? "{" + EncodeOps.ToString(value) + "}" : "<null>";
        }

        public static string WrapOrNullObject(object value) { return WrapOrNull(value); }

        public static string DisplayDateTime(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static StringBuilder InterpreterExecutionContext(Interpreter interpreter)
        {
            return new StringBuilder((interpreter != null) ? interpreter.GetHashCode().ToString(
                CultureInfo.InvariantCulture) : "<null>");
        }

        public static string ObjectPluginData(IPluginData pluginData)
        {
            return (pluginData != null) ? pluginData.GetType().FullName : "<null>";
        }

        public static string Identity(object value, bool unused)
        {
            return WrapOrNull(value);
        }

        // The names of a sandbox's log files and of the folders of a download.
        public const string LogSummaryFileName = "summary.log";
        public const string LogFaultFileName = "fault.log";
        public const string LogSummaryFinalFileName = "summaryFinal.log";
        public const string NewTemporaryDirectory = "new";
        public const string OldTemporaryDirectory = "old";
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class EncodeOps
    {
        public static string ToString(object value)
        {
            IFormattable formattable = value as IFormattable;

            if (formattable != null)
                return formattable.ToString(null, CultureInfo.InvariantCulture);

            return (value != null) ? value.ToString() : null;
        }

        ///////////////////////////////////////////////////////////////////////

        public static string ToStringBase64(byte[] value, bool noPad)
        {
            string text = Convert.ToBase64String(value);

            return noPad ? text.TrimEnd('=') : text;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Appends the text of each value to a string list, which is created when null.
        /// </summary>
        public static void Serialize(object value1, object value2, ref IStringList list)
        {
            if (list == null)
                list = new StringList();

            StringList strings = (StringList)list;

            strings.Add(ToString(value1));
            strings.Add(ToString(value2));
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Appends the bytes of each value (UTF-8 for text) to a list, which is created when null.
        /// </summary>
        public static void Serialize(object value1, object value2, ref IList<byte[]> list)
        {
            if (list == null)
                list = new List<byte[]>();

            foreach (object value in new object[] { value1, value2 })
            {
                byte[] bytes = value as byte[];

                list.Add(((bytes != null) || (value == null)) ? bytes : Encoding.UTF8.GetBytes(ToString(value)));
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class MarshalOps
    {
        public static bool SequenceEqual(byte[] left, byte[] right)
        {
            if ((left == null) || (right == null))
                return (left == null) && (right == null);

            return Enumerable.SequenceEqual(left, right);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class GlobalState
    {
        public static readonly string EmptyString = String.Empty;

        public static long GetCurrentThreadId()
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// This stand-in runs no evaluation-time (trial) builds and uses local dates.
        /// </summary>
        public static bool IsEvaluationTime() { return false; }
        public static bool IsLocalDates() { return true; }
    }
}
