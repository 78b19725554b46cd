/*
 * Implements licensing-gated script commands that switch interpreter creation off or on, set a
 * license's offline flag, enable security on an interpreter and evaluate a script file. Every
 * callback starts with the same sequence: reject a null interpreter or argument list, check the
 * argument count, fetch the LicenseIdentifier from the client data and verify it, and only then
 * act. Parsing in each command uses that license's culture. The two creation toggles read and
 * write a shared pair of interpreter variables, so each sees what the other stored. Results go
 * back through the ref Result, and ReturnCode signals success.
 */
namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Globalization;
    using App.Licensing;
    using Eagle._Components.Public;
    using Eagle._Components.Public.Delegates;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    using Licensing.Components.Public;


    internal static partial class Callbacks
    {
        #region Licensing Support Commands

        /// <summary>
        /// Turns interpreter creation off by storing false in the shared value variable, but only
        /// when that variable is unset, empty or parses as true. If it already reads false, nothing
        /// is written and the stored text is returned. Example: with true stored and an argument of
        /// true, true is written to the argument variable, false to the value variable, and false
        /// is returned.
        /// </summary>
        public static ReturnCode DisableInterpreterCreation( /* LICENSING */
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Each guard leaves its message in result and returns Error before any variable is
            // read or written.
            if (interpreter == null)
            {
                result = _Failure.InvalidInterpreter();
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = _Failure.NullArgumentList();
                return ReturnCode.Error;
            }

            // Exactly two arguments are required. Only arguments[1] is read, as the optional
            // boolean to record in the argument variable.
            if (arguments.Count != 2)
            {
                result = _Failure.WrongNumberOfArguments();
                return ReturnCode.Error;
            }

            // A client data value with no license fails as not licensed. If Verify rejects the
            // license, whatever Verify left in result is what the caller gets.
            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = _Failure.NotLicensed();
                return ReturnCode.Error;
            }

            ReturnCode licensingResult =
                LicenseIdentifier.Verify(pluginData, ref result);

            if (licensingResult != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Both names join the same EngineControl parts and differ only in the last piece,
            // Value versus Argument. EnableInterpreterCreation builds them the same way, which is
            // how the two commands share state.
            string variableName = String.Concat(
                EngineControl.Name, EngineControl.LiteralCreateInstance,
                EngineControl.Value);

            string argumentVariableName = String.Concat(
                EngineControl.Name, EngineControl.LiteralCreateInstance,
                EngineControl.Argument);

            Result localResult = null;

            // A failure to read the variable is an error; it is not treated as unset.
            if (interpreter.GetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, variableName, ref localResult, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = pluginData.CultureInfo;

            bool? enabled = null;
            string value = localResult;

            // A null or empty stored value leaves enabled null, and the test below treats null
            // like true, so an unset variable counts as enabled here.
            if (!String.IsNullOrEmpty(value))
            {
                if (Value.GetNullableBoolean2(value, ValueFlags.AnyBoolean, cultureInfo, ref enabled, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            // This block is skipped when the variable already parses to false. In that case
            // arguments[1] is never parsed, so an invalid argument is only reported when a change
            // would happen.
            if (enabled == null || (bool)enabled)
            {
                bool? value2 = null;

                if (Value.GetNullableBoolean2(arguments[1], ValueFlags.AnyBoolean, cultureInfo, ref value2, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // When the argument parses to null, nothing is recorded and the argument variable
                // keeps its old value.
                if (value2 != null)
                {
                    localResult = (bool)value2;

                    if (interpreter.SetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, argumentVariableName, localResult.ToString(), null, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    /* IGNORED */
                    ClientDataChecker.Check(clientData, argumentVariableName);
                }

                //
                // NOTE: Save the new enabled value, tracking, and
                //       return it to the caller.
                //
                localResult = false;

                // localResult was just reassigned to false, so the value variable and the returned
                // result are false whatever arguments[1] held.
                if (interpreter.SetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, variableName, localResult.ToString(), null, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                /* IGNORED */
                ClientDataChecker.Check(clientData, variableName);
            }

            //
            // NOTE: When already disabled, this is just the current
            //       value.
            //
            result = localResult;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode EnableInterpreterCreation( /* LICENSING */
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Turns interpreter creation on, with the same steps as DisableInterpreterCreation but
            // the test inverted: true is written only when the shared value variable is unset,
            // empty or false. Otherwise the stored text is returned. Example: with false stored
            // and an argument of false, false goes to the argument variable, true to the value
            // variable, and true is returned.
            if (interpreter == null)
            {
                result = _Failure.InvalidInterpreter();
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = _Failure.NullArgumentList();
                return ReturnCode.Error;
            }

            if (arguments.Count != 2)
            {
                result = _Failure.WrongNumberOfArguments();
                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = _Failure.NotLicensed();
                return ReturnCode.Error;
            }

            ReturnCode licensingResult =
                LicenseIdentifier.Verify(pluginData, ref result);

            if (licensingResult != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string variableName = String.Concat(
                EngineControl.Name, EngineControl.LiteralCreateInstance,
                EngineControl.Value);

            string argumentVariableName = String.Concat(
                EngineControl.Name, EngineControl.LiteralCreateInstance,
                EngineControl.Argument);

            Result localResult = null;

            if (interpreter.GetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, variableName, ref localResult, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = pluginData.CultureInfo;

            bool? enabled = null;
            string value = localResult;

            if (!String.IsNullOrEmpty(value))
            {
                if (Value.GetNullableBoolean2(value, ValueFlags.AnyBoolean, cultureInfo, ref enabled, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            // Here null counts as not enabled, so on an unset variable the first call writes true.
            // In the disable command the same null counts as enabled.
            if (enabled == null || !((bool)enabled))
            {
                bool? value2 = null;

                if (Value.GetNullableBoolean2(arguments[1], ValueFlags.AnyBoolean, cultureInfo, ref value2, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                if (value2 != null)
                {
                    localResult = (bool)value2;

                    if (interpreter.SetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, argumentVariableName, localResult.ToString(), null, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    /* IGNORED */
                    ClientDataChecker.Check(clientData, argumentVariableName);
                }

                //
                // NOTE: Save the new enabled value, tracking, and
                //       return it to the caller.
                //
                localResult = true;

                if (interpreter.SetVariableValue(VariableFlags.AppDomainMask | VariableFlags.ErrorMask, variableName, localResult.ToString(), null, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                /* IGNORED */
                ClientDataChecker.Check(clientData, variableName);
            }

            //
            // NOTE: When already enabled, this is just the current
            //       value.
            //
            result = localResult;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode EnableLocalPolicy( /* LICENSING */
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Sets or reports the license's IsOffline flag from arguments[1]. Unlike the creation
            // toggles, it changes the LicenseIdentifier object rather than an interpreter
            // variable.
            if (interpreter == null)
            {
                result = _Failure.InvalidInterpreter();
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = _Failure.NullArgumentList();
                return ReturnCode.Error;
            }

            if (arguments.Count != 2)
            {
                result = _Failure.WrongNumberOfArguments();
                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = _Failure.NotLicensed();
                return ReturnCode.Error;
            }

            ReturnCode licensingResult =
                LicenseIdentifier.Verify(pluginData, ref result);

            if (licensingResult != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = pluginData.CultureInfo;

            bool? value = null;

            if (Value.GetNullableBoolean2(arguments[1],
                    ValueFlags.AnyBoolean, cultureInfo,
                    ref value, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // A null parse leaves IsOffline unchanged, so the call only reports it. The reported
            // value is read back after any assignment.
            if (value != null) pluginData.IsOffline = (bool)value;
            result = pluginData.IsOffline;

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode EnableSecurity( /* LICENSING */
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Accepts one or two arguments. The optional second is a flag list parsed into
            // EnableSecurityFlags. The flags then drive the checks in order: license phase,
            // default-candidate restriction, trust decision, and whether VerifyTrusted runs.
            if (interpreter == null)
            {
                result = _Failure.InvalidInterpreter();
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = _Failure.NullArgumentList();
                return ReturnCode.Error;
            }

            if ((arguments.Count < 1) || (arguments.Count > 2))
            {
                result = _Failure.WrongNumberOfArguments();
                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = _Failure.NotLicensed();
                return ReturnCode.Error;
            }

            ReturnCode licensingResult =
                LicenseIdentifier.Verify(pluginData, ref result);

            if (licensingResult != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = pluginData.CultureInfo;
            EnableSecurityFlags enableSecurityFlags = EnableSecurityFlags.None;

            string argument;
            object value;

            if (arguments.Count == 2)
            {
                argument = arguments[1];

                // An empty string is treated as omitted, so the flags stay None and no parse is
                // attempted.
                if (String.IsNullOrEmpty(argument))
                {
                    argument = null;
                }

                if (argument != null)
                {
                    // The current flag text, None, is passed along with the argument. Any returned
                    // object that is not an EnableSecurityFlags value counts as a failed parse,
                    // with the reason left in result.
                    value = HingeEighth.TryParseFlags(
                        interpreter, typeof(EnableSecurityFlags),
                        enableSecurityFlags.ToString(),
                        argument, cultureInfo, false, false, false,
                        ref result);

                    if (!(value is EnableSecurityFlags))
                    {
                        return ReturnCode.Error;
                    }

                    enableSecurityFlags = (EnableSecurityFlags)value;
                }
            }

            // Asking for Trusted is refused while the license's Phase still has the CheckLicense
            // bit set.
            if (AppDomainResolver.HasFlags(enableSecurityFlags,
                    EnableSecurityFlags.Trusted, true))
            {
                if (AppDomainResolver.HasFlags(pluginData.Phase,
                        ConfigurationPhase.CheckLicense, true))
                {
                    result = _Failure.CheckLicense();
                    return ReturnCode.Error;
                }
            }

            // candidate is whatever OutlineRenderer.GetMaybe returns for this license, and it is
            // passed unchanged to each later check.
            IPluginData candidate = OutlineRenderer.GetMaybe(pluginData);

            bool isDefault;

            if (BootstrapTypeTable.IsDefault(interpreter, candidate))
            {
                isDefault = true;
            }
            else
            {
                isDefault = false;
            }

            // With NoDefault set, a candidate that BootstrapTypeTable reports as default is
            // rejected.
            if (isDefault)
            {
                if (AppDomainResolver.HasFlags(enableSecurityFlags,
                        EnableSecurityFlags.NoDefault, true))
                {
                    result = _Failure.CheckDefault();
                    return ReturnCode.Error;
                }
            }

            // oldTrusted is the prior trust state and may be null. CheckIsTrusted combines it with
            // the flags and isDefault to set the new trusted value, or fails with a message in
            // result.
            bool? oldTrusted = FileHashes.GetTrusted(
                interpreter, candidate, enableSecurityFlags);

            bool trusted = false;

            if (FileHashes.CheckIsTrusted(enableSecurityFlags,
                    isDefault, oldTrusted, ref trusted,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            bool alreadySecured = false;

            // AlreadySecured matters only when the outcome is not trusted; in that case
            // VerifyTrusted below is skipped.
            if (!trusted)
            {
                if (AppDomainResolver.HasFlags(enableSecurityFlags,
                        EnableSecurityFlags.AlreadySecured, true))
                {
                    alreadySecured = true;
                }
            }

            // The members, verify and time-limit choices are all worked out from the flags before
            // VerifyTrusted, which takes them together with oldTrusted.
            bool members = AppDomainResolver.HasFlags(
                enableSecurityFlags, EnableSecurityFlags.Members, true);

            bool verify = FileHashes.Verify(candidate, enableSecurityFlags);
            bool timeLimits = FileHashes.TimeLimits(candidate, enableSecurityFlags);

            if (!alreadySecured)
            {
                if (PolicyTypeTable.VerifyTrusted(
                        interpreter, candidate, oldTrusted,
                        members, verify, timeLimits,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            bool clear = false;
            int? savedTimeout = null;

            // For a default candidate, clear is set. When the outcome is also trusted, the current
            // timeout is read so GetValue can include it; a failed read aborts the command.
            if (BootstrapTypeTable.IsDefault(interpreter, candidate))
            {
                clear = true;

                if (trusted)
                {
                    if (FileHashes.GetTimeout(interpreter, candidate,
                            cultureInfo, ref savedTimeout,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // GetValue builds the result from the collected state. Once execution reaches here,
            // the command returns Ok.
            result = FileHashes.GetValue(
                interpreter, isDefault, alreadySecured,
                oldTrusted, clear, savedTimeout);

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode EvaluateFile( /* LICENSING */
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Takes a file name at arguments[1] and an optional EvaluateCommandFlags list at
            // arguments[2], parsed the same way as in EnableSecurity. After the license checks it
            // picks one of three evaluation paths from the flags. Paths reads and signature-checks
            // the file, then runs the script text. Safe uses EvaluateTrustedFile. With neither
            // flag, the interpreter evaluates the file directly. Paths takes precedence when both
            // are set.
            if (interpreter == null)
            {
                result = _Failure.InvalidInterpreter();
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = _Failure.NullArgumentList();
                return ReturnCode.Error;
            }

            if ((arguments.Count < 2) || (arguments.Count > 3))
            {
                result = _Failure.WrongNumberOfArguments();
                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = _Failure.NotLicensed();
                return ReturnCode.Error;
            }

            ReturnCode licensingResult =
                LicenseIdentifier.Verify(pluginData, ref result);

            if (licensingResult != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = pluginData.CultureInfo;
            EvaluateCommandFlags evaluateCommandFlags = EvaluateCommandFlags.None;

            string argument;
            object value;

            if (arguments.Count == 3)
            {
                argument = arguments[2];

                if (String.IsNullOrEmpty(argument))
                {
                    argument = null;
                }

                if (argument != null)
                {
                    value = HingeEighth.TryParseFlags(
                        interpreter, typeof(EvaluateCommandFlags),
                        evaluateCommandFlags.ToString(),
                        argument, cultureInfo, false, false, false,
                        ref result);

                    if (!(value is EvaluateCommandFlags))
                    {
                        return ReturnCode.Error;
                    }

                    evaluateCommandFlags = (EvaluateCommandFlags)value;
                }
            }

            string name = arguments[1];
            IPluginData candidate = OutlineRenderer.GetMaybe(pluginData);

            // A non-default candidate is denied unless AllowNonDefault is set. In that case the
            // denial text is only traced at SelfSecurityWarning priority and evaluation continues.
            if (!BootstrapTypeTable.IsDefault(interpreter, candidate))
            {
                Result error = _Failure.VerifyTrust(ExecutionPolicy.Denied);

                if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                        EvaluateCommandFlags.AllowNonDefault, true))
                {
                    //
                    // NOTE: Trace the detailed error message that we
                    //       would normally return to the caller.
                    //
                    TraceWriter.DebugTrace(String.Format(
                        "EvaluateFile: name = {0}, evaluateCommandFlags = {1}, " +
                        "licensingFlags = {2}, candidate = {3}, error = {4}",
                        AnchorFirst.WrapOrNull(name),
                        AnchorFirst.WrapOrNull(evaluateCommandFlags),
                        FlagConverter.LicensingFlags(interpreter, false, false),
                        AnchorFirst.WrapOrNull(candidate),
                        AnchorFirst.WrapOrNull(error)), typeof(Callbacks).Name,
                        TracePriority.SelfSecurityWarning, 0);
                }
                else
                {
                    result = error;
                    return ReturnCode.Error;
                }
            }

            // The timeout comes from the license's Level. When Level is null, the resolver's
            // timeout for a null timeout type is used instead. The value is only used by ReadFile
            // on the Paths branch.
            int? timeout = pluginData.Level;

            if (timeout == null)
            {
                TimeoutType? timeoutType = null;

                timeout = AppDomainResolver.GetTimeout(interpreter, timeoutType);
            }

            // trustFlags stays None for both trusted-evaluation calls below.
            TrustFlags trustFlags = TrustFlags.None;

            Result localResult = null;
            ReturnCode code;

            // Light is refused before any file is read, whatever other flags are set.
            if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                    EvaluateCommandFlags.Light, true))
            {
                result = _Failure.EvaluateFileLight();
                return ReturnCode.Error;
            }

            if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                    EvaluateCommandFlags.Paths, true))
            {
                byte[] bytes = null;

                // ReadFile returns a bool rather than a ReturnCode; false means its message is
                // already in result.
                if (!FlagConverter.ReadFile(
                        interpreter, pluginData.TextEncoding,
                        FlagConverter.GetFileName(name), timeout,
                        pluginData.IsLocked, ref bytes, ref result))
                {
                    return ReturnCode.Error;
                }

                string script = null;
                byte[] signatureBytes = null;
                IKeyFile keyFile = null;

                // VerifyFile checks the read bytes against the license and fills in the script
                // text, signature bytes and key file. Only script and keyFile are used after this
                // call.
                if (SandboxLocator.VerifyFile(
                        interpreter, pluginData, name, bytes,
                        pluginData.Level, pluginData.IsLocked, false,
                        ref script, ref signatureBytes, ref keyFile,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                string entityName = EngineControl.EntityName;

                // When EngineControl supplies an entity name, the key file must cover it as a
                // Script entity. With a null name, the check is skipped.
                if (entityName != null)
                {
                    if (SandboxLocator.CheckEntity(keyFile, entityName,
                            EntityType.Script, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }

                // Close selects the trusted-script evaluation with trustFlags None; otherwise the
                // verified text is evaluated as an ordinary script. Both calls also receive the
                // file name.
                if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                        EvaluateCommandFlags.Close, true))
                {
                    localResult = null;

                    code = SharedHandlerThirtyTwo.EvaluateTrustedScript(
                        interpreter, name, script, trustFlags,
                        ref localResult);
                }
                else
                {
                    localResult = null;

                    code = SharedHandlerOneHundredThirtyThree.EvaluateScript(
                        interpreter, name, script, ref localResult);
                }
            }
            else if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                    EvaluateCommandFlags.Safe, true))
            {
                localResult = null;

                code = SharedHolder209.EvaluateTrustedFile(
                    interpreter, pluginData.TextEncoding, name, trustFlags,
                    ref localResult);
            }
            else
            {
                localResult = null;

                code = interpreter.EvaluateFile(name, ref localResult);
            }

            // With WrapReturn, result becomes a list built from the evaluation code and its
            // result, and the command returns Error. Otherwise the evaluation's own code and
            // result pass straight through.
            if (AppDomainResolver.HasFlags(evaluateCommandFlags,
                    EvaluateCommandFlags.WrapReturn, true))
            {
                result = StringList.MakeList(code, localResult);

                return ReturnCode.Error;
            }
            else
            {
                result = localResult;
                return code;
            }
        }

        #endregion
    }
}
