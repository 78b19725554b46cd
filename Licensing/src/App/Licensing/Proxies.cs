using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Private;

namespace App.Licensing
{
    /// <summary>
    /// Helpers that the commands call under short or numbered names (see Helpers.cs). Each does
    /// the plain work that its callers show; none reads or decodes a hidden value.
    /// </summary>
    #region Command Flags
    internal static class InstanceHolder363
    {
        internal static void SetFlags(Eagle._Commands.Default command, CommandFlags flags) { command.Flags = flags; }
    }

    internal static class ZenithNinth
    {
        internal static CommandFlags GetFlags(Eagle._Commands.Default command) { return command.Flags; }
    }

    internal static class InstanceHolder418
    {
        internal static Type GetObjectType(object value) { return value.GetType(); }
        internal static IPlugin GetPlugin(Eagle._Commands.Default command) { return command.Plugin; }
    }

    internal static class IndexSecond
    {
        internal static Type GetBaseType(Type type) { return type.BaseType; }

        /// <summary>
        /// The stand-in host's plug-ins carry no flags.
        /// </summary>
        internal static PluginFlags GetPluginFlags(IPlugin plugin) { return PluginFlags.None; }
    }

    internal static class EmberThird
    {
        internal static CommandFlags GetCommandFlags(Type type) { return Utility.GetCommandFlags(type); }

        /// <summary>
        /// Plug-in flags imply no command flag in the stand-in host.
        /// </summary>
        internal static CommandFlags ToCommandFlags(PluginFlags flags) { return CommandFlags.None; }
    }

    internal static class YokeFourth
    {
        internal static CommandFlags GetCommandFlags(object command) { return Utility.GetCommandFlags(command); }
    }

    internal static class InstanceHolder242
    {
        internal static object GetPluginData(Eagle._Commands.Default command) { return command.Plugin; }
        internal static object isw(Eagle._Commands.Default command) { return command.Plugin; }
    }

    internal static class InstanceHolder035
    {
        internal static string GetName(Eagle._Commands.Default command) { return command.Name; }
    }

    /// <summary>
    /// The features and restrictions that a licence command asks of the licence.
    /// </summary>
    internal static class VersionComparer
    {
        internal static string kks(LicenseCommand command) { return command.Features; }
    }

    internal static class FontMetrics
    {
        internal static string ktu(LicenseCommand command) { return command.Restrictions; }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Arguments and Results
    internal static class InstanceHolder291
    {
        internal static int GetCount(ArgumentList arguments) { return arguments.Count; }
    }

    internal static class PrismFirst
    {
        internal static Argument GetArgument(ArgumentList arguments, int index) { return arguments[index]; }
    }

    internal static class QuillSixth
    {
        internal static string ArgumentStringReader(Argument argument) { return argument; }
    }

    internal static class ArgumentValues
    {
        internal static object GetValue(Argument argument) { return argument.String; }
    }

    internal static class InstanceHolder105
    {
        internal static bool IsNullOrEmpty(string value) { return String.IsNullOrEmpty(value); }
    }

    internal static class RepositoryCache
    {
        /// <summary>
        /// Case-sensitive. Two nulls are equal.
        /// </summary>
        internal static bool Matches(string value, string name) { return String.Equals(value, name, StringComparison.Ordinal); }
    }

    internal static class NullableReset
    {
        internal static void Reset(ref bool? value) { value = null; }
    }

    internal static class InstanceHolder079
    {
        /// <summary>
        /// A null value gives a null result, not an empty string.
        /// </summary>
        internal static Result MakeResult(object value) { return (value != null) ? value.ToString() : null; }
    }

    internal static class InstanceHolder366
    {
        internal static Result ToResult(object value) { return InstanceHolder079.MakeResult(value); }
        internal static Result ListResult(IEnumerable<string> values) { return (values != null) ? new StringList(values) : null; }
    }

    internal static class InstanceHolder268
    {
        internal static Result ToResult(long value) { return value; }
        /// <summary>
        /// A null value stays a null result rather than becoming zero.
        /// </summary>
        internal static Result NumberResult(long? value) { return (value != null) ? (Result)(long)value : null; }
    }

    internal static class InstanceHolder245
    {
        internal static Result ToResult(StringList list) { return list; }
        internal static Result ListToResult(StringList list) { return list; }
    }

    internal static class SharedHolder137
    {
        internal static Result ToResult(Guid value) { return value; }
    }

    internal static class SharedHolder319
    {
        internal static Result GetValue(Argument argument) { return argument; }
    }

    internal static class InstanceHolder206
    {
        internal static string Format(string format, params object[] values) { return String.Format(format, values); }
    }

    internal static class InstanceHolder128
    {
        internal static string ToText(object value) { return (value != null) ? value.ToString() : null; }
    }

    internal static class TokenFifth
    {
        internal static string MakeList(string[] values) { return StringList.MakeList(values); }
        internal static string Join(string[] values) { return StringList.MakeList(values); }
        internal static string Concat(string[] values) { return String.Concat(values); }
    }

    internal static class MantleFourth
    {
        internal static string MakeList(object[] values) { return StringList.MakeList(values); }
        internal static string Join(object[] values) { return StringList.MakeList(values); }
    }

    internal static class FlintNinth
    {
        internal static string Display(string value) { return value ?? "<null>"; }
    }

    internal static class AnchorFirst
    {
        internal static string WrapOrNull(object value) { return FormatOps.WrapOrNull(value); }
        internal static string ForDisplay(string value) { return value ?? "<null>"; }
    }

    internal static class GateFifth
    {
        internal static Result Combine(ResultList errors) { return (errors != null) ? errors.ToString() : null; }
    }

    internal static class ObjectResults
    {
        /// <summary>
        /// Both casts throw when the value is of another type. NullChecks gives null instead.
        /// </summary>
        internal static Result GetText(object value) { return (string)value; }
        internal static Result FromObjectArray(object value) { return StringList.MakeList((object[])value); }
    }

    internal static class NullChecks
    {
        internal static string AsText(object value) { return value as string; }
        internal static object[] ErrorFromArray(object value) { return value as object[]; }
        internal static IComparable AsComparable(object value) { return value as IComparable; }
    }

    internal static class YokeTenth
    {
        internal static StringList ToStringList(IEnumerable<string> values) { return (values != null) ? new StringList(values) : null; }
    }

    internal static class InstanceHolder109
    {
        internal static StringList ToStringList(IEnumerable<string> values) { return new StringList(values); }
    }

    internal static class InputFilter
    {
        internal static StringList ToStringList(IEnumerable<ulong> values)
        {
            StringList list = new StringList();

            // Invariant culture keeps the digits the same on every machine. A null sequence
            // throws.
            foreach (ulong value in values)
                list.Add(value.ToString(CultureInfo.InvariantCulture));

            return list;
        }
    }

    internal static class InstanceHolder355
    {
        internal static bool Contains(StringList list, string value) { return list.Contains(value); }
    }

    internal static class InstanceHolder432
    {
        /// <summary>
        /// Ordinal order is culture-independent and puts uppercase before lowercase.
        /// </summary>
        internal static void Sort(StringList list) { list.Sort(StringComparer.Ordinal); }
    }

    internal static class SharedHandlerFive
    {
        internal static IEnumerable<string> GetKeys(ObjectDictionary dictionary) { return dictionary.Keys; }
    }

    internal static class ListNormalizer
    {
        /// <summary>
        /// Sorts a list and drops its duplicates; a null list becomes empty.
        /// </summary>
        internal static void Normalize(ref StringList list)
        {
            // The comparison is ordinal, so case matters and uppercase sorts first. For example, {
            // "b", "a", "B", "a" } becomes { "B", "a", "b" }. The caller's reference always ends
            // up pointing at a new list.
            SortedSet<string> set = new SortedSet<string>((IEnumerable<string>)list ?? new string[0], StringComparer.Ordinal);

            list = new StringList(set);
        }

        internal static bool IsListOrEmpty(string value)
        {
            StringList list = null;
            Result error = null;

            // True for null, for "", and for text that parses as a list of no elements. Text that
            // fails to parse gives false rather than an error.
            return String.IsNullOrEmpty(value) ||
                ((StringList.TryParse(value, ref list, ref error) == ReturnCode.Ok) && (list.Count == 0));
        }
    }

    internal static class NameNormalizer2
    {
        /// <summary>
        /// A variable name without its global prefix and array element.
        /// </summary>
        internal static string GetAnyBaseName(string name)
        {
            if (name == null)
                return null;

            // Only one leading "::" is removed. For example, "::foo(bar)" gives "foo", "foo(x)"
            // gives "foo", and "bar" stays "bar".
            if (name.StartsWith("::", StringComparison.Ordinal))
                name = name.Substring(2);

            int index = name.IndexOf('(');

            return (index != -1) ? name.Substring(0, index) : name;
        }
    }

    internal static class SignalTenth
    {
        internal static ReturnCode GetBoolean(string text, ValueFlags flags, CultureInfo cultureInfo, ref bool value, ref Result error)
        {
            return Value.GetBoolean2(text, flags, cultureInfo, ref value, ref error);
        }
    }

    internal static class InstanceHolder082
    {
        internal static ReturnCode GetNullableBoolean(string text, ValueFlags flags, CultureInfo cultureInfo, ref bool? value, ref Result error)
        {
            return Value.GetNullableBoolean2(text, flags, cultureInfo, ref value, ref error);
        }
    }

    internal static class InstanceHolder058
    {
        internal static CultureInfo GetCulture(Interpreter interpreter) { return interpreter.CultureInfo; }
    }

    internal static class InstanceHolder145
    {
        internal static ReturnCode GetVersion(string text, CultureInfo cultureInfo, ref Version version, ref Result error)
        {
            Version value;

            // Version.TryParse needs two to four numeric parts, so "1" fails while "1.0" passes.
            // On failure the version is left unchanged.
            if (!Version.TryParse(text, out value))
            {
                error = String.Format("expected version but got \"{0}\"", text);
                return ReturnCode.Error;
            }

            version = value;
            return ReturnCode.Ok;
        }

        internal static ReturnCode StringToVersion(string text, CultureInfo cultureInfo, ref Version version, ref Result error)
        {
            return GetVersion(text, cultureInfo, ref version, ref error);
        }
    }

    internal static class InstanceHolder364
    {
        /// <summary>
        /// Reads licence bytes given as base64 text.
        /// </summary>
        internal static ReturnCode GetBytes(string text, CultureInfo cultureInfo, ref byte[] bytes, ref Result error)
        {
            return FlagConverter.GetBytes(text, ref bytes, ref error);
        }
    }

    /// <summary>
    /// Flag and enumeration arguments: the host's flag reader.
    /// </summary>
    internal static class HingeEighth
    {
        internal static object TryParseFlags(Interpreter interpreter, Type type, string oldValue, string text,
            CultureInfo cultureInfo, bool allowInteger, bool strict, bool noCase, ref Result error)
        {
            return EnumOps.TryParseFlags(interpreter, type, oldValue, text, cultureInfo, allowInteger, strict, noCase, ref error);
        }

        internal static object ParseEnum(Interpreter interpreter, Type type, string oldValue, string text,
            CultureInfo cultureInfo, bool allowInteger, bool strict, bool noCase, ref Result error)
        {
            return TryParseFlags(interpreter, type, oldValue, text, cultureInfo, allowInteger, strict, noCase, ref error);
        }

        internal static object GetOptionValue(Interpreter interpreter, Type[] types, string oldValue, string text,
            CultureInfo cultureInfo, bool allowInteger, bool strict, bool noCase, ref Result error)
        {
            // Only the first type is read, so types must hold at least one element.
            return TryParseFlags(interpreter, types[0], oldValue, text, cultureInfo, allowInteger, strict, noCase, ref error);
        }

        internal static object GetValue(Interpreter interpreter, object unused, Type type, string text,
            CultureInfo cultureInfo, bool allowInteger, bool strict, bool noCase, ref Result error)
        {
            // No old value is given, so the flags are parsed from the text alone.
            return TryParseFlags(interpreter, type, null, text, cultureInfo, allowInteger, strict, noCase, ref error);
        }
    }

    internal static class InstanceHolder043
    {
        internal static Type[] MakeTypeList(Type type) { return new Type[] { type }; }
        internal static object GetObjectFlags(object scope) { return scope; }
    }

    internal static class CurrentScopeGetter
    {
        /// <summary>
        /// Always null, so callers get no scope.
        /// </summary>
        internal static object GetScope() { return null; }
    }

    internal static class QueryStatusTypeProvider { internal static Type GetEntityType() { return typeof(QueryStatusFlags); } }
    internal static class QueryStatusValueChecker { internal static object Check(object value) { return value as QueryStatusFlags?; } }
    internal static class QueryStatusFlagsConverter { internal static QueryStatusFlags ToFlags(object value) { return (QueryStatusFlags)value; } }
    internal static class TicketScopeTypeProvider { internal static Type GetEntityType() { return typeof(TicketScope); } }
    internal static class TicketScopeValueChecker { internal static object Check(object value) { return value as TicketScope?; } }
    internal static class TicketScopeConverter { internal static TicketScope ToScope(object value) { return (TicketScope)value; } }
    internal static class CommandTypeProvider { internal static Type GetEntityType() { return typeof(PolicyType); } }
    internal static class NullChecker { internal static object Check(object value) { return value as PolicyType?; } }
    internal static class PolicyTypeResolver { internal static PolicyType ToPolicyType(object value) { return (PolicyType)value; } }

    internal static class InstanceHolder017
    {
        internal static bool HasValue(ref Guid? value) { return value.HasValue; }
    }

    internal static class InstanceHolder405
    {
        internal static bool HasValue(ref int? value) { return value.HasValue; }
    }

    internal static class InstanceHolder314
    {
        /// <summary>
        /// Throws when the value is null. Otherwise the int is widened to long.
        /// </summary>
        internal static long GetValue(ref int? value) { return value.Value; }
    }

    internal static class IssuerDefaults
    {
        internal static void Initialize(ref Guid? issuer) { issuer = null; }
    }

    internal static class TimeoutDefaults
    {
        internal static void Initialize(ref TimeoutType? timeoutType) { timeoutType = null; }
    }

    internal static class xs
    {
        internal static void glj(ref DateTime? time) { time = null; }
    }

    internal static class InstanceHolder037
    {
        internal static bool IsNotEqual(Type left, Type right) { return left != right; }
    }

    internal static class TypeDefaults
    {
        internal static readonly Type Empty = null;
    }

    internal static class VersionPairHolder
    {
        internal static readonly Pair<Version> VersionPair = null;
    }

    internal static class DictionaryHolder
    {
        internal static readonly ObjectDictionary Dictionary = null;
    }

    internal static class CultureHolder
    {
        internal static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
    }

    internal static class AssemblyHolder
    {
        internal static readonly Assembly Assembly = null;
    }

    internal static class MemoryStreamHolder
    {
        internal static readonly MemoryStream Buffer = null;
    }

    internal static class SubCommandHolder
    {
        internal static readonly ISubCommand Default = null;
    }

    internal static class StringBuilderFactory
    {
        internal static StringBuilder Create() { return new StringBuilder(); }
    }

    internal static class ObjectArrayFactory
    {
        internal static object[] Create(int length) { return new object[length]; }
    }

    internal static class MemoryStreams
    {
        internal static MemoryStream Create(int capacity) { return new MemoryStream(capacity); }
    }

    internal static class InstanceHolder136
    {
        internal static object CreateObject() { return new object(); }
        internal static object CreateSyncRoot() { return new object(); }
    }

    internal static class JsonPatchDocument
    {
        internal static InterpreterObjectDictionary CreateDictionary() { return new InterpreterObjectDictionary(); }
    }

    internal static class BootstrapTypeArrays
    {
        internal static BootstrapType[] Create(int length) { return new BootstrapType[length]; }
    }

    internal static class PolicyTypeArrays
    {
        internal static PolicyType[] Create(int length) { return new PolicyType[length]; }
    }

    internal static class PathFlagsClearer
    {
        internal static void Clear(ref PathFlags? flags) { flags = null; }
    }

    internal static class NetworkFlagsClearer
    {
        internal static void Clear(ref NetworkFlags? flags) { flags = null; }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Equality (ObjectEqualityComparer)
    internal static class ByteArrayCasts
    {
        internal static byte[] AsByteArray(object value) { return value as byte[]; }
    }

    internal static class ByteArrayConverter
    {
        /// <summary>
        /// Throws for anything that is not a byte array. AsByteArray gives null instead.
        /// </summary>
        internal static byte[] ToByteArray(object value) { return (byte[])value; }
    }

    internal static class ArrayLengths
    {
        internal static int GetLength(byte[] array) { return array.Length; }
    }

    internal static class BridgeFactory
    {
        /// <summary>
        /// The left value must be non-null and implement IComparable, or the cast throws. Comparing
        /// values of different types may throw too.
        /// </summary>
        internal static bool AreEqual(object left, object right) { return ((IComparable)left).CompareTo(right) == 0; }
    }

    internal static class SpecificationSet
    {
        /// <summary>
        /// The value must not be null.
        /// </summary>
        internal static int ComputeHashCode(object value) { return value.GetHashCode(); }
    }

    internal static class WriteAheadLog
    {
        /// <summary>
        /// The default comparer uses each object's own Equals and GetHashCode, so two byte arrays
        /// with the same contents are still unequal. Arrays need ByteArrayCasts and a length check
        /// instead.
        /// </summary>
        internal static IEqualityComparer<object> GetDefaultComparer() { return EqualityComparer<object>.Default; }
    }

    internal static class ProxyFactory
    {
        internal static bool AreEqual(IEqualityComparer<object> comparer, object left, object right) { return comparer.Equals(left, right); }
    }

    internal static class UnitOfWorkScope
    {
        internal static int ComputeHashCode(IEqualityComparer<object> comparer, object value) { return comparer.GetHashCode(value); }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Process, Time and Environment
    internal static class InstanceHolder047
    {
        internal static int GetValue() { return Process.GetCurrentProcess().Id; }
        internal static object GetInstance() { return AppDomain.CurrentDomain; }
    }

    internal static class InstanceHolder367
    {
        internal static int GetValue() { return AppDomain.CurrentDomain.Id; }
    }

    internal static class UmbraSeventh
    {
        internal static string Format(string format, params object[] values) { return String.Format(format, values); }
    }

    internal static class SharedHolder037
    {
        /// <summary>
        /// Null when no data is stored under the name.
        /// </summary>
        internal static object GetData(AppDomain domain, string name) { return domain.GetData(name); }
    }

    internal static class DataSetter
    {
        internal static void SetData(AppDomain domain, string name, object value) { domain.SetData(name, value); }
    }

    internal static class ZenithFifth
    {
        internal static DateTime GetUtcNow() { return DateTime.UtcNow; }
        /// <summary>
        /// The time zone id differs between platforms for the same zone.
        /// </summary>
        internal static object GetValue() { return TimeZoneInfo.Local.Id; }
    }

    internal static class Time
    {
        /// <summary>
        /// Multiplying before dividing keeps the sub-tick part. For example, with Frequency
        /// 10,000,000 and a timestamp of 25,000,000, the result is 2,500,000 microseconds.
        /// </summary>
        internal static long GetMicroseconds() { return Stopwatch.GetTimestamp() * 1000000 / Stopwatch.Frequency; }
    }

    internal static class DialNinth
    {
        internal static string Format(IEnumerable<DateTime> values)
        {
            StringList list = new StringList();

            foreach (DateTime value in values)
                list.Add(FormatOps.DisplayDateTime(value));

            // Each date is shown through FormatOps.DisplayDateTime and the results are joined as
            // one list.
            return list.ToString();
        }

        internal static Result MakeTimeResult(DateTime? value) { return (value != null) ? FormatOps.DisplayDateTime((DateTime)value) : null; }
    }

    internal static class SpindleSeventh
    {
        internal static bool IsPresentOrAttached() { return Debugger.IsAttached; }
    }

    internal static class SpindleThird
    {
        private static long nextId;

        /// <summary>
        /// Interlocked makes every id unique across threads. The first id is 1. One counter is
        /// shared by all interpreters, whatever interpreter is passed.
        /// </summary>
        internal static long GetId(Interpreter interpreter) { return Interlocked.Increment(ref nextId); }
    }

    internal static class EventHelper
    {
        internal static EventWaitHandle CreateEvent(bool manualReset)
        {
            // The handle starts unsignalled in either mode.
            return new EventWaitHandle(false, manualReset ? EventResetMode.ManualReset : EventResetMode.AutoReset);
        }
    }

    internal static class IntervalTree
    {
        internal static bool QueueWorkItem(WaitCallback callback, object state, QueueFlags flags)
        {
            // True when the item was queued. The callback then runs later on a pool thread.
            return ThreadPool.QueueUserWorkItem(callback, state);
        }
    }

    internal static class SharedHolder096
    {
        internal static object CreateContext(LicenseIdentifier license, long id)
        {
            // The third slot starts out null.
            return new AnyTriplet<LicenseIdentifier, long, object>(license, id, null);
        }
    }

    internal static class LayerCompositor
    {
        /// <summary>
        /// Disposes the licence, so it must not be used after this call.
        /// </summary>
        internal static void DeleteInterpreter(LicenseIdentifier license) { license.Dispose(); }
    }

    internal static class DefaultProviderOneHundredEighteen
    {
        /// <summary>
        /// Under Mono on Linux the administrator is the root user.
        /// </summary>
        internal static bool IsAdministrator()
        {
            // The comparison is ordinal, so only the exact user name "root" counts. The check goes
            // by name alone, not by user id.
            return String.Equals(Environment.UserName, "root", StringComparison.Ordinal);
        }

        internal static IEnumerable<string> GetNames() { return new string[] { Environment.UserName }; }
    }

    /// <summary>
    /// Environment variables.
    /// </summary>
    internal static class DefaultProviderOneHundredThirtyEight
    {
        internal static bool HaveEnvironmentVariable(string name) { return Environment.GetEnvironmentVariable(name) != null; }
        internal static bool Exists(string name) { return HaveEnvironmentVariable(name); }
        internal static bool IsKnown(string name) { return HaveEnvironmentVariable(name); }
    }

    internal static class DefaultProviderOneHundredTwentyTwo
    {
        internal static string Get(string name) { return Environment.GetEnvironmentVariable(name); }

        /// <summary>
        /// What keeps the environment from meeting a variable requirement: empty when the
        /// variable is set.
        /// </summary>
        internal static string GetRequirementError(string name)
        {
            // Only an absent variable counts as unmet. Any set value, whatever its text, meets the
            // requirement.
            return (Get(name) == null) ? String.Format("environment variable {0} is not set", FormatOps.WrapOrNull(name)) : String.Empty;
        }
    }

    internal static class DefaultProviderFourteen
    {
        internal static bool Update(string name, string value)
        {
            // A null value removes the variable from this process. The change is not seen by other
            // processes already running.
            Environment.SetEnvironmentVariable(name, value);
            // Always true, so callers cannot learn of a failure from the result.
            return true;
        }
    }

    internal static class InstanceHolder030
    {
        /// <summary>
        /// The value set is "True", the text of Boolean.TrueString.
        /// </summary>
        internal static void Mark(string name) { Environment.SetEnvironmentVariable(name, Boolean.TrueString); }

        internal static bool Unset(string name)
        {
            // Passing null removes the variable for this process.
            Environment.SetEnvironmentVariable(name, null);
            return true;
        }
    }

    internal static class DefaultProviderThirty
    {
        internal static bool TryGetValue(string name, ref string value)
        {
            // GetEnvironmentVariable gives null only for an absent variable. In that case the
            // caller's value is left untouched.
            string localValue = Environment.GetEnvironmentVariable(name);

            if (localValue == null)
                return false;

            value = localValue;
            return true;
        }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Files and Paths
    internal static class InstanceHolder141
    {
        internal static string GetFullPath(string path) { return Path.GetFullPath(path); }
        internal static string Describe(IEnumerable<string> values) { return (values != null) ? new StringList(values).ToString() : null; }
    }

    internal static class InstanceHolder077
    {
        internal static string GetName(string path) { return Path.GetFileName(path); }
        internal static string GetNameOnly(string path) { return Path.GetFileName(path); }
    }

    internal static class HingeThird
    {
        internal static string GetLocation(Assembly assembly) { return assembly.Location; }
    }

    internal static class LanternSecond
    {
        internal static string GetName(Assembly assembly) { return assembly.FullName; }
    }

    internal static class DefaultProviderNine
    {
        /// <summary>
        /// How many folders deep a path lies below its root.
        /// </summary>
        internal static int GetDepth(string path)
        {
            // Relative paths are resolved against the current directory first. For example,
            // "/a/b/c/" trims to "/a/b/c" and splits into a, b and c, giving 3. The root "/" gives
            // 0. A drive such as "C:" counts as one part.
            return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar).Split(
                new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }

    internal static class QuillNinth
    {
        internal static bool DeleteFiles(string directory, string[] patterns, bool recursive)
        {
            bool result = true;

            foreach (string pattern in patterns)
            {
                // A missing directory or an unreadable folder makes GetFiles throw. That is not
                // caught here and ends the whole call.
                foreach (string fileName in Directory.GetFiles(directory, pattern,
                        recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    // A failed delete is recorded and the loop goes on, so one locked file does
                    // not stop the rest. File.Delete does not throw for a file that is already
                    // gone, so a file matched by two patterns is not a failure.
                    try { File.Delete(fileName); }
                    catch (Exception) { result = false; }
                }
            }

            // True only when every delete succeeded. It is also true for an empty pattern list.
            return result;
        }
    }

    internal static class UmbraThird
    {
        /// <summary>
        /// A new temporary folder beside the interpreter's folder.
        /// </summary>
        internal static string GetTemporaryDirectory(Interpreter interpreter, string directory, object unused1, object unused2, ref Result error)
        {
            // For example, a directory of "/opt/app/" trims to "app" and gives a path under
            // Path.GetTempPath() such as "app-" followed by 32 hex digits. The GUID makes each
            // name distinct. The folder is not created here. A null directory throws.
            return Path.Combine(Path.GetTempPath(), Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar)) +
                "-" + Guid.NewGuid().ToString("N"));
        }
    }

    internal static class LanternNinth
    {
        internal static ReturnCode ResetCurrentDirectory(bool unused, ref Result error)
        {
            // The current directory is process-wide, so this changes it for every thread and
            // interpreter in the process.
            Directory.SetCurrentDirectory(LanternFifth.GetInterpreterDirectory(null));
            return ReturnCode.Ok;
        }
    }

    internal static class LanternFifth
    {
        /// <summary>
        /// The folder of the engine's binaries.
        /// </summary>
        internal static string GetInterpreterDirectory(Interpreter interpreter) { return Utility.GetBinaryPath(); }
        internal static string Describe(Interpreter interpreter) { return GetInterpreterDirectory(interpreter); }
    }

    internal static class InstanceHolder300
    {
        internal static ReturnCode ReadFile(Interpreter interpreter, string fileName, EngineFlags flags, ref string text, ref Result error)
        {
            // Any exception becomes the error result. On failure the text is left unchanged.
            try
            {
                text = File.ReadAllText(fileName);
                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }
        }
    }

    internal static class SharedHandlerTwentySix
    {
        /// <summary>
        /// The path of a download address, without its query.
        /// </summary>
        internal static string GetSafeLicenseUri(Uri uri) { return uri.AbsolutePath; }
    }

    internal static class DownloadDefaults
    {
        internal static int GetConnectTimeout() { return 30000; }
    }
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Certificates
    internal static class SharedHolder093
    {
        /// <summary>
        /// A null value throws.
        /// </summary>
        internal static string NormalizeValue(string value) { return value.Trim(); }
    }

    internal static class InstanceHolder018
    {
        /// <summary>
        /// Gives "LocalMachine", the enum name.
        /// </summary>
        internal static string GetMachineStoreName() { return StoreLocation.LocalMachine.ToString(); }
    }

    internal static class UndoStack
    {
        /// <summary>
        /// A name with leading or trailing white space is rejected rather than trimmed.
        /// </summary>
        internal static bool IsValidName(string name) { return !String.IsNullOrEmpty(name) && (name.Trim() == name); }
    }

    internal static class EmberFifth
    {
        internal static bool IsAllowedStoreLocation(Interpreter interpreter, string name)
        {
            return Enum.IsDefined(typeof(StoreLocation), name);
        }
    }

    internal static class WipeTransition
    {
        internal static bool IsValidThumbprint(string value)
        {
            // A thumbprint is 40 hex digits, the length X509Certificate2.Thumbprint gives. Either
            // case is accepted. The value must not be null.
            return (value.Length == 40) && System.Text.RegularExpressions.Regex.IsMatch(value, "^[0-9A-Fa-f]+$");
        }
    }

    internal static class InstanceHolder134
    {
        internal static string GetCertificateKey(X509Certificate2 certificate, X509NameType nameType, bool forIssuer)
        {
            // With forIssuer true, the issuer's name is read instead of the subject's.
            return certificate.GetNameInfo(nameType, forIssuer);
        }
    }

    /// <summary>
    /// The add-on's signing certificate in a certificate store: one whose thumbprint matches that
    /// of the signing certificate it is given. With none given (this build holds none), nothing
    /// is found.
    /// </summary>
    internal static class DefaultProviderOneHundredThirtySix
    {
        internal static ReturnCode GetCertificate(string storeLocationName, bool readOnly, ref X509Certificate2 certificate, ref Result error)
        {
            // The certificate is passed in and out. On entry it is the signing certificate whose
            // thumbprint is sought. On return it is the store's copy, or null. With none given, no
            // store is opened at all.
            if (certificate == null)
            {
                error = "no signing certificate is in this build";
                return ReturnCode.Error;
            }

            // Enum.Parse is case-sensitive here and throws on a name that is not a StoreLocation
            // member. EmberFifth.IsAllowedStoreLocation makes the same case-sensitive check.
            X509Store store = new X509Store(StoreName.My, (StoreLocation)Enum.Parse(typeof(StoreLocation), storeLocationName));

            try
            {
                store.Open(OpenFlags.ReadOnly);

                // With validOnly true, only certificates that pass chain validation are returned,
                // so an expired or untrusted copy counts as not found.
                X509Certificate2Collection found = store.Certificates.Find(
                    X509FindType.FindByThumbprint, certificate.Thumbprint, true);

                // Only the first match is kept. A miss still returns Ok with a null certificate,
                // so callers must test the certificate as well as the return code.
                certificate = (found.Count > 0) ? found[0] : null;
                return ReturnCode.Ok;
            }
            finally
            {
                // Runs even when Open or Find throws, so the store handle is never left open.
                store.Close();
            }
        }
    }
    #endregion
}
