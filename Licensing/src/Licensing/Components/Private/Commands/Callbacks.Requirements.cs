/*
 * Implements the requirement-checking command callbacks. Each one reports its outcome as a
 * ReturnCode and puts either a value or an error message in result. Every callback first rejects a
 * null interpreter or argument list, then checks the argument count; the count includes the
 * command and subcommand words, so the first user value is arguments[2]. Most callbacks then
 * resolve a LicenseIdentifier from the client data and verify it before doing their check.
 * RequireComponent and RequireEnvironment skip that lookup, and RequireTracing resolves the
 * identifier without verifying it. RequireNetwork reads and writes the interpreter variable
 * network(policy), so other calls see its changes.
 */
namespace Licensing.Components.Private.Commands
{
    #region Built-in System Imports
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Eagle Imports
    using Eagle._Attributes;
    using Eagle._Components.Public;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    #region Licensing Imports
    using App.Licensing;
    #endregion

    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")] /* object-id */
    internal static partial class Callbacks
    {
        #region Client Command Callbacks
        #region Administrator Command Callbacks
        /// <summary>
        /// Checks that the process runs as administrator, using only the subcommand. The license
        /// identifier is verified first, so an identifier that fails verification gives Verify's
        /// message even when the process is elevated. On success, result is left as it was after
        /// verification.
        /// </summary>
        public static ReturnCode RequireAdministrator(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            // A count of 2 means only the command and subcommand words are present; any extra
            // value is rejected.
            int argumentCount = arguments.Count;

            if (argumentCount != 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand");

                return ReturnCode.Error;
            }

            // A null identifier means the client data carries none, which is reported as invalid
            // client data.
            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            if (DefaultProviderOneHundredEighteen.IsAdministrator())
            {
                return ReturnCode.Ok;
            }
            else
            {
                result = "not running as administrator";
                return ReturnCode.Error;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Component Command Callbacks
        public static ReturnCode RequireComponent(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Checks that a component id is in the list that FileHashes.GetComponents builds from
            // the interpreter and client data. No license identifier is resolved here.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand componentId");

                return ReturnCode.Error;
            }

            StringList components = null;

            if (FileHashes.GetComponents(
                    interpreter, clientData, ref components,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The list is normalized before the membership test, but the id in arguments[2] is
            // compared exactly as given, without normalization.
            ListNormalizer.Normalize(ref components);

            string selectId = arguments[2];

            if (components.Contains(selectId))
            {
                return ReturnCode.Ok;
            }
            else
            {
                // The error names the requested id, wrapped by AnchorFirst.WrapOrNull.
                result = String.Format(
                    "component {0} not available",
                    AnchorFirst.WrapOrNull(selectId));

                return ReturnCode.Error;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Data Command Callbacks
        public static ReturnCode RequireData(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Reads a named data slot from the application domain tied to the verified
            // identifier's plugin and returns its text form.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand appDomainName");

                return ReturnCode.Error;
            }

            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The domain is resolved from the plugin behind the identifier; a null domain ends the
            // call before the name is formatted.
            AppDomain appDomain = AppDomainResolver.GetAppDomain(
                OutlineRenderer.GetPlugin(plugin));

            if (appDomain == null)
            {
                result = "there is no associated application domain";
                return ReturnCode.Error;
            }

            string appDomainName = arguments[2];

            try
            {
                // The argument is used as a composite format string, with the values from
                // InstanceHolder047 and InstanceHolder367 filling {0} and {1}. For example,
                // "slot{0}" becomes "slot" followed by the first value. A pattern such as "{2}" or
                // an unmatched brace throws FormatException, which the first catch below handles.
                // The error messages quote the raw argument, not the formatted key.
                object localData = SharedHolder037.GetData(
                    appDomain, String.Format(appDomainName,
                    InstanceHolder047.GetValue(),
                    InstanceHolder367.GetValue()));

                // Data counts as present only when NullChecks.AsText yields non-null for it;
                // otherwise the name is reported as having no data.
                if (NullChecks.AsText(localData) != null)
                {
                    result = ObjectResults.GetText(localData);
                    return ReturnCode.Ok;
                }
                else
                {
                    result = String.Format(
                        "there is no associated data for {0}",
                        AnchorFirst.WrapOrNull(appDomainName));

                    return ReturnCode.Error;
                }
            }
            catch (FormatException e)
            {
                // The exception is traced at license-error priority, and the caller gets a short
                // message instead of the exception.
                TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                    TracePriority.LicenseError);

                result = String.Format(
                    "could not parse data for {0}",
                    AnchorFirst.WrapOrNull(appDomainName));

                return ReturnCode.Error;
            }
            catch (AppDomainUnloadedException e)
            {
                // This covers a domain that was unloaded between resolving it and reading from it.
                TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                    TracePriority.LicenseError);

                result = String.Format(
                    "application domain {0} has been unloaded",
                    AnchorFirst.WrapOrNull(appDomainName));

                return ReturnCode.Error;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Environment Command Callbacks
        public static ReturnCode RequireEnvironment(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Asks DefaultProviderOneHundredTwentyTwo for the requirement text of a named
            // environment variable; no license identifier is involved.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand variableName");

                return ReturnCode.Error;
            }

            string variableName = arguments[2];
            // Any non-null string, including an empty one, becomes the result with Ok. The Ok code
            // therefore means the variable was handled, and the string carries its message. A null
            // return is the only case reported as Error.
            string error =
                DefaultProviderOneHundredTwentyTwo.GetRequirementError(
                    variableName);

            // NOTE: Null or empty error is valid.
            if (error != null)
            {
                result = error;
                return ReturnCode.Ok;
            }
            else
            {
                result = String.Format(
                    "handling of environment variable {0} not implemented",
                    AnchorFirst.WrapOrNull(variableName));

                return ReturnCode.Error;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Identifier Command Callbacks
        public static ReturnCode RequireIdentifier(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Verifies an identifier against an optional minimum, then an optional maximum checked
            // against a version, with optional required operations. The values sit at arguments[2]
            // (minimum), [3] (maximum), [4] (version) and [5] (operations).
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 6))
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand ?minimum? ?maximum? ?operationsName?");

                return ReturnCode.Error;
            }

            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string minimum = arguments[2];

            // An empty string in any optional slot becomes null, so "" skips that slot exactly as
            // omitting it would.
            if (String.IsNullOrEmpty(minimum))
            {
                minimum = null;
            }

            string maximum = null;

            if (argumentCount >= 4)
            {
                maximum = arguments[3];

                if (String.IsNullOrEmpty(maximum))
                {
                    maximum = null;
                }
            }

            CultureInfo cultureInfo = plugin.CultureInfo;
            // The version defaults to the product version and is replaced only when arguments[4]
            // is non-empty and parses under the identifier's culture.
            Version version = SharedHolder083.ProductVersion;

            if (argumentCount >= 5)
            {
                string value = arguments[4];

                if (String.IsNullOrEmpty(value))
                {
                    value = null;
                }

                if (value != null)
                {
                    if (InstanceHolder145.GetVersion(
                            value, cultureInfo, ref version,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // With no operations argument, verification runs with IdentifierKind.None; the name of
            // this default is also handed to ParseEnum.
            IdentifierKind requiredOperations = IdentifierKind.None;

            if (argumentCount == 6)
            {
                string text = arguments[5];

                if (String.IsNullOrEmpty(text))
                {
                    text = null;
                }

                if (text != null)
                {
                    object enumValue;

                    enumValue = HingeEighth.ParseEnum(
                        interpreter, typeof(IdentifierKind),
                        requiredOperations.ToString(), text, cultureInfo,
                        true, false, false, ref result);

                    // ParseEnum signals failure by returning something other than an
                    // IdentifierKind, with its message already in result.
                    if (!(enumValue is IdentifierKind))
                    {
                        return ReturnCode.Error;
                    }

                    requiredOperations = (IdentifierKind)enumValue;
                }
            }

            // Errors accumulate here across both checks and are combined into a single error
            // result only if no pass succeeds.
            ResultList errors = null;

            // The loop runs at most twice. Pass one tries the minimum; if that fails and a maximum
            // exists, the maximum is checked against the version. If the maximum check succeeds,
            // maximum is cleared and pass two retries the minimum, which VerifyIdentifier may have
            // rewritten through ref. Example: minimum "a" fails, maximum "b" passes, then "a" is
            // tried again, and if it fails the second time the loop breaks on the null maximum. A
            // passing maximum never returns Ok by itself.
            while (true)
            {
                if (minimum != null)
                {
                    // VerifyIdentifier receives the whole argument list and may add its own
                    // messages to errors.
                    if (FileHashes.VerifyIdentifier(interpreter,
                            requiredOperations, arguments, ref minimum,
                            ref errors) == ReturnCode.Ok)
                    {
                        // The result is the minimum as VerifyIdentifier left it, not necessarily
                        // the text that was passed in.
                        result = minimum;
                        return ReturnCode.Ok;
                    }
                }

                if (maximum == null)
                {
                    break;
                }

                Result error = null;

                // A fresh error holder per check keeps a null message from being added; only
                // non-null messages reach the list.
                if (SharedHandlerNinetyFour.CheckIdentifier(
                        interpreter, maximum, version, false,
                        ref error) != ReturnCode.Ok)
                {
                    if (error != null)
                    {
                        if (errors == null)
                        {
                            errors = new ResultList();
                        }

                        errors.Add(error);
                    }

                    break;
                }

                maximum = null;
            }

            // errors can still be null here, for example when minimum is null and the maximum
            // check fails without a message; Combine then decides the result text.
            result = GateFifth.Combine(errors);
            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region License Command Callbacks
        public static ReturnCode RequireLicense(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Checks a license through FileHashes.CheckLicense. The optional values are read from
            // arguments[2] (language), [3] (certificate text), [4] (signatureRequired), [5]
            // (locations) and [6] (verboseEvidence).
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 2) || (argumentCount > 7))
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand ?certificate? ?language? " +
                    "?signatureRequired? ?locations? ?verboseEvidence?");

                return ReturnCode.Error;
            }

            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string language = null;

            if (argumentCount >= 3)
            {
                language = arguments[2];

                if (String.IsNullOrEmpty(language))
                {
                    language = null;
                }
            }

            byte[] certificateBytes = null;

            if (argumentCount >= 4)
            {
                string certificateString = arguments[3];

                if (String.IsNullOrEmpty(certificateString))
                {
                    certificateString = null;
                }

                if (certificateString != null)
                {
                    // The certificate text is converted to bytes, and a conversion failure ends
                    // the call with GetBytes' message.
                    if (FlagConverter.GetBytes(certificateString,
                            ref certificateBytes, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            string signatureRequired = null;

            if (argumentCount >= 5)
            {
                signatureRequired = arguments[4];

                if (String.IsNullOrEmpty(signatureRequired))
                {
                    signatureRequired = null;
                }
            }

            string locations = null;

            if (argumentCount >= 6)
            {
                locations = arguments[5];

                if (String.IsNullOrEmpty(locations))
                {
                    locations = null;
                }
            }

            CultureInfo cultureInfo = plugin.CultureInfo;
            // Verbose evidence stays false unless arguments[6] is non-empty and parses as any
            // accepted boolean form.
            bool haveVerboseEvidence = false;

            if (argumentCount >= 7)
            {
                string value = arguments[6];

                if (String.IsNullOrEmpty(value))
                {
                    value = null;
                }

                if (value != null)
                {
                    if (SignalTenth.GetBoolean(
                            value, ValueFlags.AnyBoolean,
                            cultureInfo, ref haveVerboseEvidence,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // By default the security plugin is the one tied to the verified identifier.
            IPlugin securityPlugin = OutlineRenderer.GetPlugin(plugin);

            // A replacement plugin is built only when exactly four arguments are given, that is,
            // when the certificate is the last value. With five or more arguments, the certificate
            // bytes still reach CheckLicense but the default plugin is kept. Bytes exist only when
            // the text was non-empty, so in practice the text decides this branch.
            if (argumentCount == 4)
            {
                string text = arguments[3];

                if (String.IsNullOrEmpty(text))
                {
                    text = null;
                }

                if ((text != null) || (certificateBytes != null))
                {
                    securityPlugin = SharedHolder010.CreatePlugin(
                        interpreter, null, MatchMode.Exact, text,
                        null, certificateBytes, false, ref result);

                    // CreatePlugin reports failure as null, with its message already in result.
                    if (securityPlugin == null)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // The return code and result of CheckLicense are passed through unchanged.
            return FileHashes.CheckLicense(
                interpreter, securityPlugin, clientData, language,
                certificateBytes, signatureRequired, locations,
                haveVerboseEvidence, ref result);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Network Command Callbacks
        public static ReturnCode RequireNetwork(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Reads, and with a fourth argument sets, a nullable boolean policy flag stored in an
            // interpreter variable, then returns the flag's value.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand ?style? ?hostName? ?port? ?secure?");

                return ReturnCode.Error;
            }

            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = plugin.CultureInfo;

            // The policy type must parse as PolicyType; the null default passed here means there
            // is no fallback value.
            object enumValue = HingeEighth.ParseEnum(
                interpreter, typeof(PolicyType), null, arguments[2],
                cultureInfo, true, false, false, ref result);

            if (!(enumValue is PolicyType))
            {
                return ReturnCode.Error;
            }

            PolicyType policyType = (PolicyType)enumValue;
            Result value = null;

            // For a policy type X, the variable is the array element "network(X)". That variable
            // must be readable, or the call fails.
            string variableName = String.Format(
                "{0}({1})", "network", policyType);

            if (TokenEleventh.GetVariableValue(
                    interpreter, VariableFlags.None, variableName,
                    ref value, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string currentText = value;
            bool? currentEnabled = null;

            // An empty or unset value leaves currentEnabled null instead of being parsed.
            if (!String.IsNullOrEmpty(currentText))
            {
                // A stored value that is not a boolean fails the call even when a new value is
                // about to replace it, because this parse runs first.
                if (InstanceHolder082.GetNullableBoolean(
                        currentText, ValueFlags.AnyBoolean, cultureInfo,
                        ref currentEnabled, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            if (argumentCount == 4)
            {
                bool? newEnabled = null;

                // The new value may parse to null, in which case the variable is written with a
                // null value.
                if (InstanceHolder082.GetNullableBoolean(
                        arguments[3], ValueFlags.AnyBoolean, cultureInfo,
                        ref newEnabled, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                value = newEnabled.HasValue ?
                    InstanceHolder366.ToResult(newEnabled.Value) : null;

                if (InstanceHolder085.SetVariableValue(
                        interpreter, VariableFlags.None, variableName,
                        value, null, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // ClientDataChecker.Check runs only after a successful write and receives the
                // variable name.
                ClientDataChecker.Check(clientData, variableName);

                // With a new value, the result echoes that value, not the previous one.
                result = newEnabled.HasValue ?
                    InstanceHolder366.ToResult(newEnabled.Value) : null;
            }
            else
            {
                // Without a new value, the result is the current flag, or null when the flag is
                // unset.
                result = currentEnabled.HasValue ?
                    InstanceHolder366.ToResult(currentEnabled.Value) : null;
            }

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Process Command Callbacks
        public static ReturnCode RequireProcess(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Checks whether the interpreter's core id appears in a plugin identity list taken
            // from arguments[3]. arguments[4] optionally supplies PluginFlags for resolving that
            // id.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 4) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand ?plugins? ?server? ?login? ?verboseEvidence?");

                return ReturnCode.Error;
            }

            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(plugin, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = plugin.CultureInfo;
            PluginFlags pluginFlags = PluginFlags.None;

            if (argumentCount == 5)
            {
                object enumValue;

                enumValue = HingeEighth.ParseEnum(
                    interpreter, typeof(PluginFlags), pluginFlags.ToString(),
                    arguments[4], cultureInfo, true, false, false,
                    ref result);

                if (!(enumValue is PluginFlags))
                {
                    return ReturnCode.Error;
                }

                pluginFlags = (PluginFlags)enumValue;
            }

            // GetPluginIdentities maps GUIDs to strings and returns null on failure, with its
            // message in result.
            Dictionary<Guid, string> identities =
                FileHashes.GetPluginIdentities(
                    interpreter, cultureInfo, arguments[3], ref result);

            if (identities == null)
            {
                return ReturnCode.Error;
            }

            // The core id is resolved before the list is searched, so failing to get it fails the
            // call even when the list holds the empty GUID.
            Guid? coreId = AppDomainResolver.GetInterpreterCoreId(
                interpreter, cultureInfo, pluginFlags, ref result);

            if (!coreId.HasValue)
            {
                return ReturnCode.Error;
            }

            // An entry for Guid.Empty matches any core id and is checked first, so the result is
            // the empty GUID even when the core id is also listed.
            if (identities.ContainsKey(Guid.Empty))
            {
                result = SharedHolder137.ToResult(Guid.Empty);
                return ReturnCode.Ok;
            }

            if (identities.ContainsKey(coreId.Value))
            {
                result = SharedHolder137.ToResult(coreId.Value);
                return ReturnCode.Ok;
            }

            // The error names the core id that was not found in the list.
            result = String.Format(
                "plugin identity list does not contain {0}",
                AnchorFirst.WrapOrNull(coreId));

            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Tracing Command Callbacks
        public static ReturnCode RequireTracing(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
        )
        {
            // Turns the tracing requirement on or off through TraceWriter2.RequireEnable, or
            // queries it, with an optional boolean value.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 2) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "subCommand ?value?");

                return ReturnCode.Error;
            }

            // The identifier is resolved but not verified, and only its culture is used, for
            // parsing the value.
            LicenseIdentifier plugin = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (plugin == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            bool? enable = null;

            // Only a count of exactly 3 parses a value. For counts of 2, 4 and 5, enable stays
            // null.
            if (argumentCount == 3)
            {
                CultureInfo cultureInfo = plugin.CultureInfo;

                if (InstanceHolder082.GetNullableBoolean(
                        arguments[2], ValueFlags.AnyBoolean, cultureInfo,
                        ref enable, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            // The priority passed to RequireEnable is always null here.
            TracePriority? priority = null;

            // RequireEnable returns a bool. True gives Ok with an empty result; false gives Error
            // with result as RequireEnable left it.
            if (TraceWriter2.RequireEnable(interpreter, priority, enable, false,
                    ref result))
            {
                result = String.Empty;
                return ReturnCode.Ok;
            }

            return ReturnCode.Error;
        }
        #endregion
        #endregion
    }
}
