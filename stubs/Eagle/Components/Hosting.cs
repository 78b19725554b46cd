/*
 * Hosting.cs --
 *
 * Stand-in for the script engine's host services (Eagle._Components.Public): evaluation, files, streams,
 * assemblies, time, tracing and web addresses, written from the add-on's command handlers. Not the engine
 * itself. The licence server that the engine would ask (AppDomainOps.LicenseRequest, UriResponse) is not here:
 * both always refuse.
 */

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Eagle._Attributes;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class InterpreterOps
    {
        public static ReturnCode Evaluate(Interpreter interpreter, string fileName, string text, TrustFlags trustFlags,
            ref Result result)
        {
            return interpreter.EvaluateScript(text, ref result);
        }

        public static ReturnCode Evaluate(Interpreter interpreter, string fileName, TextReader reader,
            TrustFlags trustFlags, ref Result result)
        {
            return interpreter.EvaluateScript(reader.ReadToEnd(), ref result);
        }

        public static ReturnCode EvaluateFile(Interpreter interpreter, string fileName, string text, ref Result result)
        {
            return interpreter.EvaluateScript(text, ref result);
        }

        public static ReturnCode EvaluateFile(Interpreter interpreter, string fileName, TextReader reader,
            ref Result result)
        {
            return interpreter.EvaluateScript(reader.ReadToEnd(), ref result);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class SharedScriptOps
    {
        public static ReturnCode Evaluate(Interpreter interpreter, string text, ref Result result)
        {
            return interpreter.EvaluateScript(text, ref result);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class CommonOps
    {
        public static class Isolated
        {
            /// <summary>
            /// Evaluates a script; this stand-in has one (global) call frame, so the frame is kept as given.
            /// </summary>
            public static ReturnCode EvaluateScript(Interpreter interpreter, string text, ref ICallFrame frame,
                ref Result result, ref int errorLine)
            {
                return interpreter.EvaluateScript(text, ref result);
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class InternalEngineOps
    {
        public static int GetIterationLimit(Interpreter interpreter)
        {
            return Limits.Unlimited;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ExpressionOps
    {
        /// <summary>
        /// This stand-in has no expression syntax of its own: the expression is evaluated as a script and its
        /// result read as a boolean.
        /// </summary>
        public static ReturnCode EvaluateBoolean(Interpreter interpreter, CultureInfo cultureInfo, string text,
            string description, ref bool value, ref Result result)
        {
            Result localResult = null;

            if (interpreter.EvaluateScript(text, ref localResult) != ReturnCode.Ok)
            {
                result = localResult;
                return ReturnCode.Error;
            }

            return Value.GetBoolean2(localResult, ValueFlags.AnyBoolean, cultureInfo, ref value, ref result);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class CommandOps
    {
        public static ReturnCode RemoveCommands(Interpreter interpreter, string name)
        {
            Result error = null;

            return interpreter.RemoveCommand(name, ref error);
        }

        /// <summary>
        /// A loop that ended with break or continue has no result of its own.
        /// </summary>
        public static void Update(ReturnCode code, ref Result result)
        {
            if ((code == ReturnCode.Break) || (code == ReturnCode.Continue))
                result = String.Empty;
        }

        /// <summary>
        /// Whether the interpreter runs for an interactive user; this stand-in has no interactive host.
        /// </summary>
        public static bool InteractiveOnly(Interpreter interpreter, IPluginData pluginData)
        {
            return interpreter.GetHost() != null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class DebugOps
    {
        public static void Complain(Interpreter interpreter, ReturnCode code, Result result)
        {
            Trace.WriteLine(String.Format("{0}: {1}", code, result), typeof(DebugOps).Name);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class TraceOps
    {
        public static void DebugTrace(string message, string category, TracePriority priority)
        {
            Trace.WriteLine(message, category);
        }

        /// <summary>
        /// The bytes as hexadecimal digits, under a title.
        /// </summary>
        public static string DebugBytes(string title, byte[] bytes, ref Result error)
        {
            if (bytes == null)
            {
                error = "invalid bytes";
                return null;
            }

            return String.Format("{0}: {1}", title, BitConverter.ToString(bytes).Replace("-", String.Empty));
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class TimeOps
    {
        public static DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class HostOps
    {
        public static bool IsVisible(string directory)
        {
            return Directory.Exists(directory);
        }

        /// <summary>
        /// Reads all of the standard input.
        /// </summary>
        public static ReturnCode GetStandardInput(string prompt, CultureInfo cultureInfo, ref byte[] bytes,
            ref Result error)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    Console.OpenStandardInput().CopyTo(stream);
                    bytes = stream.ToArray();
                }

                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }
        }

        /// <summary>
        /// Asks a yes or no question on the console.
        /// </summary>
        public static ReturnCode GetBoolFromInStandardInput(Interpreter interpreter, CultureInfo cultureInfo,
            string prompt, string label, ref bool value, ref Result error)
        {
            Console.Write("{0} {1} ", label, prompt);

            return Value.GetBoolean2(Console.ReadLine(), ValueFlags.AnyBoolean, cultureInfo, ref value, ref error);
        }

        /// <summary>
        /// Splits text at a separator into patterns.
        /// </summary>
        public static ReturnCode MaybeSplitPatterns(Interpreter interpreter, string text, string separator,
            int limit, bool unused, ref StringList patterns, ref Result error)
        {
            if (text == null)
            {
                error = "invalid patterns";
                return ReturnCode.Error;
            }

            patterns = new StringList(text.Split(new string[] { separator }, StringSplitOptions.None));
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class PathOps
    {
        public static PathFlags GetSecurePathFlags()
        {
            return PathFlags.None;
        }

        public static bool IsSamePath(Interpreter interpreter, string path1, string path2)
        {
            return String.Equals(Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class FileOps
    {
        public const string NoChannelName = "";
        public const string SearchAnyPattern = "*";

        /// <summary>
        /// Opens a resource of the assembly by name, else the file of that name.
        /// </summary>
        public static Stream OpenForReadWithAssembly(Assembly assembly, string name, ref Result error)
        {
            try
            {
                Stream stream = (assembly != null) ? assembly.GetManifestResourceStream(name) : null;

                return stream ?? File.OpenRead(name);
            }
            catch (Exception e)
            {
                error = e;
                return null;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class StreamOps
    {
        public static StreamReader OpenForRead(Stream stream)
        {
            return new StreamReader(stream);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class RandomOps
    {
        /// <summary>
        /// The key that a document was encrypted with is kept with the engine's licensing data, which this
        /// stand-in does not have.
        /// </summary>
        public static bool GetEncryptionKey(Assembly assembly, Encoding encoding, string fileName, ref byte[] key,
            ref Result error)
        {
            error = String.Format("no encryption key for \"{0}\"", fileName);
            return false;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class PolicyOps
    {
        /// <summary>
        /// The bytes of a script text in the encoding scripts are run in (UTF-8).
        /// </summary>
        public static bool TryGetExecutableEncoding(string text, bool unused, ref byte[] bytes, ref Result error)
        {
            if (text == null)
            {
                error = "invalid script text";
                return false;
            }

            bytes = Encoding.UTF8.GetBytes(text);
            return true;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class AssemblyOps
    {
        public static Assembly GetReleaseExecutable()
        {
            return Assembly.GetEntryAssembly();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class AppDomainOps
    {
        public static Assembly GetCurrentAssembly()
        {
            return Assembly.GetCallingAssembly();
        }

        public static Assembly GetAssembly(string name, Interpreter interpreter, ref Result error)
        {
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception e)
            {
                error = e;
                return null;
            }
        }

        /// <summary>
        /// Reads the options named by an algorithm: a list of name and value pairs.
        /// </summary>
        public static ReturnCode GetOption(Interpreter interpreter, string text, ref StringDictionary options,
            ref Result error)
        {
            options = ArrayOps.FromString(text, false, ref error);
            return (options != null) ? ReturnCode.Ok : ReturnCode.Error;
        }

        /// <summary>
        /// Where the licence server for a release lives is the engine vendor's data, which this stand-in does
        /// not have.
        /// </summary>
        public static Uri GetUriFromVersion(Assembly assembly, CultureInfo cultureInfo, ref Result error)
        {
            error = String.Format("no licence server is known for {0}", (assembly != null) ? assembly.FullName : null);
            return null;
        }

        /// <summary>
        /// Stand-in for the licence server: it always refuses.
        /// </summary>
        public static ReturnCode LicenseRequest(Interpreter interpreter, Uri uri, Encoding encoding, Guid id,
            int? timeout, ref string output, ref Result error)
        {
            error = String.Format("licence request {0} refused: no licence server in this build", id);
            return ReturnCode.Error;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class UriResponse
    {
        /// <summary>
        /// Stand-in for the licence server's container requests: it always refuses.
        /// </summary>
        public static ReturnCode GetContainer(Interpreter interpreter, Uri uri, object unused, string id,
            StringDictionary options, Encoding encoding, string comment, int? timeout, bool unused2,
            bool noAdjust, ref string text, ref Result error)
        {
            error = String.Format("request to {0} refused: no licence server in this build", uri);
            return ReturnCode.Error;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class ArrayOps
    {
        /// <summary>
        /// Reads a list of name and value pairs.
        /// </summary>
        public static StringDictionary FromString(string text, bool unused, ref Result error)
        {
            StringList list = null;

            if (StringList.TryParse(text, ref list, ref error) != ReturnCode.Ok)
                return null;

            if ((list.Count % 2) != 0)
            {
                error = "list must have an even number of elements";
                return null;
            }

            StringDictionary dictionary = new StringDictionary();

            for (int index = 0; index < list.Count; index += 2)
                dictionary[list[index]] = list[index + 1];

            return dictionary;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class WebOps
    {
        public static bool GetUri(string text, UriKind uriKind, ref Uri uri)
        {
            return Uri.TryCreate(text, uriKind, out uri);
        }

        public static bool DecodeBase64(Interpreter interpreter, Encoding encoding, string text, int? timeout,
            bool unused, ref byte[] bytes, ref Result error)
        {
            try
            {
                bytes = Convert.FromBase64String(text);
                return true;
            }
            catch (Exception e)
            {
                error = e;
                return false;
            }
        }

        public static string Encode(byte[] bytes)
        {
            return (bytes != null) ? Convert.ToBase64String(bytes) : null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class PluginOps
    {
        /// <summary>
        /// Joins a relative part and query values onto a base address; with PartExistFail, a base that already
        /// has a query or fragment is refused.
        /// </summary>
        public static ReturnCode MakeUri(Uri baseUri, string part, StringDictionary query, Encoding encoding,
            UriFlags flags, ref Uri uri, ref Result error)
        {
            if (((flags & UriFlags.PartExistFail) == UriFlags.PartExistFail) &&
                (!String.IsNullOrEmpty(baseUri.Query) || !String.IsNullOrEmpty(baseUri.Fragment)))
            {
                error = String.Format("uri \"{0}\" already has a query or fragment", baseUri);
                return ReturnCode.Error;
            }

            UriBuilder builder = new UriBuilder(new Uri(baseUri, part ?? String.Empty));
            StringBuilder text = new StringBuilder();

            if (query != null)
            {
                foreach (KeyValuePair<string, string> pair in query)
                {
                    if (text.Length > 0)
                        text.Append('&');

                    text.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(
                        Uri.EscapeDataString(pair.Value ?? String.Empty));
                }
            }

            builder.Query = text.ToString();
            uri = builder.Uri;
            return ReturnCode.Ok;
        }

        public static Result MakeResult(Uri uri)
        {
            return (uri != null) ? uri.ToString() : null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Rules by name, each with its values.
    /// </summary>
    public sealed class RuleSetDictionary : Dictionary<string, StringList>
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    public sealed class RuleSet : List<string>, IRuleSet
    {
        public override string ToString()
        {
            return new StringList(this).ToString();
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    public static class RuleSetOps
    {
        public static readonly IRuleSet Empty = new RuleSet();

        /// <summary>
        /// Reads rules: a list of rule names, each followed by the list of its values.
        /// </summary>
        public static RuleSetDictionary ParseDictionary(string text, CultureInfo cultureInfo, Enum type,
            bool unused1, bool unused2, ref Result error)
        {
            StringDictionary pairs = ArrayOps.FromString(text, false, ref error);

            if (pairs == null)
                return null;

            RuleSetDictionary dictionary = new RuleSetDictionary();

            foreach (KeyValuePair<string, string> pair in pairs)
            {
                StringList values = null;

                if (StringList.TryParse(pair.Value, ref values, ref error) != ReturnCode.Ok)
                    return null;

                dictionary[pair.Key] = values;
            }

            return dictionary;
        }

        /// <summary>
        /// Adds each rule as "name value ..." to a copy of the rule set; names listed as unsupported are left
        /// out. The count is that of the rules added.
        /// </summary>
        public static IRuleSet ConfigureFromDictionary(RuleSetDictionary dictionary, Interpreter interpreter,
            IRuleSet ruleSet, MatchMode matchMode, StringList unsupported, bool unused1, bool unused2,
            bool unused3, ref int count, ref Result error)
        {
            RuleSet localRuleSet = new RuleSet();
            RuleSet oldRuleSet = ruleSet as RuleSet;

            if (oldRuleSet != null)
                localRuleSet.AddRange(oldRuleSet);

            count = 0;

            foreach (KeyValuePair<string, StringList> pair in dictionary)
            {
                if ((unsupported != null) && unsupported.Contains(pair.Key))
                    continue;

                localRuleSet.Add(pair.Key + " " + pair.Value);
                count++;
            }

            return localRuleSet;
        }
    }
}
