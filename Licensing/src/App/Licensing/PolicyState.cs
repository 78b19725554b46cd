using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Text;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Private;
using Licensing.Components.Public;
using Licensing.Components.Public.Delegates;

namespace App.Licensing
{
    /// <summary>
    /// The per-policy settings of an interpreter: each property of a policy type is the variable
    /// "property_type" (as changeNetworkFlags names its own).
    /// </summary>
    internal static class PolicyAccessor
    {
        private static string GetName(PolicyType policyType, string property)
        {
            // Property first, then the policy type. Property "flags" of a type that formats as "T"
            // becomes the variable "flags_T". An enum value with no name formats as its number.
            return String.Format("{0}_{1}", property, policyType);
        }

        internal static ReturnCode GetValue(Interpreter interpreter, PolicyType policyType, string property,
            ref Result value, ref Result error)
        {
            return interpreter.GetVariableValue2(VariableFlags.None, GetName(policyType, property), ref value, ref error);
        }

        internal static ReturnCode Lookup(Interpreter interpreter, PolicyType policyType, string property,
            ref Result value, ref Result error)
        {
            // Same lookup as GetValue, under the name the callers use.
            return GetValue(interpreter, policyType, property, ref value, ref error);
        }

        internal static ReturnCode SetValue(Interpreter interpreter, PolicyType policyType, string property,
            object value, ref Result error)
        {
            // A null value is passed on as null, not as an empty string.
            return interpreter.SetVariableValue(VariableFlags.None, GetName(policyType, property),
                (value != null) ? value.ToString() : null, ref error);
        }

        internal static ReturnCode UnsetValue(Interpreter interpreter, PolicyType policyType, string property,
            ref Result error)
        {
            return interpreter.UnsetVariable(VariableFlags.NoError, GetName(policyType, property), ref error);
        }

        internal static bool ClearCache(IClientData clientData, PolicyType policyType, string property)
        {
            // Clears under the same composed name that GetValue and SetValue use.
            return LicensingOps.ClearCache(clientData, GetName(policyType, property));
        }

        internal static void NoteConfigurationChanged(IClientData clientData, PolicyType policyType, string property)
        {
            // Checks the bare property name, not the composed "property_type" variable name.
            ClientDataChecker.Check(clientData, property);
        }

        /// <summary>
        /// A plug-in's own settings of a policy type; this build holds none of them.
        /// </summary>
        internal static void Lookup(IPlugin plugin, PolicyType policyType, bool offline, out string name,
            out string callbackName, out ExecutionPolicy? executionPolicy, out ScriptFlags? scriptFlags,
            out PathFlags? pathFlags, out NetworkFlags? networkFlags)
        {
            // Every out value is null, so callers must read null as "not set" for each of them.
            name = null;
            callbackName = null;
            executionPolicy = null;
            scriptFlags = null;
            pathFlags = null;
            networkFlags = null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static class LicensingOps
    {
        /// <summary>
        /// The policy type that a policy argument names.
        /// </summary>
        internal static PolicyType GetPolicyType(object policyIdOrUri)
        {
            Result error = null;
            // A null argument is parsed as null rather than as an empty string.
            object value = EnumOps.TryParse(typeof(PolicyType), (policyIdOrUri != null) ? policyIdOrUri.ToString() : null,
                false, true, ref error);

            // Anything that does not parse to a PolicyType yields PolicyType.None, and the parse
            // error is dropped.
            return (value is PolicyType) ? (PolicyType)value : PolicyType.None;
        }

        /// <summary>
        /// A changed policy setting is noted, so that whatever caches it reads it again.
        /// </summary>
        internal static bool ClearCache(IClientData clientData, string name)
        {
            ClientDataChecker.Check(clientData, name);
            // Always true, whatever the check found.
            return true;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Packages: the assemblies loaded into the application domain.
    /// </summary>
    internal static class Packaging
    {
        internal static StringList GetPackages()
        {
            StringList list = new StringList();

            // Simple names only, so two loaded versions of one assembly appear twice in the list.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                list.Add(assembly.GetName().Name);

            return list;
        }

        internal static Dictionary<string, StringList> GetPackagesDb(Interpreter interpreter, object unused,
            PackageIfNeededFlags flags, ref Result error)
        {
            // Always a new, empty database. The error is left untouched.
            return new Dictionary<string, StringList>();
        }

        /// <summary>
        /// Records each package as present (in the database given) and lists them.
        /// </summary>
        internal static ReturnCode ConfigurePackages(Interpreter interpreter, Dictionary<string, StringList> packagesDb,
            StringList packages, object unused, object providers, CultureInfo cultureInfo,
            PackageIfNeededFlags flags, ref Result result)
        {
            // The indexer overwrites rather than throws, so duplicate names and names already in
            // the database end up with one empty entry each.
            foreach (string name in packages)
                packagesDb[name] = new StringList();

            // Lists every key in the database, including entries it held before this call, in
            // dictionary order.
            result = new StringList(packagesDb.Keys);
            return ReturnCode.Ok;
        }
    }

    internal static class DefaultPackageProviders
    {
        internal static readonly object Value = null;
    }

    /// <summary>
    /// The kind of client data that rule sets may apply to (named in configureRuleSet's list of
    /// unsupported rules).
    /// </summary>
    internal sealed class LicensingPluginData
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static partial class PolicyTypeTable
    {
        // The seven policy kinds are the slots of the table that the hidden resource store
        // fills; each is taken in the order the harpy command lists them.
        internal static PolicyType Apis { get { return types[0]; } }
        /// <summary>
        /// The table needs at least seven slots; a shorter one makes these getters throw
        /// IndexOutOfRangeException.
        /// </summary>
        internal static PolicyType Uris { get { return types[1]; } }
        internal static PolicyType Paths { get { return types[2]; } }
        internal static PolicyType Assemblies { get { return types[3]; } }
        internal static PolicyType Directory { get { return types[4]; } }
        internal static PolicyType Namespaces { get { return types[5]; } }
        internal static PolicyType Methods { get { return types[6]; } }

        /// <summary>
        /// Hands out a copy, so a caller that casts the result back to an array cannot change the
        /// table.
        /// </summary>
        internal static IEnumerable<PolicyType> GetPolicyTypes() { return (PolicyType[])types.Clone(); }
        internal static IEnumerable<PolicyType> GetValues() { return GetPolicyTypes(); }

        internal static ReturnCode GetPolicyNames(Interpreter interpreter, CultureInfo cultureInfo, object options,
            ref StringList names, ref Result error)
        {
            names = new StringList();

            // Names come out in table order, each as the enum formats it.
            foreach (PolicyType type in types)
                names.Add(type.ToString());

            return ReturnCode.Ok;
        }

        // A plug-in's own policy settings come with its licence; none is in this build, so each
        // kind has its default: none.
        internal static bool TryGetText(IPluginData pluginData, PolicyType type, ref string value) { return false; }
        internal static bool TryGetPattern(IPluginData pluginData, PolicyType type, ref string value) { return false; }
        internal static bool TryGetNetworkFlags(IPluginData pluginData, PolicyType type, ref NetworkFlags value) { return false; }
        internal static bool TryGetPathFlags(IPluginData pluginData, PolicyType type, ref PathFlags value) { return false; }
        internal static bool TryGetScriptFlags(IPluginData pluginData, PolicyType type, ref ScriptFlags value) { return false; }
        internal static string GetDefaultText(PolicyType type) { return null; }
        internal static string GetDefaultPattern(PolicyType type) { return null; }
        internal static NetworkFlags GetDefaultNetworkFlags(PolicyType type) { return NetworkFlags.None; }
        internal static PathFlags GetDefaultPathFlags(PolicyType type) { return PathFlags.None; }
        internal static ScriptFlags GetDefaultScriptFlags(PolicyType type) { return ScriptFlags.None; }
        internal static bool IsEnabled(IPluginData pluginData, PolicyType type) { return false; }
        /// <summary>
        /// The answer is exactly the force argument.
        /// </summary>
        internal static bool IsEnabled(IPluginData pluginData, PolicyType type, bool unused, bool force) { return force; }
        internal static RenewCallback GetCallback(PolicyType type) { return null; }

        internal static ReturnCode GetPaths(Interpreter interpreter, CultureInfo cultureInfo, PathFlags flags,
            ref StringList paths, ref Result error)
        {
            // Always exactly one path, the binary path; flags do not change it.
            paths = new StringList(new string[] { Utility.GetBinaryPath() });
            return ReturnCode.Ok;
        }

        /// <summary>
        /// The security policy of the interpreter: a variable that the security command turns on
        /// or off (a null value queries it).
        /// </summary>
        internal static ReturnCode ChangePolicy(Interpreter interpreter, IPluginData pluginData, bool? enabled,
            bool unused1, bool unused2, bool transient, ref Result result)
        {
            // An element of the global array "security". The value is stored as text.
            const string name = "::security(enabled)";

            // bool? formats as "True" or "False".
            if (enabled != null)
                return interpreter.SetVariableValue(VariableFlags.None, name, enabled.ToString(), ref result);

            // The same Result is used for the value and the error, so after a failure it holds the
            // error message.
            return interpreter.GetVariableValue2(VariableFlags.None, name, ref result, ref result);
        }

        /// <summary>
        /// A trusted plug-in is one whose licence verifies; none does in this build.
        /// </summary>
        internal static ReturnCode VerifyTrusted(Interpreter interpreter, IPluginData pluginData, bool? oldTrusted,
            bool members, bool verify, bool timeLimits, ref Result error)
        {
            // Features are looked up from position 0, with no flags.
            return AppDomainResolver.dhz(pluginData, FlagType.None, InstanceHolder009.GetValue(), null, null,
                members, verify, timeLimits, ref error);
        }

        /// <summary>
        /// The identity of this machine's file system: the machine id that Linux keeps
        /// (/etc/machine-id), read as a guid.
        /// </summary>
        internal static Guid? GetFileSystemIdentity(Interpreter interpreter, object unused, CultureInfo cultureInfo,
            PathFlags flags, ref Result error)
        {
            try
            {
                // Trim drops the trailing newline. The file holds 32 hex digits without hyphens, a
                // form the Guid constructor accepts.
                return new Guid(File.ReadAllText("/etc/machine-id").Trim());
            }
            catch (Exception e)
            {
                // A missing file, another OS or a malformed id all give null, with the exception
                // as the error.
                error = e;
                return null;
            }
        }
    }

    internal static partial class BootstrapTypeTable
    {
        /// <summary>
        /// A licence object without a plug-in belongs to the host itself: its default.
        /// </summary>
        internal static bool IsDefault(Interpreter interpreter, IPluginData pluginData)
        {
            // Only a null pluginData counts as the default. The interpreter does not enter into
            // it.
            return pluginData == null;
        }

        /// <summary>
        /// The key ring of a policy type loads from the hidden resource store (see csp).
        /// </summary>
        internal static ReturnCode GetScriptLoader(Interpreter interpreter, string name, PolicyType policyType,
            ref IScriptLoader scriptLoader, ref Result error)
        {
            KeyRing keyRing = new KeyRing();
            Dictionary<string, IKeyFile> keyPairs = null;

            // csp only decides success or failure here. The loader handed back is the new KeyRing.
            if (csp(interpreter, null, name, interpreter.CultureInfo, false, null, false, false, false, false,
                    ref keyPairs, ref error) != ReturnCode.Ok)
            {
                // On failure scriptLoader is left as the caller passed it.
                return ReturnCode.Error;
            }

            scriptLoader = keyRing;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static partial class TraceWriter
    {
        internal static void DebugTrace(string message, string category, TracePriority priority)
        {
            lock (syncRoot)
            {
                // Both bounds are inclusive. A null category falls back to traceCategory, and
                // traceFormat must take the message as {0}.
                if (enabled && (priority >= minimumPriority) && (priority <= maximumPriority))
                    System.Diagnostics.Trace.WriteLine(String.Format(traceFormat, message), category ?? traceCategory);
            }
        }

        internal static void DebugTrace(string message, string category, TracePriority priority, int unused)
        {
            DebugTrace(message, category, priority);
        }

        internal static void DebugTrace(Exception exception, string category, TracePriority priority)
        {
            // A null exception is traced as a null message.
            DebugTrace((exception != null) ? exception.ToString() : null, category, priority);
        }
    }

    internal static partial class TraceWriter2
    {
        /// <summary>
        /// One static switch shared by every interpreter.
        /// </summary>
        private static bool traceEnabled;

        /// <summary>
        /// Tracing is required: with a value given it is switched to that; the answer is whether
        /// it is on.
        /// </summary>
        internal static bool RequireEnable(Interpreter interpreter, TracePriority? priority, bool? enable, bool unused,
            ref Result error)
        {
            if (enable != null)
                traceEnabled = (bool)enable;

            // The error is set only when tracing is off. When it is on, the caller's earlier error
            // stays.
            if (!traceEnabled)
                error = "tracing is not enabled";

            return traceEnabled;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// When the add-on started and the time now.
    /// </summary>
    internal static class Timestamps
    {
        /// <summary>
        /// Process start time is local time, so it is converted to match the UTC values below.
        /// </summary>
        internal static DateTime GetStart() { return Process.GetCurrentProcess().StartTime.ToUniversalTime(); }
        internal static DateTime? GetNow() { return DateTime.UtcNow; }
        internal static long GetTicks() { return DateTime.UtcNow.Ticks; }
        internal static string GetText() { return FormatOps.DisplayDateTime(DateTime.UtcNow); }
        internal static IEnumerable<DateTime> GetAll() { return new DateTime[] { GetStart(), DateTime.UtcNow }; }
        internal static long GetCurrentThreadId() { return GlobalState.GetCurrentThreadId(); }

        internal static string Describe()
        {
            // A flat list, e.g. "start <time> now <time>", both in UTC.
            return StringList.MakeList("start", FormatOps.DisplayDateTime(GetStart()), "now", GetText());
        }

        // The last licence check and the expiry come from a verified licence; there is none.
        internal static DateTime? GetLast() { return null; }
        internal static DateTime? GetExpiry() { return null; }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The licensing core's registries, sources, locks, cache and stored licences. None of them is
    /// in this build: each is empty.
    /// </summary>
    internal interface ILicenseRegistry
    {
        IEnumerable<string> Names { get; }
        IEnumerable<string> Aliases { get; }
        IEnumerable<ulong> Handles { get; }
        int Count();
        ReturnCode Activate(Interpreter interpreter, IClientData clientData, ConfigurationPhase phase, string name,
            string version, int? timeout, bool unused1, bool unused2, ref Result error);
    }

    internal interface ILicenseSource
    {
        string GetName();
        string GetVersion();
    }

    internal static class LicenseRegistries { internal static ILicenseRegistry Find(IPlugin plugin) { return null; } }
    internal static class LicenseSources { internal static ILicenseSource Find(ILicenseRegistry registry) { return null; } }
    internal static class LicenseSummary { internal static string Inspect() { return "no license"; } }
    internal static class LicenseLocks { internal static StringList GetAll() { return new StringList(); } }
    internal static class LicenseCache { internal static StringList GetEntries() { return new StringList(); } }

    internal static class LicenseData
    {
        internal static bool Remove(Guid id, ref Result error)
        {
            // Always fails, whatever the id.
            error = String.Format("no license {0}", id);
            return false;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The configuration files of a plug-in: those named after its assembly, in its folder.
    /// </summary>
    internal static class ConfigurationFile
    {
        internal static IEnumerable<string> GetRegularNames(IPluginData pluginData, ConfigurationFileFlags flags)
        {
            // Without plug-in data, the assembly found by AssemblyLocator is used.
            Assembly assembly = (pluginData != null) ? pluginData.GetType().Assembly : AssemblyLocator.GetAssembly();

            // The pattern is the assembly's file name plus "*.config". For App.dll it matches
            // App.dll.config in the same folder, not in subfolders.
            return System.IO.Directory.GetFiles(Path.GetDirectoryName(assembly.Location),
                Path.GetFileName(assembly.Location) + "*.config");
        }

        internal static IEnumerable<string> GetCustomNames(IPluginData pluginData, ConfigurationFileFlags flags)
        {
            return new string[0];
        }

        internal static int GetLinkCount(IPluginData pluginData) { return 0; }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Plug-ins: activation, description and sub-directories.
    /// </summary>
    internal static class MantleSeventh
    {
        /// <summary>
        /// Shared with InstanceHolder012, which locks this same list before changing it.
        /// </summary>
        internal static readonly List<IPlugin> Active = new List<IPlugin>();

        internal static ReturnCode Activate(IPlugin plugin, Interpreter interpreter, ref Result result)
        {
            lock (Active)
            {
                // Activating twice keeps one entry, and the answer is Ok either way.
                if (!Active.Contains(plugin))
                    Active.Add(plugin);
            }

            result = String.Empty;
            return ReturnCode.Ok;
        }
    }

    internal static class InstanceHolder012
    {
        internal static ReturnCode Deactivate(IPlugin plugin, Interpreter interpreter, ref Result result)
        {
            lock (MantleSeventh.Active)
            {
                // Remove reports whether the plug-in was present, so deactivating twice fails the
                // second time.
                if (!MantleSeventh.Active.Remove(plugin))
                {
                    result = "plugin is not active";
                    return ReturnCode.Error;
                }
            }

            result = String.Empty;
            return ReturnCode.Ok;
        }
    }

    internal static class InstanceHolder198
    {
        internal static string Describe(Interpreter interpreter, IPlugin plugin)
        {
            // Two elements: the plug-in's full type name and the path of its assembly. The plug-in
            // must not be null.
            return StringList.MakeList(plugin.GetType().FullName, plugin.GetType().Assembly.Location);
        }
    }

    internal static class PluginHelper
    {
        internal static bool TryGetSubDirectory(IPlugin plugin, ref string subDirectory)
        {
            if (plugin == null)
                return false;

            // The simple assembly name. When the plug-in is null, subDirectory is left unchanged.
            subDirectory = plugin.GetType().Assembly.GetName().Name;
            return true;
        }
    }

    /// <summary>
    /// The security plug-in of a licence certificate, and plug-ins by name. The stand-in host has
    /// no plug-in registry, so none is found.
    /// </summary>
    internal static class SharedHolder010
    {
        internal static IPlugin CreatePlugin(Interpreter interpreter, object unused1, MatchMode matchMode, string text,
            object unused2, byte[] certificate, bool unused3, ref Result error)
        {
            // Always null, with this error.
            error = "no security plugin for the license certificate in this build";
            return null;
        }

        internal static IPlugin GetPlugin(Interpreter interpreter, object unused1, MatchMode matchMode, string name,
            object unused2, object unused3, bool unused4, ref Result error)
        {
            error = String.Format("plugin {0} not found", FormatOps.WrapOrNull(name));
            return null;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Downloads and zip files of an install.
    /// </summary>
    internal static class SharedHolder157
    {
        internal static ReturnCode DownloadFileViaInstaller(Interpreter interpreter, IClientData clientData, Uri uri,
            string fileName, int connectTimeout, int? timeout, object unused, ref Result error)
        {
            try
            {
                using (WebClient client = new WebClient())
                    client.DownloadFile(uri, fileName);

                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }
        }
    }

    internal static class Vendor
    {
        internal static ReturnCode ExtractZipFileViaInstaller(Interpreter interpreter, IClientData clientData,
            string directory, string fileName, string extractDirectory, object unused1, object unused2,
            ref Result error)
        {
            try
            {
                // This overload throws when a file it would extract already exists, so extraction
                // into a folder that holds any of the same files fails.
                ZipFile.ExtractToDirectory(Path.Combine(directory, fileName), extractDirectory);
                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Script evaluation for the licence commands.
    /// </summary>
    internal static class SharedHandlerThirtyTwo
    {
        internal static ReturnCode EvaluateTrustedScript(Interpreter interpreter, string name, string script,
            TrustFlags trustFlags, ref Result result)
        {
            // Evaluated in the interpreter as given.
            return interpreter.EvaluateScript(script, ref result);
        }
    }

    internal static class SharedHandlerOneHundredThirtyThree
    {
        internal static ReturnCode EvaluateScript(Interpreter interpreter, string name, string script, ref Result result)
        {
            return interpreter.EvaluateScript(script, ref result);
        }
    }

    internal static class SharedHolder209
    {
        internal static ReturnCode EvaluateTrustedFile(Interpreter interpreter, Encoding encoding, string name,
            TrustFlags trustFlags, ref Result result)
        {
            // name is the path of the file evaluated.
            return interpreter.EvaluateFile(name, ref result);
        }
    }

    internal static class SharedHandlerSeventyTwo
    {
        internal static int GetLimit(Interpreter interpreter) { return Limits.Unlimited; }
    }

    internal static class TokenEleventh
    {
        internal static ReturnCode GetVariableValue(Interpreter interpreter, VariableFlags flags, string name,
            ref Result value, ref Result error)
        {
            return interpreter.GetVariableValue(flags, name, ref value, ref error);
        }
    }

    internal static class InstanceHolder085
    {
        internal static ReturnCode SetVariableValue(Interpreter interpreter, VariableFlags flags, string name,
            Result value, object unused, ref Result error)
        {
            return interpreter.SetVariableValue(flags, name, value, ref error);
        }
    }

    internal static class InstanceHolder176
    {
        internal static ReturnCode Exists(Interpreter interpreter, VariableFlags flags, string name)
        {
            return Engine.IsPresentVariable(interpreter, flags, name);
        }
    }

    internal static class ZenithSeventh
    {
        /// <summary>
        /// The boxed hash code, or 0 for null. Different objects can share one value.
        /// </summary>
        internal static object GetIdentity(IClientData clientData) { return (clientData != null) ? clientData.GetHashCode() : 0; }
    }

    internal static class CommandError
    {
        internal static void CheckTraceEvent(Interpreter interpreter, Result result, string message)
        {
            Utility.DebugTrace(String.Format("{0}: {1}", message, result), typeof(CommandError).Name, TracePriority.LicenseDebug);
        }
    }

    /// <summary>
    /// Brackets a recorded command: its start and end are traced under one token.
    /// </summary>
    internal static class RecordResultOps
    {
        private static long nextToken;

        internal static void Push(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref long token)
        {
            // Interlocked gives concurrent commands distinct tokens. The first is 1, so 0 can mean
            // "none".
            token = System.Threading.Interlocked.Increment(ref nextToken);
            Utility.DebugTrace(String.Format("{0} start {1}", token, arguments), typeof(RecordResultOps).Name, TracePriority.LicenseDebug);
        }

        internal static void Pop(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ReturnCode? code,
            Result result, ref long token)
        {
            Utility.DebugTrace(String.Format("{0} end {1} {2}", token, code, result), typeof(RecordResultOps).Name, TracePriority.LicenseDebug);
            // Reset so a second Pop for the same command traces token 0.
            token = 0;
        }
    }

    /// <summary>
    /// A new features value from the old one: elements of the new value that start with "+" are
    /// added to the old ones and those with "-" taken from them; without any sign the new value
    /// replaces the old.
    /// </summary>
    internal static class ScriptEvaluator
    {
        /// <summary>
        /// Example: old "a b c", new "+d -b". The first signed element copies in "a b c", "-b"
        /// leaves "a c", and "+d" gives "a c d". New "x y" gives "x y".
        /// </summary>
        internal static ReturnCode ToLiteral(string oldValue, string newValue, ref string value, ref Result error)
        {
            StringList oldList = null;
            StringList newList = null;

            // On a parse failure, error holds that parser's message and value is unchanged.
            if ((StringList.TryParse(oldValue, ref oldList, ref error) != ReturnCode.Ok) ||
                (StringList.TryParse(newValue, ref newList, ref error) != ReturnCode.Ok))
            {
                return ReturnCode.Error;
            }

            StringList list = new StringList();

            foreach (string element in newList)
            {
                if (element.StartsWith("+", StringComparison.Ordinal) || element.StartsWith("-", StringComparison.Ordinal))
                {
                    if (list.Count == 0)
                        list.AddRange(oldList);

                    // Removing before adding keeps "+x" from duplicating x; an x that was already
                    // present moves to the end.
                    list.Remove(element.Substring(1));

                    if (element[0] == '+')
                        list.Add(element.Substring(1));
                }
                else if (!list.Contains(element))
                {
                    list.Add(element);
                }
            }

            value = list.ToString();
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Features of a licence: a list of names, each under its position.
    /// </summary>
    internal static class InstanceHolder197
    {
        internal static IDictionary<long, string> GetFeatureList(string features, bool unused1, bool unused2, bool unused3,
            ref Result error)
        {
            StringList list = null;

            if (StringList.TryParse(features, ref list, ref error) != ReturnCode.Ok)
                return null;

            Dictionary<long, string> dictionary = new Dictionary<long, string>();

            // Keys are 0-based positions: "a b c" gives 0:a, 1:b, 2:c. Repeated features stay
            // under separate keys.
            for (int index = 0; index < list.Count; index++)
                dictionary.Add(index, list[index]);

            return dictionary;
        }
    }

    internal static class InstanceHolder009
    {
        /// <summary>
        /// The position from which features are looked up: the first.
        /// </summary>
        internal static long GetValue() { return 0; }
    }

    internal static class DefaultProviderOneHundredNine
    {
        internal static bool FeatureListHasValue(IDictionary<long, string> dictionary, long start, string feature,
            bool noCase, bool unused)
        {
            foreach (KeyValuePair<long, string> pair in dictionary)
            {
                // start is inclusive. With noCase the comparison is ordinal ignoring case, and a
                // null feature matches only a null value.
                if ((pair.Key >= start) && String.Equals(pair.Value, feature,
                        noCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Certificate folders (addCertificates) and snippet names.
    /// </summary>
    internal static class SharedHolder377
    {
        internal static ReturnCode EnumerateSubDirectories(Interpreter interpreter, object unused1, bool unused2,
            SnippetFlags flags, LookupFlags lookupFlags, ref IEnumerable<string> subDirectories, ref Result error)
        {
            // Only the immediate subfolders of the binary path, not deeper ones.
            subDirectories = System.IO.Directory.GetDirectories(Utility.GetBinaryPath());
            return ReturnCode.Ok;
        }

        internal static ReturnCode GetSnippetNames(Interpreter interpreter, object unused1, bool unused2,
            SnippetFlags flags, LookupFlags lookupFlags, ref IEnumerable<string> names, ref Result error)
        {
            names = new string[0];
            return ReturnCode.Ok;
        }
    }

    internal static class SharedHolder136
    {
        /// <summary>
        /// Evaluates a script whose result lists the folders.
        /// </summary>
        internal static ReturnCode EnumerateResults(Interpreter interpreter, string script, SnippetFlags flags,
            LookupFlags lookupFlags, ref IEnumerable<string> subDirectories, ref ResultList errors)
        {
            Result result = null;
            StringList list = null;

            // result takes either the evaluation error or the list parse error, whichever came
            // first.
            if ((interpreter.EvaluateScript(script, ref result) != ReturnCode.Ok) ||
                (StringList.TryParse(result, ref list, ref result) != ReturnCode.Ok))
            {
                // Any earlier errors are replaced, not appended to. subDirectories is left
                // unchanged.
                errors = new ResultList();
                errors.Add(result);
                return ReturnCode.Error;
            }

            subDirectories = list;
            return ReturnCode.Ok;
        }
    }

    internal static class SharedHandlerNinetyFour
    {
        /// <summary>
        /// A maximum identifier is a version that the version given must not exceed.
        /// </summary>
        internal static ReturnCode CheckIdentifier(Interpreter interpreter, string maximum, Version version, bool unused,
            ref Result error)
        {
            Version localMaximum = null;

            // A maximum that does not parse fails the check before the version is looked at.
            if (InstanceHolder145.GetVersion(maximum, interpreter.CultureInfo, ref localMaximum, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            // A null version passes, and so does an equal one. With a maximum of 2.0, 2.0 passes
            // and 2.0.1 fails.
            if ((version != null) && (version > localMaximum))
            {
                error = String.Format("version {0} is above {1}", version, localMaximum);
                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The harpy ensemble: completes its sub-command names; the sub-commands run in its own
    /// switch, so nothing is run here.
    /// </summary>
    internal static class InstanceHolder126
    {
        internal static ReturnCode TryExecuteSubCommand(Interpreter interpreter, Eagle._Commands.Default command,
            IClientData clientData, ArgumentList arguments, bool unused1, object unused2, ref string subCommand,
            ref bool tried, ref Result error)
        {
            // Always false, so the caller runs the sub-command in its own switch.
            tried = false;

            return ArgumentOps.GetEnsembleDictionarySubCommandAndValidate(interpreter, command.SubCommands, null, true,
                null, ref subCommand, ref error);
        }
    }

    internal static class OutboxQueue
    {
        internal static Result BadSubCommand(Interpreter interpreter, object unused1, object unused2, string subCommand,
            Eagle._Commands.Default command, object unused3, string unused4)
        {
            // e.g. bad option "foo" for harpy.
            return String.Format("bad option \"{0}\" for {1}", subCommand, command.Name);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Status values that queryStatus reports whose source is not in the add-on's code (the
    /// command reads its selectors from the hidden resource store); each says so when asked.
    /// </summary>
    internal static class StatusSource
    {
        internal static NotSupportedException NotInBuild(string name)
        {
            // Returned, not thrown; the callers below throw it themselves.
            return new NotSupportedException(String.Format("status value {0} is not in this build", name));
        }
    }

    internal static class LicenseSettings
    {
        internal static object GetDefaultOptions() { throw StatusSource.NotInBuild("DefaultOptions"); }
        internal static IEnumerable<string> GetKnownNames() { throw StatusSource.NotInBuild("KnownNames"); }
        internal static IEnumerable<string> GetKnownValues() { throw StatusSource.NotInBuild("KnownValues"); }
        internal static IEnumerable<string> GetKnownItems() { throw StatusSource.NotInBuild("KnownItems"); }
        internal static object GetCurrentValue() { throw StatusSource.NotInBuild("CurrentValue"); }
        internal static object GetCurrentText() { throw StatusSource.NotInBuild("CurrentText"); }
    }

    internal static class KnownNameProvider { internal static IEnumerable<string> GetNames() { throw StatusSource.NotInBuild("KnownNameProvider"); } }
    internal static class NameListSource { internal static IEnumerable<string> GetNames() { throw StatusSource.NotInBuild("NameList"); } }
    internal static class ValueListSource { internal static IEnumerable<string> GetValues() { throw StatusSource.NotInBuild("ValueList"); } }
    internal static class EntryListSource { internal static IEnumerable<string> GetEntries() { throw StatusSource.NotInBuild("EntryList"); } }
    internal static class ItemListSource { internal static IEnumerable<string> GetItems() { throw StatusSource.NotInBuild("ItemList"); } }
    internal static class DefaultProviderOneHundredEighty { internal static IEnumerable<string> GetNames() { throw StatusSource.NotInBuild("Names180"); } }
    internal static class DefaultProviderSeventyOne { internal static object GetValue() { throw StatusSource.NotInBuild("Value71"); } }
    internal static class SharedHolder218 { internal static object GetValue() { throw StatusSource.NotInBuild("Value218"); } }
    internal static class SharedHolder273 { internal static object GetValue() { throw StatusSource.NotInBuild("Value273"); } }
    internal static class BackoffTimer { internal static object GetValue() { throw StatusSource.NotInBuild("Backoff"); } }
    internal static class SharedHandlerOneHundredTwentyEight { internal static object GetValue(Interpreter interpreter) { throw StatusSource.NotInBuild("Value128"); } }
    internal static class SharedHandlerSeventyOne { internal static long Count(Interpreter interpreter) { throw StatusSource.NotInBuild("Count71"); } }
    internal static class SharedHandlerThirtyNine { internal static long Count(Interpreter interpreter) { throw StatusSource.NotInBuild("Count39"); } }
    internal static class SharedHolder035 { internal static ReturnCode Query(Interpreter interpreter, ref Result result) { throw StatusSource.NotInBuild("Query35"); } }
    internal static class InstanceHolder392 { internal static string Describe(ref bool flag) { throw StatusSource.NotInBuild("Describe392"); } }

    internal static class InstanceHolder352
    {
        internal static bool GetFlag() { throw StatusSource.NotInBuild("Flag352"); }

        /// <summary>
        /// This host does not run commands for their help only.
        /// </summary>
        internal static bool HelpOnly() { return false; }
    }

    internal static class VersionSource
    {
        internal static Version GetVersion() { return AssemblyLocator.GetAssembly().GetName().Version; }
    }

    internal static class BuildSource
    {
        internal static string GetText() { return AssemblyLocator.GetAssembly().ImageRuntimeVersion; }
    }

    internal static class PathSource
    {
        /// <summary>
        /// Null when the file does not exist. Otherwise the last write time in UTC.
        /// </summary>
        internal static DateTime? Resolve(string path) { return File.Exists(path) ? (DateTime?)File.GetLastWriteTimeUtc(path) : null; }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal static partial class ObjectCaches
    {
        /// <summary>
        /// Copied under the lock so callers enumerate a snapshot, not the live cache.
        /// </summary>
        internal static IEnumerable<string> GetNames() { lock (syncRoot) { return new StringList(firstCache.Keys); } }
    }

    internal static partial class ObjectRegistry
    {
        internal static IEnumerable<string> GetNames() { lock (syncRoot) { return new StringList(firstRegistry.Keys); } }
        internal static IEnumerable<string> GetKnownNames() { lock (syncRoot) { return new StringList(secondRegistry.Keys); } }
    }

    internal static partial class FlagsDefaults
    {
        /// <summary>
        /// An unset value reads as PathFlags.None here, but GetDefault returns null for it.
        /// </summary>
        internal static PathFlags GetPathFlags() { lock (syncRoot) { return pathFlags ?? PathFlags.None; } }
        internal static object GetDefault() { lock (syncRoot) { return pathFlags; } }
        internal static object GetAlternate() { lock (syncRoot) { return networkFlags; } }

        internal static IEnumerable<string> GetNames()
        {
            return new string[] { typeof(PathFlags).Name, typeof(NetworkFlags).Name };
        }
    }
}
