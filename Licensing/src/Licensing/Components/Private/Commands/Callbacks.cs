/*
 * Implements the script commands offlineMode, interactiveLoop, changeFeatures, haveFeatures,
 * requireFeatures, forEachPolicyType and addCertificates as static callbacks that an interpreter
 * calls with its client data and argument list. All but interactiveLoop follow the same path:
 * reject a null interpreter or argument list, check the argument count, resolve the client data to
 * a LicenseIdentifier and verify it, and only then do their work. The state the commands share is
 * the interpreter variables "offlineMode" and "features". After a successful write to either,
 * ClientDataChecker.Check is called with the client data and the variable name. Each outcome is
 * reported through the ReturnCode and the ref result.
 */
namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using App.Licensing;
    using Eagle._Attributes;
    using Eagle._Components.Public;
    using Eagle._Constants;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;

    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        #region Callback Method: OfflineMode
        /// <summary>
        /// Reads or sets the "offlineMode" variable as a nullable boolean. Called with only the
        /// command name, it returns the stored value. Called with one extra argument, it parses and
        /// stores that value and returns it.
        /// </summary>
        public static ReturnCode OfflineMode(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // The null checks come before any use of the interpreter or the arguments, so either
            // failure returns Error with a fixed message and leaves all state unchanged.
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

            // The count includes the command name at index zero. A count of 1 means a query and 2
            // means a set, so "offlineMode true" has a count of 2.
            int argumentCount = arguments.Count;

            if (argumentCount < 1 || argumentCount > 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} ?enabled?\"",
                    "offlineMode");

                return ReturnCode.Error;
            }

            // The verified license identifier supplies the culture used for parsing. When the
            // client data does not resolve to one, the command stops here.
            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            // Verification must pass before any variable is touched. A non-Ok code and its result
            // message go straight back to the caller.
            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            Result objectResult = null;

            // The current value is read even when setting. A failed read therefore stops the
            // command before anything is written.
            code = interpreter.GetVariableValue(
                VariableFlags.None, "offlineMode",
                ref objectResult, ref result);

            if (code != ReturnCode.Ok)
                return code;

            CultureInfo cultureInfo = scriptClientData.CultureInfo;

            bool? oldValue = null;

            // A null or empty stored value skips parsing and leaves oldValue null, so a blank
            // variable reads back as null rather than false.
            if (!String.IsNullOrEmpty(objectResult))
            {
                // Parsing uses the license culture. If the stored text is not a boolean, the
                // command fails, and this also happens when only setting a new value.
                code = Value.GetNullableBoolean2(
                    objectResult, ValueFlags.AnyBoolean,
                    cultureInfo, ref oldValue, ref result);

                if (code != ReturnCode.Ok)
                    return code;
            }

            bool? newValue = null;

            // In the set case, oldValue is parsed above but not returned. The new value replaces
            // it outright.
            if (argumentCount == 2)
            {
                code = Value.GetNullableBoolean2(
                    arguments[1], ValueFlags.AnyBoolean,
                    cultureInfo, ref newValue, ref result);

                if (code != ReturnCode.Ok)
                    return code;

                // A parse that succeeds but yields null stores null in the variable, so the value
                // can be cleared as well as set.
                if (newValue != null)
                    objectResult = newValue.Value;
                else
                    objectResult = null;

                code = interpreter.SetVariableValue(
                    VariableFlags.None,
                    "offlineMode", objectResult,
                    null, ref result);

                if (code != ReturnCode.Ok)
                    return code;

                // Check is reached only after SetVariableValue succeeds, so it is never told about
                // a write that failed.
                ClientDataChecker.Check(
                    clientData, "offlineMode");

                // The set form returns the value just stored, which is null when the variable was
                // cleared.
                if (newValue != null)
                    result = newValue.Value;
                else
                    result = null;
            }
            else
            {
                // The query form returns the parsed old value, or null when the variable was
                // blank.
                if (oldValue != null)
                    result = oldValue.Value;
                else
                    result = null;
            }

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: InteractiveLoop
        public static ReturnCode InteractiveLoop(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // This command takes no arguments beyond its name. It does not resolve or verify the
            // license identifier itself; it passes the raw client data on to
            // FileHashes.InteractiveLoop.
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

            if (argumentCount != 1)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "interactiveLoop");

                return ReturnCode.Error;
            }

            // The code and result of FileHashes.InteractiveLoop are returned unchanged.
            return FileHashes.InteractiveLoop(
                interpreter, clientData, ref result);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: ChangeFeatures
        public static ReturnCode ChangeFeatures(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Reads the "features" variable and, when a value is given, replaces it with the
            // string ScriptEvaluator.ToLiteral builds from the current and requested values.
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

            if (argumentCount < 1 || argumentCount > 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} ?value?\"",
                    "changeFeatures");

                return ReturnCode.Error;
            }

            // License resolution and verification follow the same rules as in OfflineMode.
            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            Result objectResult = null;

            // The current features string is read in both forms. In the set form it becomes the
            // first input to ToLiteral.
            code = interpreter.GetVariableValue(
                VariableFlags.None, "features",
                ref objectResult, ref result);

            if (code != ReturnCode.Ok)
                return code;

            // A null Result converts to a null string here, and that null is what ToLiteral
            // receives as the old value.
            string oldValue = objectResult;

            if (argumentCount == 2)
            {
                string newFeatures = null;
                string newValue = arguments[1];

                // Any failure from ToLiteral stops the command before the variable is written. The
                // result it set is returned as is.
                code = ScriptEvaluator.ToLiteral(
                    oldValue, newValue, ref newFeatures, ref result);

                if (code != ReturnCode.Ok)
                    return code;

                objectResult = newFeatures;

                code = interpreter.SetVariableValue(
                    VariableFlags.None, "features",
                    objectResult, null, ref result);

                if (code != ReturnCode.Ok)
                    return code;

                // Check is told about "features" only after the new string is stored.
                ClientDataChecker.Check(
                    clientData, "features");
            }

            // In the query form this is the value exactly as read. In the set form it is the
            // string that was just stored.
            result = objectResult;

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: HaveFeatures
        public static ReturnCode HaveFeatures(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Tests whether a named feature is present in the current "features" list. The answer
            // is returned as a boolean, so a missing feature is not an error.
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

            // Index one holds the feature name and the optional index two holds a boolean flag.
            // The flag is passed to FeatureListHasValue.
            if (argumentCount < 2 || argumentCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} feature ?flags?\"",
                    "haveFeatures");

                return ReturnCode.Error;
            }

            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            CultureInfo cultureInfo = scriptClientData.CultureInfo;

            bool flags = false;

            if (argumentCount == 3)
            {
                string valueFlags = arguments[2];

                // An empty flags argument counts as absent, so "haveFeatures name {}" behaves like
                // "haveFeatures name" with flags false.
                if (String.IsNullOrEmpty(valueFlags))
                    valueFlags = null;

                if (valueFlags != null)
                {
                    // A non-empty flags argument must parse as a boolean under the license
                    // culture, or the command fails.
                    code = Value.GetBoolean2(
                        valueFlags, ValueFlags.AnyBoolean,
                        cultureInfo, ref flags, ref result);

                    if (code != ReturnCode.Ok)
                        return code;
                }
            }

            Result objectResult = null;

            code = interpreter.GetVariableValue(
                VariableFlags.None, "features",
                ref objectResult, ref result);

            if (code != ReturnCode.Ok)
                return code;

            // An unset or null variable becomes the empty string, so GetFeatureList always
            // receives non-null text.
            if (objectResult == null || objectResult.Value == null)
                objectResult = String.Empty;

            string features = objectResult.ToString();

            IDictionary<long, string> dictionary = InstanceHolder197.GetFeatureList(
                features, false, false, false,
                ref result);

            // A null dictionary is the failure signal. The result set by GetFeatureList is left as
            // the error message.
            if (dictionary == null)
                return ReturnCode.Error;

            // The number from InstanceHolder009.GetValue is passed along with the parsed list and
            // the feature name to decide membership.
            long value = InstanceHolder009.GetValue();

            if (DefaultProviderOneHundredNine.FeatureListHasValue(
                    dictionary, value, arguments[1], flags, false))
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: RequireFeatures
        public static ReturnCode RequireFeatures(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Works like haveFeatures, but a feature that is not found is an error. When the
            // feature is found, the result is the current features string combined with the
            // requested name.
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

            if (argumentCount < 1 || argumentCount > 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} ?value?\"",
                    "requireFeatures");

                return ReturnCode.Error;
            }

            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            Result objectResult = null;

            // The variable is read in both forms. With only the command name, its value is
            // returned without the null-to-empty step used below.
            code = interpreter.GetVariableValue(
                VariableFlags.None, "features",
                ref objectResult, ref result);

            if (code != ReturnCode.Ok)
                return code;

            if (argumentCount == 2)
            {
                // The null value is replaced with the empty string here for the same reason as in
                // HaveFeatures: GetFeatureList needs text.
                if (objectResult == null || objectResult.Value == null)
                    objectResult = String.Empty;

                string features = objectResult.ToString();

                IDictionary<long, string> dictionary = InstanceHolder197.GetFeatureList(
                    features, false, false, false,
                    ref result);

                if (dictionary == null)
                    return ReturnCode.Error;

                long value = InstanceHolder009.GetValue();

                // Unlike HaveFeatures, the flag argument is always false here, because this
                // command accepts no flags argument.
                if (DefaultProviderOneHundredNine.FeatureListHasValue(
                        dictionary, value, arguments[1],
                        false, false))
                {
                    // The two-element array holds the current list followed by the requested
                    // feature. TokenFifth.Concat joins them into the returned value.
                    string[] list = new string[2];

                    list[0] = features;
                    list[1] = arguments[1];

                    // The combined string is only placed in the result. The "features" variable is
                    // not written and Check is not called.
                    objectResult = TokenFifth.Concat(list);
                }
                else
                {
                    // The error names the requested feature through AnchorFirst.WrapOrNull, so a
                    // null name still yields a message.
                    result = "feature not licensed " +
                        AnchorFirst.WrapOrNull(arguments[1]);

                    return ReturnCode.Error;
                }
            }

            result = objectResult;

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: ForEachPolicyType
        public static ReturnCode ForEachPolicyType(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Runs a script once for each PolicyType value, optionally storing the value's name in
            // a named variable first. Errors are gathered into one list.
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

            // Exactly two arguments follow the name: the loop variable and the script body. Either
            // may be empty.
            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} variable script\"",
                    "forEachPolicyType");

                return ReturnCode.Error;
            }

            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            // The set of types comes from PolicyTypeTable. A null set is reported as an error
            // before the loop starts.
            IEnumerable<PolicyType> values = PolicyTypeTable.GetValues();

            if (values == null)
            {
                result = "could not get enumeration values";
                return ReturnCode.Error;
            }

            string variable = arguments[1];

            // An empty variable name becomes null, which makes the loop run the script without
            // setting any variable.
            if (String.IsNullOrEmpty(variable))
                variable = null;

            string script = arguments[2];

            // An empty script becomes null. Every iteration is then skipped, no variable is set,
            // and the command returns Ok.
            if (String.IsNullOrEmpty(script))
                script = null;

            ReturnCode exitCode = ReturnCode.Ok;
            // Errors stays null until the first failure, so a null list at the end means success.
            ResultList errors = null;
            // This flag records whether the variable was ever set, so the finally block unsets it
            // only when there is something to remove.
            bool unsetVariable = false;

            try
            {
                // The limit caps how many scripts run before the loop stops with an error.
                // Limits.Unlimited turns the check off.
                int limit = SharedHandlerSeventyTwo.GetLimit(interpreter);
                int count = 0;

                foreach (PolicyType policyType in values)
                {
                    if (script != null)
                    {
                        if (variable != null)
                        {
                            Result variableResult = null;

                            // The variable receives the name of each enum value as a string,
                            // overwriting the previous value.
                            code = interpreter.SetVariableValue(
                                VariableFlags.None,
                                variable, policyType.ToString(),
                                ref variableResult);

                            // A failed set records either the interpreter's message or a generic
                            // one. It then ends the loop without running the script.
                            if (code != ReturnCode.Ok)
                            {
                                if (errors == null)
                                    errors = new ResultList();

                                if (variableResult != null)
                                {
                                    errors.Add(variableResult);
                                    break;
                                }
                                else
                                {
                                    errors.Add(String.Format(
                                        "failed to set variable {0}",
                                        AnchorFirst.WrapOrNull(variable)));

                                    break;
                                }
                            }
                            else
                            {
                                // This is set after each successful set, so a later failure still
                                // leaves the variable to be unset.
                                unsetVariable = true;
                            }
                        }

                        Result scriptResult = null;

                        // Any code other than Ok, including Break or Continue, counts as a
                        // failure. It ends the loop and makes the command return Error.
                        code = interpreter.EvaluateScript(
                            script, ref scriptResult);

                        if (code != ReturnCode.Ok)
                        {
                            if (errors == null)
                                errors = new ResultList();

                            // When the script produced a result, the error list gets a line naming
                            // the type followed by that result. Otherwise it gets only the line
                            // naming the type.
                            if (scriptResult != null)
                            {
                                errors.Add(String.Format(
                                    "script failed for type {0}",
                                    AnchorFirst.WrapOrNull(
                                        policyType)));

                                errors.Add(scriptResult);
                                break;
                            }
                            else
                            {
                                errors.Add(String.Format(
                                    "failed to evaluate script for type {0}",
                                    AnchorFirst.WrapOrNull(
                                        policyType)));

                                break;
                            }
                        }

                        if (limit != Limits.Unlimited)
                        {
                            // The count grows after each successful script and is checked
                            // afterwards. With a limit of 2, three scripts run and the third makes
                            // count 3, which is more than 2 and stops the loop with an error.
                            if (++count > limit)
                            {
                                if (errors == null)
                                    errors = new ResultList();

                                errors.Add(String.Format(
                                    "too many active callbacks: {0}", limit));

                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                // This runs even if an exception escapes the loop, so the variable never outlives
                // the command once it has been set.
                if (unsetVariable)
                {
                    Result variableResult = null;

                    code = interpreter.UnsetVariable(
                        VariableFlags.None,
                        variable, ref variableResult);

                    // A failed unset adds its message to the same error list. An otherwise
                    // successful loop then still returns Error.
                    if (code != ReturnCode.Ok)
                    {
                        if (errors == null)
                            errors = new ResultList();

                        if (variableResult != null)
                        {
                            errors.Add(variableResult);
                        }
                        else
                        {
                            errors.Add(String.Format(
                                "failed to unset variable {0}",
                                AnchorFirst.WrapOrNull(variable)));
                        }
                    }
                }

                // All collected messages are returned together as one string. On success the ref
                // result is left as the caller passed it.
                if (errors != null)
                {
                    result = errors.ToString();
                    exitCode = ReturnCode.Error;
                }
                else
                {
                    exitCode = ReturnCode.Ok;
                }
            }

            return exitCode;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Callback Method: AddCertificates
        public static ReturnCode AddCertificates(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Lists subdirectories, either from the results of a script or by direct enumeration,
            // and returns them as a list.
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

            if (argumentCount < 1 || argumentCount > 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} ?options? ?script?\"",
                    "addCertificates");

                return ReturnCode.Error;
            }

            LicenseIdentifier scriptClientData =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (scriptClientData == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(
                scriptClientData, ref result);

            if (code != ReturnCode.Ok)
                return code;

            CultureInfo cultureInfo = scriptClientData.CultureInfo;

            SnippetFlags snippetFlags = SnippetFlags.None;
            LookupFlags lookupFlags = LookupFlags.Default;

            // The option flags are read from the arguments starting at index one, using the
            // license culture. Any failure returns Error, and GetSnippetAndLookupFlags supplies
            // the message.
            if (FileHashes.GetSnippetAndLookupFlags(
                    interpreter, arguments, cultureInfo,
                    1, true, ref snippetFlags, ref lookupFlags,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The last argument is treated as the script. A null or empty value selects the direct
            // enumeration branch below.
            string script = arguments[argumentCount - 1];
            IEnumerable<string> subDirectories = null;

            if (!String.IsNullOrEmpty(script))
            {
                ResultList errors = null;

                // Errors from EnumerateResults arrive as a list. On failure that list is flattened
                // into the result, or the result becomes null when there is no list.
                code = SharedHolder136.EnumerateResults(
                    interpreter, script, snippetFlags, lookupFlags,
                    ref subDirectories, ref errors);

                if (code != ReturnCode.Ok)
                {
                    result = (errors != null) ? errors.ToString() : null;
                    return code;
                }
            }
            else
            {
                // The fallback always adds SnippetFlags.AddNames to the parsed flags and passes
                // null and false as the second and third arguments.
                code = SharedHolder377.EnumerateSubDirectories(
                    interpreter, null, false,
                    snippetFlags | SnippetFlags.AddNames,
                    lookupFlags, ref subDirectories, ref result);

                if (code != ReturnCode.Ok)
                    return code;
            }

            // A null enumeration yields a null result and still returns Ok. Otherwise the names
            // are wrapped in a StringList.
            result = subDirectories != null
                ? new StringList(subDirectories) : null;

            return ReturnCode.Ok;
        }
        #endregion
    }
}
