using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Public;

namespace App.Licensing
{
    /// <summary>
    /// Creates the licence object of an interpreter, which its commands are given as their client
    /// data, and hands it back to them. A new licence object holds no licence: nothing in it is
    /// verified.
    /// </summary>
    internal static class ClientContextFactory
    {
        private static readonly ConditionalWeakTable<Interpreter, LicenseIdentifier> licenses =
            new ConditionalWeakTable<Interpreter, LicenseIdentifier>();

        ///////////////////////////////////////////////////////////////////////

        internal static LicenseIdentifier Create(
            Interpreter interpreter, /* in */
            IPlugin plugin           /* in */
            )
        {
            LicenseIdentifier license = new LicenseIdentifier(
                interpreter.CultureInfo, null, typeof(LicenseIdentifier).Name, Guid.NewGuid(),
                null, null, null, null, null, null, null, null, interpreter, plugin, null,
                SharedHolder083.ProductVersion, SharedHolder083.ProductVersion, null, null,
                null, Encoding.UTF8, null, null, null, null, null, null, null, null, null,
                null, null, null, ConfigurationPhase.None, TrustFlags.None, null, null, null,
                0, false, false, false, false, false, false, false, false, false, false, false);

            lock (licenses)
            {
                licenses.Remove(interpreter);
                licenses.Add(interpreter, license);
            }

            return license;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The licence object that a command was given as its client data, or null.
        /// </summary>
        internal static LicenseIdentifier GetLicenseIdentifier(
            IClientData clientData /* in */
            )
        {
            return clientData as LicenseIdentifier;
        }

        ///////////////////////////////////////////////////////////////////////

        internal static LicenseIdentifier Find(
            Interpreter interpreter /* in */
            )
        {
            LicenseIdentifier license;

            lock (licenses)
            {
                return ((interpreter != null) && licenses.TryGetValue(interpreter, out license)) ?
                    license : null;
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Keeps the names of the variables the licence commands change, and saves and restores the
    /// context variables of a licence.
    /// </summary>
    internal static class ClientDataChecker
    {
        private static readonly StringList changed = new StringList();

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Notes that a command changed a variable of the licence state.
        /// </summary>
        internal static void Check(
            IClientData clientData, /* in */
            string name             /* in */
            )
        {
            lock (changed)
            {
                if (!changed.Contains(name))
                    changed.Add(name);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        internal static StringList GetNames()
        {
            lock (changed)
            {
                return new StringList(changed);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The names of the context variables: those changed through the licence commands, sorted.
        /// With expand set, global names ("::name") are given without their prefix.
        /// </summary>
        internal static StringList NormalizeNames(
            bool expand /* in */
            )
        {
            StringList names = new StringList();

            foreach (string name in GetNames())
            {
                string localName = (expand && name.StartsWith("::", StringComparison.Ordinal)) ?
                    name.Substring(2) : name;

                if (!names.Contains(localName))
                    names.Add(localName);
            }

            names.Sort(StringComparer.Ordinal);
            return names;
        }

        internal static StringList GetVariableNames(bool expand) { return NormalizeNames(expand); }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Writes the context variables that are set to a file, one "name value" list a line.
        /// </summary>
        internal static ReturnCode SaveContextVariables(
            Interpreter interpreter,  /* in */
            IPluginData pluginData,   /* in */
            IClientData clientData,   /* in */
            string fileName,          /* in */
            CultureInfo cultureInfo,  /* in */
            bool expand,              /* in */
            bool unused,              /* in */
            bool offline,             /* in */
            ref int errorLine,        /* out */
            ref Result error          /* out */
            )
        {
            StringBuilder builder = new StringBuilder();

            foreach (string name in NormalizeNames(expand))
            {
                Result value = null;

                if (interpreter.GetVariableValue2(VariableFlags.None, name, ref value, ref error) == ReturnCode.Ok &&
                    (value != null))
                {
                    builder.AppendLine(StringList.MakeList(name, value));
                }
            }

            try
            {
                File.WriteAllText(fileName, builder.ToString());
                errorLine = 0;
                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Sets the context variables from a file that SaveContextVariables wrote; a line that
        /// does not read as a name and a value stops it, and its number is given back.
        /// </summary>
        internal static ReturnCode RestoreContextVariables(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            string fileName,         /* in */
            bool expand,             /* in */
            bool unused1,            /* in */
            bool unused2,            /* in */
            bool unused3,            /* in */
            bool unused4,            /* in */
            ref int errorLine,       /* out */
            ref Result error         /* out */
            )
        {
            string[] lines;

            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }

            for (int index = 0; index < lines.Length; index++)
            {
                StringList pair = null;

                if (lines[index].Trim().Length == 0)
                    continue;

                if ((StringList.TryParse(lines[index], ref pair, ref error) != ReturnCode.Ok) ||
                    (pair.Count != 2))
                {
                    errorLine = index + 1;
                    error = String.Format("invalid context variable on line {0}", errorLine);
                    return ReturnCode.Error;
                }

                if (interpreter.SetVariableValue(VariableFlags.None, pair[0], pair[1], ref error) != ReturnCode.Ok)
                {
                    errorLine = index + 1;
                    return ReturnCode.Error;
                }

                Check(clientData, pair[0]);
            }

            errorLine = 0;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The values of the licence object as context variables, by name. With invalidate set,
        /// the old dictionary is not reused.
        /// </summary>
        internal static ReturnCode RefreshVariables(
            Interpreter interpreter, IPluginData pluginData, Type targetType, string location,
            string vendor, string author, string comment, byte[] data, IEnumerable<string> entries,
            IEnumerable<IKeyFile> items, IKeyFile header, CultureInfo cultureInfo,
            ConfigurationPhase phase, bool expired, bool offline, bool unused, bool invalidate,
            ref ObjectDictionary dictionary, ref Result error)
        {
            ObjectDictionary policies = GetPolicies(interpreter, pluginData, targetType, location,
                vendor, author, comment, data, null, items, header, cultureInfo, phase, expired,
                offline, unused, invalidate);

            if (!invalidate && (dictionary != null))
            {
                foreach (KeyValuePair<string, object> pair in policies)
                    dictionary[pair.Key] = pair.Value;
            }
            else
            {
                dictionary = policies;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        internal static ObjectDictionary GetPolicies(
            Interpreter interpreter, IPluginData pluginData, Type targetType, string location,
            string vendor, string author, string comment, byte[] data, string text,
            IEnumerable<IKeyFile> items, IKeyFile header, CultureInfo cultureInfo,
            ConfigurationPhase phase, bool expired, bool offline, bool unused1, bool unused2)
        {
            ObjectDictionary policies = new ObjectDictionary();

            policies.Add("TargetType", targetType);
            policies.Add("Location", location);
            policies.Add("Vendor", vendor);
            policies.Add("Author", author);
            policies.Add("Comment", comment);
            policies.Add("Data", FlagConverter.Format(data, true));
            policies.Add("Text", text);
            policies.Add("Items", FlagConverter.Format(items, true));
            policies.Add("Header", header);
            policies.Add("Phase", phase);
            policies.Add("Expired", expired);
            policies.Add("Offline", offline);

            return policies;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Enabling the plug-in's licensing (harpy enable) takes a verified licence; no licence
        /// verifies in this build, so it is refused.
        /// </summary>
        internal static ReturnCode Enable(
            Interpreter interpreter, IPlugin plugin, IClientData clientData,
            CultureInfo cultureInfo, bool unused1, bool? intent, bool? overwrite, bool unused2,
            bool unused3, bool unused4, ref int symbols, ref Result error)
        {
            return LicenseIdentifier.Verify(ClientContextFactory.GetLicenseIdentifier(clientData), ref error);
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Finds the licence object of an interpreter and checks the files a sandbox reads.
    /// </summary>
    internal static class SandboxLocator
    {
        internal static LicenseIdentifier GetAssociated(
            Interpreter interpreter /* in */
            )
        {
            return ClientContextFactory.Find(interpreter);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// This stand-in's interpreters have one call frame, so nothing is nested.
        /// </summary>
        internal static bool IsNested(
            Interpreter interpreter, /* in */
            ICallFrame frame         /* in */
            )
        {
            return frame != null;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A signed script verifies only against a key of the add-on's key ring, which loads from
        /// the hidden resource store (BootstrapTypeTable); with no key ring, nothing verifies.
        /// </summary>
        internal static ReturnCode VerifyFile(
            Interpreter interpreter, LicenseIdentifier license, string name, byte[] bytes,
            int? level, bool locked, bool unused, ref string text, ref byte[] signature,
            ref IKeyFile keyFile, ref Result error)
        {
            Dictionary<string, IKeyFile> keyPairs = null;

            if (BootstrapTypeTable.csp(interpreter, null, null, license.CultureInfo, false, null,
                    false, false, false, false, ref keyPairs, ref error) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            error = String.Format("no key verifies the signature of {0}", FormatOps.WrapOrNull(name));
            return ReturnCode.Error;
        }

        internal static ReturnCode LoadScript(
            Interpreter interpreter, LicenseIdentifier license, string name, byte[] bytes,
            int? level, bool locked, bool unused, ref string text, ref byte[] signature,
            ref IKeyFile keyFile, ref Result error)
        {
            return VerifyFile(interpreter, license, name, bytes, level, locked, unused, ref text,
                ref signature, ref keyFile, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A verified script's key must be the one named for scripts of that kind.
        /// </summary>
        internal static ReturnCode CheckEntity(
            IKeyFile keyFile,       /* in */
            string entityName,      /* in */
            EntityType entityType,  /* in */
            ref Result error        /* out */
            )
        {
            if ((keyFile == null) || !String.Equals(keyFile.MakeName(), entityName, StringComparison.Ordinal))
            {
                error = String.Format("key {0} is not the {1} key {2}", FormatOps.WrapOrNull(keyFile),
                    entityType, FormatOps.WrapOrNull(entityName));

                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Runs the scripts of a sandbox on a worker thread and waits for them.
    /// </summary>
    internal static class SandboxOps
    {
        /// <summary>
        /// The work item of a sandbox: evaluates its queued scripts in its own interpreter (a
        /// failed one goes to the error log), then signals the end of its location and releases
        /// the sandbox's licence object.
        /// </summary>
        internal static void SandboxThreadStart(
            object state /* in */
            )
        {
            AnyTriplet<LicenseIdentifier, long, object> context =
                (AnyTriplet<LicenseIdentifier, long, object>)state;

            LicenseIdentifier license = context.X;
            SandboxHandle location = null;

            try
            {
                Interpreter interpreter = license.GetInterpreter();

                foreach (AnyTriplet<string, byte[], string> script in license.TakeScripts())
                {
                    Result result = null;

                    if (interpreter.EvaluateScript(Encoding.UTF8.GetString(script.Y), ref result) != ReturnCode.Ok)
                        ErrorLog.Add(String.Format("sandbox {0}: {1}", context.Y, result));
                }

                license.TryGetLocation(context.Y, out location);
            }
            finally
            {
                LayerCompositor.DeleteInterpreter(license);

                if (location != null)
                    location.EndWaitHandle.Set();
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Waits for the end of a sandbox; false when it has not ended in time.
        /// </summary>
        internal static bool WaitForSandboxResult(
            EventWaitHandle waitHandle, /* in */
            int timeout,                /* in */
            ref string cookie,          /* in, out */
            ref ResultList errors       /* in, out */
            )
        {
            if (waitHandle == null)
            {
                if (errors == null)
                    errors = new ResultList();

                errors.Add("sandbox has no end event");
                return false;
            }

            return waitHandle.WaitOne(timeout);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Closes the end event of a finished sandbox.
        /// </summary>
        internal static bool TryRemoveFinalOutputFile(
            ref EventWaitHandle waitHandle, /* in, out */
            ref string cookie,              /* in, out */
            ref ResultList errors           /* in, out */
            )
        {
            if (waitHandle == null)
                return false;

            waitHandle.Dispose();
            waitHandle = null;
            return true;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Removes a log file that a sandbox left in the temporary folder, if there is one.
        /// </summary>
        internal static bool TryRemoveSummaryFile(
            Interpreter interpreter, string fileName, string host, long id, int retries,
            ref ResultList errors)
        {
            string path = Path.Combine(Path.GetTempPath(), String.Format(
                "{0}{1}.{2}", host, id, fileName));

            try
            {
                if (!File.Exists(path))
                    return false;

                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                if (errors == null)
                    errors = new ResultList();

                errors.Add(e);
                return false;
            }
        }

        internal static bool TryRemoveSummaryFile(
            Interpreter interpreter, string fileName, string host, bool finished, long id,
            int retries, ref ResultList errors)
        {
            return finished && TryRemoveSummaryFile(interpreter, fileName, host, id, retries, ref errors);
        }
    }
}
