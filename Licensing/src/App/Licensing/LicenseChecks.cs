using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Private;
using Licensing.Components.Public;

namespace App.Licensing
{
    /// <summary>
    /// The licence check of the licence commands (harpy, security, ksource).
    /// </summary>
    internal static class AnchorFourth
    {
        internal static ReturnCode CheckLicense(LicenseCommand command, Interpreter interpreter, ref Result result)
        {
            return command.CanExecute(interpreter, ref result);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Logs what the licence checks refuse; harpy's monitor sub-commands read the log.
    /// </summary>
    internal static class TraceRunner
    {
        internal static int Trace(Interpreter interpreter, IPluginData pluginData, Result result)
        {
            if (result != null)
                ErrorLog.Add(result);

            return 0;
        }
    }

    internal static class ErrorLog
    {
        private const int RecentCount = 10;
        private static readonly StringList entries = new StringList();

        internal static void Add(string entry) { lock (entries) { entries.Add(entry); } }
        internal static StringList GetEntries() { lock (entries) { return new StringList(entries); } }
        internal static int GetCount() { lock (entries) { return entries.Count; } }

        internal static StringList GetRecentEntries()
        {
            lock (entries)
            {
                int count = Math.Min(RecentCount, entries.Count);

                return new StringList(entries.GetRange(entries.Count - count, count));
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Licence verification and the plug-in's place in the application domain.
    /// </summary>
    internal static class AppDomainResolver
    {
        /// <summary>
        /// The plug-in whose licence is checked.
        /// </summary>
        internal static IPluginData lsb(IPluginData pluginData)
        {
            return pluginData;
        }

        /// <summary>
        /// Verifies that a licence of the plug-in grants the features asked for. A licence
        /// verifies only as a licence certificate signed with the vendor's key; no certificate
        /// and no vendor key are in this build, so no licence verifies and this refuses.
        /// </summary>
        internal static ReturnCode dhz(IPluginData pluginData, FlagType flagType, long id, string features,
            string restrictions, bool unused1, bool unused2, bool unused3, ref Result error)
        {
            error = String.Format("no license verifies for plugin {0}, features {1}",
                FormatOps.WrapOrNull(pluginData), FormatOps.WrapOrNull(features));

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        internal static bool HasFlags(Enum value, Enum flags, bool all)
        {
            return EnumOps.HasFlags(value, flags, all);
        }

        /// <summary>
        /// The timeout of a kind; none is configured in this build.
        /// </summary>
        internal static int? GetTimeout(Interpreter interpreter, TimeoutType? timeoutType)
        {
            return null;
        }

        internal static AppDomain GetAppDomain(IPlugin plugin) { return AppDomain.CurrentDomain; }
        internal static AppDomain GetDomain(object pluginData) { return AppDomain.CurrentDomain; }

        internal static StringList GetPluginNames(Interpreter interpreter, IPluginData pluginData)
        {
            return new StringList(new string[] { (pluginData != null) ? pluginData.GetType().FullName : null });
        }

        /// <summary>
        /// The identity of the interpreter's core: the type id of the engine's interpreter.
        /// </summary>
        internal static Guid? GetInterpreterCoreId(Interpreter interpreter, CultureInfo cultureInfo,
            PluginFlags pluginFlags, ref Result error)
        {
            return typeof(Interpreter).GUID;
        }

        /// <summary>
        /// Protects licence bytes for the current user.
        /// </summary>
        internal static void Protect(object scope, ref byte[] bytes)
        {
            bytes = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
        }

        /// <summary>
        /// The entity kind whose keys a policy type names: Identity keys sign scripts.
        /// </summary>
        internal static EntityType? GetEntityType(PolicyType policyType, ref Result error)
        {
            if (policyType == PolicyType.Identity)
                return EntityType.Script;

            error = String.Format("no entity type for policy type {0}", policyType);
            return null;
        }

        /// <summary>
        /// The policy URIs of a plug-in come with its licence; none verifies in this build.
        /// </summary>
        internal static ReturnCode CheckUri(Interpreter interpreter, IPlugin plugin, CultureInfo cultureInfo,
            UriType uriType, ref Result error)
        {
            error = String.Format("no policy uri of type {0} is licensed", uriType);
            return ReturnCode.Error;
        }

        internal static ReturnCode ShowUris(ref Result result)
        {
            result = String.Empty;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The licence of an interpreter as its commands see it: the licence object they were given,
    /// its plug-in and its text.
    /// </summary>
    internal static class OutlineRenderer
    {
        internal static IPlugin GetPlugin(LicenseIdentifier license) { return license.GetPlugin(); }
        internal static IPluginData GetPluginData(LicenseIdentifier license) { return license.GetPlugin(); }
        internal static IPluginData GetMaybe(LicenseIdentifier license) { return (license != null) ? license.GetPlugin() : null; }
    }

    internal static class EasingCurve
    {
        internal static string GetText(LicenseIdentifier license) { return license.Summary; }
        internal static StringList GetEntries(LicenseIdentifier license) { return license.GetVariableNames(); }
        internal static string GetOriginalName(LicenseIdentifier license) { return license.Label; }

        internal static string GetBasePath(LicenseIdentifier license)
        {
            return (license.Location != null) ? Path.GetDirectoryName(Path.GetFullPath(license.Location)) : Utility.GetBinaryPath();
        }
    }

    internal static class YieldTracker
    {
        internal static IClientData ToAnyClientData(IClientData clientData, bool unused) { return clientData; }
    }

    internal static class ClientData
    {
        /// <summary>
        /// The user name of an address, or the text itself when it has none.
        /// </summary>
        internal static string GetUserName(string text)
        {
            Uri uri;

            return (Uri.TryCreate(text, UriKind.Absolute, out uri) && !String.IsNullOrEmpty(uri.UserInfo)) ? uri.UserInfo : text;
        }
    }

    internal static class Base
    {
        /// <summary>
        /// The path separator to join with: this platform's.
        /// </summary>
        internal static Argument IsSecure(IClientData clientData) { return Path.DirectorySeparatorChar.ToString(); }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Messages of the interpreter-creation and evaluation commands.
    /// </summary>
    internal static class _Failure
    {
        internal static string InvalidInterpreter() { return "invalid interpreter"; }
        internal static string NullArgumentList() { return "invalid argument list"; }
        internal static string WrongNumberOfArguments() { return "wrong # args"; }
        internal static string NotLicensed() { return "not licensed"; }
        internal static string CheckLicense() { return "license check pending"; }
        internal static string CheckDefault() { return "default plugin not allowed"; }
        internal static string EvaluateFileLight() { return "light evaluation not supported"; }
        internal static string VerifyTrust(ExecutionPolicy policy) { return String.Format("execution policy {0}", policy); }
    }

    internal static class Error
    {
        internal static string GetExecutionPolicy(ExecutionPolicy policy) { return String.Format("execution policy {0} required", policy); }
    }

    /// <summary>
    /// The names of the variables through which interpreter creation is switched.
    /// </summary>
    internal static class EngineControl
    {
        internal const string Name = "engine";
        internal const string LiteralCreateInstance = "_createInstance";
        internal const string Value = "_value";
        internal const string Argument = "_argument";
        internal const string EntityName = null;
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The licensing core's licence keys. Their store is not in this build, so every check
    /// refuses.
    /// </summary>
    internal static class LicenseManager
    {
        private static string NoKey(EntityType keyId)
        {
            return String.Format("no license key {0} is in this build", keyId);
        }

        internal static AnyTriplet<string, bool, bool> VerifyKeyId(EntityType keyId, ref Result error)
        {
            error = NoKey(keyId);
            return null;
        }

        internal static AnyTriplet<string, bool, bool> VerifyKeyIssuedOn(EntityType keyId, ref Result error)
        {
            error = NoKey(keyId);
            return null;
        }

        internal static bool GetKeyValidOn(EntityType keyId, out AnyTriplet<string, bool, bool> validOn)
        {
            validOn = null;
            return false;
        }

        internal static Result VerifyKeyIssuer(EntityType keyId, string issuer, bool validate, bool withdrawn) { return false; }
        internal static Result VerifyKeyName(EntityType keyId, string name, bool validate, bool withdrawn) { return false; }
        internal static Result VerifyKeyExpiresOn(EntityType keyId) { return NoKey(keyId); }
        internal static Result OnStartKey(EntityType keyId) { return NoKey(keyId); }
        internal static Result OnStartKey() { return "no license key is in this build"; }
        internal static StringList VerifyKeyAttributes() { return null; }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Keys, certificates, tickets and the files the licence commands read and write.
    /// </summary>
    internal static class FileHashes
    {
        #region Keys
        /// <summary>
        /// A public key given as hexadecimal digits, as a key file.
        /// </summary>
        internal static ReturnCode ExtractPublicKey(Interpreter interpreter, LicenseIdentifier license,
            string keyText, string name, object unused, PolicyType? policyType, ref string keyName,
            ref IKeyFile keyFile, ref Result error)
        {
            byte[] bytes = null;

            if (FlagConverter.ParseHexadecimal(keyText, ref bytes, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            KeyPair keyPair = new KeyPair();

            keyPair.SetPublicKey(bytes);
            keyName = keyPair.MakeName();
            keyFile = keyPair;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// The key file of the licence with the name given.
        /// </summary>
        internal static ReturnCode ExtractPublicKey(Interpreter interpreter, LicenseIdentifier license,
            object unused, PolicyType? policyType, string name, ref IKeyFile keyFile, ref Result error)
        {
            foreach (IKeyFile item in license.Items ?? new IKeyFile[0])
            {
                if ((item != null) && String.Equals(item.MakeName(), name, StringComparison.Ordinal))
                {
                    keyFile = item;
                    return ReturnCode.Ok;
                }
            }

            error = String.Format("no key {0}", FormatOps.WrapOrNull(name));
            return ReturnCode.Error;
        }

        internal static ReturnCode ExtractName(Interpreter interpreter, string text, bool strict, ref string name, ref Result error)
        {
            if (strict && String.IsNullOrEmpty(text))
            {
                error = "invalid key name";
                return ReturnCode.Error;
            }

            name = text;
            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Identities
        /// <summary>
        /// Reads a list of identities: each a guid, optionally followed by a name.
        /// </summary>
        internal static Dictionary<Guid, string> ParseIdentityClientKeys(Interpreter interpreter,
            CultureInfo cultureInfo, string text, ref Result error)
        {
            StringList list = null;

            if (StringList.TryParse(text, ref list, ref error) != ReturnCode.Ok)
                return null;

            Dictionary<Guid, string> identities = new Dictionary<Guid, string>();

            foreach (string element in list)
            {
                StringList pair = null;

                if (StringList.TryParse(element, ref pair, ref error) != ReturnCode.Ok)
                    return null;

                Guid? id = (pair.Count > 0) ? StringOps.ParseGuid(cultureInfo, pair[0], ref error) : null;

                if (id == null)
                    return null;

                identities[(Guid)id] = (pair.Count > 1) ? pair[1] : null;
            }

            return identities;
        }

        internal static Dictionary<Guid, string> GetPluginIdentities(Interpreter interpreter,
            CultureInfo cultureInfo, string text, ref Result error)
        {
            return ParseIdentityClientKeys(interpreter, cultureInfo, text, ref error);
        }

        internal static Guid? ParseIssuer(CultureInfo cultureInfo, string text, ref Result error)
        {
            return StringOps.ParseGuid(cultureInfo, text, ref error);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Licences and Certificates
        /// <summary>
        /// A licence certificate verifies only against the vendor's key, which is not in this
        /// build: no certificate verifies.
        /// </summary>
        internal static ReturnCode CheckLicense(Interpreter interpreter, IPlugin plugin, IClientData clientData,
            string language, byte[] certificate, string signatureRequired, string locations,
            bool verboseEvidence, ref Result error)
        {
            error = (certificate == null) ?
                "no license certificate" :
                "license certificate does not verify: the vendor key is not in this build";

            return ReturnCode.Error;
        }

        /// <summary>
        /// The hash of the certificate with the thumbprint given, from the certificate stores of
        /// the current user and of the machine.
        /// </summary>
        internal static byte[] ComputeHash(string thumbprint, ref Result error)
        {
            foreach (StoreLocation location in new StoreLocation[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                X509Store store = new X509Store(StoreName.My, location);

                try
                {
                    store.Open(OpenFlags.ReadOnly);

                    X509Certificate2Collection found = store.Certificates.Find(
                        X509FindType.FindByThumbprint, thumbprint, false);

                    if (found.Count > 0)
                        return found[0].GetCertHash();
                }
                finally
                {
                    store.Close();
                }
            }

            error = String.Format("no certificate with thumbprint {0}", thumbprint);
            return null;
        }

        /// <summary>
        /// The components that a verified licence lists: the names of its keys.
        /// </summary>
        internal static ReturnCode GetComponents(Interpreter interpreter, IClientData clientData,
            ref StringList components, ref Result error)
        {
            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (LicenseIdentifier.Verify(license, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            components = new StringList();

            foreach (IKeyFile item in license.Items ?? new IKeyFile[0])
                components.Add(item.MakeName());

            return ReturnCode.Ok;
        }

        /// <summary>
        /// A ticket is redeemed by the licence issuer, which is not in this build: it always
        /// refuses.
        /// </summary>
        internal static ReturnCode Redeem(Interpreter interpreter, CultureInfo cultureInfo, Encoding encoding,
            PolicyType policyType, TicketScope ticketScope, byte[] licenseBytes, Guid? issuer,
            ref string fileName, ref Result error)
        {
            error = "ticket refused: no license issuer in this build";
            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Trust (enableSecurity)
        internal static bool? GetTrusted(Interpreter interpreter, IPluginData pluginData, EnableSecurityFlags flags)
        {
            return null;
        }

        /// <summary>
        /// The plug-in is trusted when the flags ask for it; a default plug-in only when it was
        /// trusted before.
        /// </summary>
        internal static ReturnCode CheckIsTrusted(EnableSecurityFlags flags, bool isDefault, bool? oldTrusted,
            ref bool trusted, ref Result error)
        {
            trusted = EnumOps.HasFlags(flags, EnableSecurityFlags.Trusted, true) && (!isDefault || (oldTrusted == true));
            return ReturnCode.Ok;
        }

        internal static bool Verify(IPluginData pluginData, EnableSecurityFlags flags) { return true; }
        internal static bool TimeLimits(IPluginData pluginData, EnableSecurityFlags flags) { return true; }

        internal static ReturnCode GetTimeout(Interpreter interpreter, IPluginData pluginData, CultureInfo cultureInfo,
            ref int? timeout, ref Result error)
        {
            timeout = AppDomainResolver.GetTimeout(interpreter, null);
            return ReturnCode.Ok;
        }

        internal static Result GetValue(Interpreter interpreter, bool isDefault, bool alreadySecured, bool? oldTrusted,
            bool clear, int? timeout)
        {
            return StringList.MakeList(isDefault, alreadySecured, oldTrusted, clear, timeout);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Scripts and Commands
        /// <summary>
        /// Reads and evaluates commands from the standard input, a line at a time, until its end
        /// or "exit"; each result is written to the standard output.
        /// </summary>
        internal static ReturnCode InteractiveLoop(Interpreter interpreter, IClientData clientData, ref Result result)
        {
            string line;

            while (((line = Console.In.ReadLine()) != null) && (line.Trim() != "exit"))
            {
                Result localResult = null;
                ReturnCode code = interpreter.EvaluateScript(line, ref localResult);

                Console.Out.WriteLine((code == ReturnCode.Ok) ? (string)localResult : String.Format("{0}: {1}", code, localResult));
            }

            result = String.Empty;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Snippet and lookup options; this build's commands take none, so the flags stay as
        /// given.
        /// </summary>
        internal static ReturnCode GetSnippetAndLookupFlags(Interpreter interpreter, ArgumentList arguments,
            CultureInfo cultureInfo, int startIndex, bool unused, ref SnippetFlags snippetFlags,
            ref LookupFlags lookupFlags, ref Result error)
        {
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Evaluates the script for each file whose name matches the pattern, with the file's
        /// path in the variable "fileName".
        /// </summary>
        internal static ReturnCode ForEach(Interpreter interpreter, LicenseIdentifier license, string[] paths,
            string script, string pattern, string type, ref Result result)
        {
            foreach (string path in paths)
            {
                if ((pattern != null) && !StringOps.Match(Path.GetFileName(path), pattern))
                    continue;

                if ((interpreter.SetVariableValue(VariableFlags.None, "fileName", path, ref result) != ReturnCode.Ok) ||
                    ((script != null) && (interpreter.EvaluateScript(script, ref result) != ReturnCode.Ok)))
                {
                    return ReturnCode.Error;
                }
            }

            return ReturnCode.Ok;
        }

        internal static ReturnCode CanHandleCommand(Interpreter interpreter, string name, IClientData clientData,
            ref bool value, ref Result error)
        {
            long token = 0;
            ICommand command = null;
            Result localError = null;

            value = (interpreter.GetCommand(name, LookupFlags.Default, ref token, ref command, ref localError) == ReturnCode.Ok);
            return ReturnCode.Ok;
        }

        internal static ReturnCode HaveIdentifier(Interpreter interpreter, IdentifierKind kind, ArgumentList arguments,
            ref string identifier, ref ResultList warnings)
        {
            bool value = false;
            Result error = null;

            CanHandleCommand(interpreter, identifier, null, ref value, ref error);
            return value ? ReturnCode.Ok : ReturnCode.Error;
        }

        /// <summary>
        /// The identifier named (a command) must exist.
        /// </summary>
        internal static ReturnCode VerifyIdentifier(Interpreter interpreter, IdentifierKind kind, ArgumentList arguments,
            ref string identifier, ref ResultList errors)
        {
            if (HaveIdentifier(interpreter, kind, arguments, ref identifier, ref errors) == ReturnCode.Ok)
                return ReturnCode.Ok;

            if (errors == null)
                errors = new ResultList();

            errors.Add(String.Format("identifier {0} not found", FormatOps.WrapOrNull(identifier)));
            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Write (WriteWithoutFail)
        internal static void ForwardMessage(Interpreter interpreter, ArgumentList arguments, int startIndex, char separator)
        {
            StringBuilder builder = new StringBuilder();

            WritableStrings(arguments, startIndex, ref builder);
            Utility.DebugTrace(builder.ToString(), typeof(FileHashes).Name, TracePriority.LicenseDebug);
        }

        internal static void WritableStrings(ArgumentList arguments, int startIndex, ref StringBuilder builder)
        {
            for (int index = startIndex; index < arguments.Count; index++)
            {
                if (builder.Length > 0)
                    builder.Append(' ');

                builder.Append((string)arguments[index]);
            }
        }

        /// <summary>
        /// Writes to the licence's stream (its payload).
        /// </summary>
        internal static ReturnCode WriteLicenseStream(Interpreter interpreter, IClientData clientData,
            StringBuilder builder, ref Result error)
        {
            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);
            Stream stream = (license != null) ? license.Payload : null;

            if ((stream == null) || !stream.CanWrite)
            {
                error = "license has no writable stream";
                return ReturnCode.Error;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(builder.ToString());

            stream.Write(bytes, 0, bytes.Length);
            error = String.Empty;
            return ReturnCode.Ok;
        }

        internal static ReturnCode SetResult(Interpreter interpreter, IClientData clientData, StringBuilder builder, ref Result result)
        {
            result = (builder != null) ? builder.ToString() : String.Empty;
            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Install
        /// <summary>
        /// Copies what a download extracted into the interpreter's folder (or a sub-folder of it).
        /// </summary>
        internal static ReturnCode SetInterpreterDirectory(Interpreter interpreter, LicenseIdentifier license,
            string directory, string subDirectory, int? timeout, InstallFlags flags, ref Result error)
        {
            string target = LanternFifth.GetInterpreterDirectory(interpreter);

            if (subDirectory != null)
                target = Path.Combine(target, subDirectory);

            foreach (string fileName in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
            {
                string targetName = Path.Combine(target, fileName.Substring(directory.Length).TrimStart(Path.DirectorySeparatorChar));

                Directory.CreateDirectory(Path.GetDirectoryName(targetName));
                File.Copy(fileName, targetName, true);
            }

            return ReturnCode.Ok;
        }
        #endregion
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Licence snippets, documents and runtime options.
    /// </summary>
    internal static class LicenseOps
    {
        private static int snippetCount;

        /// <summary>
        /// Evaluates a snippet and keeps its result in a variable (a new one when none is named);
        /// the variable's name is given back.
        /// </summary>
        internal static ReturnCode EvaluateSnippet(Interpreter interpreter, string text, SnippetFlags flags,
            LookupFlags lookupFlags, ref string variableName, ref Result result)
        {
            Result localResult = null;

            if (interpreter.EvaluateScript(text, ref localResult) != ReturnCode.Ok)
            {
                result = localResult;
                return ReturnCode.Error;
            }

            int count = System.Threading.Interlocked.Increment(ref snippetCount);

            if (variableName == null)
                variableName = String.Format("snippet{0}", count);

            return interpreter.SetVariableValue(VariableFlags.None, variableName, localResult, ref result);
        }

        internal static ReturnCode CountSnippets(Interpreter interpreter, SnippetFlags flags, LookupFlags lookupFlags,
            ref int count, ref Result error)
        {
            count = snippetCount;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Reads a snippet: a list of name and value pairs.
        /// </summary>
        internal static ReturnCode ParseSnippet(Interpreter interpreter, string text, SnippetFlags flags,
            LookupFlags lookupFlags, ref ISnippet snippet, ref Result error)
        {
            StringDictionary pairs = ArrayOps.FromString(text, false, ref error);

            if (pairs == null)
                return ReturnCode.Error;

            snippet = new Snippet(pairs);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// The stand-in host has no runtime option commands (see Callbacks.IsTargetRuntimeOption).
        /// </summary>
        internal static ReturnCode SwapRuntimeOptions(Interpreter interpreter, SwapFlags flags, ref StringList messages,
            ref Result error)
        {
            error = "no runtime options in this host";
            return ReturnCode.Error;
        }

        internal static Assembly LoadInterpreterAssembly(Interpreter interpreter, object unused1, MatchMode matchMode,
            string name, bool unused2, object unused3, ref Result error)
        {
            return AppDomainOps.GetAssembly(name, interpreter, ref error);
        }

        /// <summary>
        /// A licence document is decrypted and checked with the vendor's key, which is not in
        /// this build: none decrypts.
        /// </summary>
        internal static ReturnCode DecryptDocument(Interpreter interpreter, LicenseIdentifier license, string fileName,
            Stream stream, byte[] key, int? level, bool locked, ref string text, ref byte[] hash,
            ref IKeyFile keyFile, ref Result error)
        {
            error = String.Format("document {0} does not decrypt: the vendor key is not in this build",
                FormatOps.WrapOrNull(fileName));

            return ReturnCode.Error;
        }

        internal static ReturnCode ValidateSignedDocument(IKeyFile keyFile, string entityName, EntityType entityType,
            ref Result error)
        {
            return SandboxLocator.CheckEntity(keyFile, entityName, entityType, ref error);
        }

        /// <summary>
        /// Sets the licence's context variables from a file that saveContextVariables wrote, and
        /// counts them.
        /// </summary>
        internal static ReturnCode AddLicenseInterpreterVariables(Interpreter interpreter, IPluginData pluginData,
            LicenseIdentifier license, string fileName, bool expired, bool offline, bool unused1, bool unused2,
            ref int count, ref Result error)
        {
            int errorLine = 0;

            if (ClientDataChecker.RestoreContextVariables(interpreter, license, fileName, true, false, false,
                    false, false, ref errorLine, ref error) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            count = ClientDataChecker.GetNames().Count;
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Sets the state of the licence (expired, offline) as context variables.
        /// </summary>
        internal static ReturnCode AddLicenseInterpreterVariables(Interpreter interpreter, IPluginData pluginData,
            LicenseIdentifier license, CultureInfo cultureInfo, bool expired, bool offline, bool unused1,
            bool unused2, ref int count, ref Result error)
        {
            if ((license.SetVariable(interpreter, "licenseExpired", expired.ToString(), ref error) != ReturnCode.Ok) ||
                (license.SetVariable(interpreter, "licenseOffline", offline.ToString(), ref error) != ReturnCode.Ok))
            {
                return ReturnCode.Error;
            }

            count = 2;
            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    internal interface ISnippet
    {
        IEnumerable<Pair<string>> ToList();
    }

    internal sealed class Snippet : ISnippet
    {
        private readonly StringDictionary pairs;

        public Snippet(StringDictionary pairs) { this.pairs = pairs; }

        public IEnumerable<Pair<string>> ToList()
        {
            foreach (KeyValuePair<string, string> pair in pairs)
                yield return new Pair<string>(pair.Key, pair.Value);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Extensions of the interpreter that the licence commands use.
    /// </summary>
    internal static class InterpreterExtensions
    {
        /// <summary>
        /// Substitutes the variables ("$name" or "${name}") in a licence text.
        /// </summary>
        internal static ReturnCode SubstituteLicense(this Interpreter interpreter, string text, SnippetFlags flags,
            LookupFlags lookupFlags, ref Result result)
        {
            Result error = null;
            string substituted = Regex.Replace(text ?? String.Empty, @"\$(?:\{([^}]*)\}|([A-Za-z0-9_:]+))", delegate(Match match)
            {
                Result value = null;

                if ((error == null) && (interpreter.GetVariableValue(VariableFlags.None, match.Groups[1].Success ?
                        match.Groups[1].Value : match.Groups[2].Value, ref value, ref error) == ReturnCode.Ok))
                {
                    return value;
                }

                return String.Empty;
            });

            result = (error != null) ? error : (Result)substituted;
            return (error != null) ? ReturnCode.Error : ReturnCode.Ok;
        }

        /// <summary>
        /// Adds a runtime option command back under its name.
        /// </summary>
        internal static ReturnCode CreateRuntimeOption(this Interpreter interpreter, ICommand command,
            LicenseIdentifier license, IClientData clientData, ref Result error)
        {
            Eagle._Commands.Default defaultCommand = command as Eagle._Commands.Default;

            if (defaultCommand == null)
            {
                error = "invalid runtime option command";
                return ReturnCode.Error;
            }

            return interpreter.AddCommand(defaultCommand.Name, command, clientData, ref error);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Key files: their public keys and identities.
    /// </summary>
    internal static class MeshNode
    {
        internal static byte[] GetPublicKey(IKeyFile keyFile) { return keyFile.PublicBytes; }
        internal static object GetMetadata(IKeyFile keyFile) { return keyFile; }
    }

    internal static class KeyFileOps
    {
        internal static string GetIdentity(IKeyFile keyFile)
        {
            return FlagConverter.ToHexadecimalString(keyFile.PublicBytes, false);
        }
    }

    internal static class EntityOps
    {
        /// <summary>
        /// Adds a text to the domains of a key.
        /// </summary>
        internal static ReturnCode AddText(IKeyFile keyFile, string text, EntityType entityType, ref Result error)
        {
            KeyPairMetadata metadata = keyFile as KeyPairMetadata;

            if (metadata == null)
            {
                error = "invalid key";
                return ReturnCode.Error;
            }

            if (metadata.KeyDomains == null)
                metadata.KeyDomains = new List<string>();

            metadata.KeyDomains.Add(text);
            return ReturnCode.Ok;
        }
    }

    /// <summary>
    /// A licence request is encrypted with the vendor's key, which is not in this build.
    /// </summary>
    internal static class CipherOps
    {
        internal static ReturnCode Create(string product, byte[] signature, byte[] bytes, IEnumerable<IKeyFile> items,
            byte[] key, ref byte[] cipherBytes, ref IKeyFile keyFile, ref Result error)
        {
            error = "no vendor key to encrypt the request with in this build";
            return ReturnCode.Error;
        }
    }

    internal static class ComponentNotifier
    {
        internal static void TraceCommandIf(Interpreter interpreter, string command, object unused,
            IEnumerable<IKeyFile> items, string category, PolicyType policyType, TracePriority priority)
        {
            Utility.DebugTrace(String.Format("{0}: {1} {2}", command, policyType,
                FlagConverter.Format(items, true)), category, priority);
        }
    }
}
