/*
 * Command callbacks for an Eagle interpreter, all with the same shape: interpreter, client data,
 * argument list and a ref result in, a ReturnCode out. Each one first rejects a null interpreter
 * or argument list and a wrong argument count. It then recovers a LicenseIdentifier from the
 * client data and verifies it before doing any work, so a bad license stops every command the same
 * way. The work itself covers evaluating a script read from a file stream, which may first be
 * decrypted and checked as a signed document. It also covers adding license variables to the
 * interpreter, reading or replacing per-policy duration and version-range variables, and parsing a
 * rule set against the license. Failures leave their message in result and return Error; state
 * passes between commands only through interpreter variables and the license object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using App.Licensing;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Public;

namespace Licensing.Components.Private.Commands
{
    internal static partial class Callbacks
    {
        #region EvaluateStream Command Callback
        /// <summary>
        /// Accepts five or six words. Argument 4 names the file and argument 5 can name an assembly
        /// to open it through. Only with exactly six words does argument 2 supply the flags. After
        /// the interactive-only check, the flags pick one of the evaluation paths. The callback
        /// normally returns the script's own code and result. With CodeAndResult it returns Ok and
        /// a list holding both instead.
        /// </summary>
        public static ReturnCode EvaluateStream(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                         )
        {
            // Both guards run before anything reads the arguments or the license, so later steps
            // can dereference them without checks.
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // With only five words, the defaults below stay in force: the current assembly and
            // EvaluateCommandFlags.None.
            if ((argumentCount < 5) || (argumentCount > 6))
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError("EVALSTREAM", "?-interpreter <name>? -flags <flags> -stream <name> ?handle|text|file?");
                return ReturnCode.Error;
            }

            // The license comes from the client data the command was registered with. If it is
            // missing, or if Verify fails, nothing else runs and Verify's message stays in result.
            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The initial stream value is always overwritten by the file opened below. The
            // assembly defaults to the currently running one.
            Stream stream = StreamHolder.Stream;
            Assembly assembly = AppDomainOps.GetCurrentAssembly();
            string name;
            CultureInfo cultureInfo;
            EvaluateCommandFlags flags = EvaluateCommandFlags.None;

            // Only a sixth word can select another assembly. An empty name is replaced by
            // StringHolder.Text, and only a non-null name is loaded, matching on the assembly's
            // full name.
            if (argumentCount >= 6)
            {
                name = arguments.GetString(5);

                if ((name == null) || String.IsNullOrEmpty(name))
                    name = StringHolder.Text;

                if (name != null)
                {
                    assembly = LicenseOps.LoadInterpreterAssembly(
                        interpreter, null, MatchMode.FullName,
                        name, false, null, ref result);

                    // A load failure shows up as the AssemblyHolder.Assembly value. Its error text
                    // is already in result from LoadInterpreterAssembly.
                    if (assembly == AssemblyHolder.Assembly)
                        return ReturnCode.Error;
                }
            }

            // The license's culture governs every parse that follows, both flags and file
            // handling.
            cultureInfo = license.CultureInfo;

            // Flags are parsed from argument 2 only when there are exactly six words. The current
            // flags string ("None") is passed as the starting value for the parse.
            if (argumentCount == 6)
            {
                string literal = arguments.GetString(2);

                if (String.IsNullOrEmpty(literal))
                    literal = StringHolder.Text;

                if (literal != null)
                {
                    object enumValue = InternalExtractFlags(
                        interpreter, typeof(EvaluateCommandFlags),
                        flags.ToString(), literal, cultureInfo,
                        false, false, false, ref result);

                    // A null unwrapped value means the flag text did not parse. Result already
                    // holds the parser's message.
                    if (ReferenceOps.GetValue(enumValue) == null)
                        return ReturnCode.Error;

                    flags = ValueOps.GetEnumValue<EvaluateCommandFlags>(
                        enumValue);
                }
            }

            // The file is opened for reading through the chosen assembly. A null stream ends the
            // command with the open call's error in result.
            string fileName = arguments.GetString(4);
            stream = FileOps.OpenForReadWithAssembly(assembly, fileName, ref result);

            if (stream == null)
                return ReturnCode.Error;

            // Plugin data is looked up from the license object, not from the command's client
            // data. It feeds the interactive-only check.
            IPluginData pluginData = Engine.GetInverseClientData<IPluginData>(
                license);

            // Evaluation continues only when InteractiveOnly returns true. Otherwise the command
            // fails with an Interactive execution-policy error, which is traced first when the
            // Trace flag is set.
            if (!CommandOps.InteractiveOnly(interpreter, pluginData))
            {
                // The error is built before tracing so that the traced text and the returned
                // result are the same object.
                Result localResult = null;

                localResult = ResultOps.Error(Error.GetExecutionPolicy(
                    ExecutionPolicy.Interactive));

                if (EnumOps.IsSet(flags, EvaluateCommandFlags.Trace, false))
                {
                    TraceOps.DebugTrace(String.Format(
                        "EvaluateStream: fileName = {0}, " +
                        "flags = {1}, executionContext = {2}, " +
                        "pluginData = {3}, result = {4}",
                        SharedStringOps.QuoteTcl(fileName),
                        SharedStringOps.QuoteTcl(flags),
                        SharedStringOps.QuoteBuilderTcl(
                            FormatOps.InterpreterExecutionContext(
                                interpreter)), SharedStringOps.QuoteTcl(
                                FormatOps.ObjectPluginData(pluginData)),
                        SharedStringOps.QuoteTcl(localResult)), typeof(Callbacks).Name,
                        TracePriority.LicenseDebug);
                }

                result = localResult;
                return ReturnCode.Error;
            }

            // trustFlags stays None on every evaluation path below.
            TrustFlags trustFlags = TrustFlags.None;
            Result evaluateResult;
            ReturnCode code;

            // Flags are tested in the order NoLicense, Decrypt, Text, and the first one set wins.
            // So Decrypt together with Text decrypts and never uses the Text path. With none of
            // the three set, the file is evaluated straight from the stream.
            if (EnumOps.IsSet(
                    flags, EvaluateCommandFlags.NoLicense, false))
            {
                result = ResultOps.Error("no license to validate");
                return ReturnCode.Error;
            }
            else if (EnumOps.IsSet(
                    flags, EvaluateCommandFlags.Decrypt, false))
            {
                // The key is derived from the assembly, the license's text encoding and the file
                // name. A false return leaves the reason in result.
                byte[] key = ByteArrayHolder.Bytes;

                if (!RandomOps.GetEncryptionKey(
                        assembly, license.TextEncoding, fileName, ref key,
                        ref result))
                {
                    return ReturnCode.Error;
                }

                string clearText = StringHolder.Text;
                byte[] hashValue = ByteArrayHolder.Bytes;
                IKeyFile keyFile = RecordHolder.Record;

                // Reads and decrypts the stream using the key, the license level and its lock
                // state. The call fills clearText, hashValue and keyFile; a non-Ok return ends the
                // command before anything is evaluated.
                if (LicenseOps.DecryptDocument(
                        interpreter, license, fileName, stream, key,
                        license.Level, license.IsLocked,
                        ref clearText, ref hashValue,
                        ref keyFile, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // The decrypted text is evaluated only if its key file validates as a signed
                // Script entity. A validation failure returns its error without evaluation.
                if (LicenseOps.ValidateSignedDocument(
                        keyFile, "placeholder", EntityType.Script,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // Trusted selects Evaluate on the clear text, passing trustFlags (None). Without
                // it, the clear text goes through EvaluateFile under the file name.
                if (EnumOps.IsSet(
                        flags, EvaluateCommandFlags.Trusted, false))
                {
                    evaluateResult = ResultHolder.Result;

                    code = InterpreterOps.Evaluate(
                        interpreter, fileName, clearText,
                        trustFlags, ref evaluateResult);
                }
                else
                {
                    evaluateResult = ResultHolder.Result;

                    code = InterpreterOps.EvaluateFile(
                        interpreter, fileName, clearText,
                        ref evaluateResult);
                }
            }
            else if (EnumOps.IsSet(
                    flags, EvaluateCommandFlags.Text, false))
            {
                // The using block disposes the reader once evaluation returns, including when it
                // throws.
                using (StreamReader streamReader = StreamOps.OpenForRead(
                        stream))
                {
                    evaluateResult = ResultHolder.Result;

                    code = InterpreterOps.Evaluate(
                        interpreter, fileName, streamReader,
                        trustFlags, ref evaluateResult);
                }
            }
            else
            {
                using (StreamReader streamReader = StreamOps.OpenForRead(
                        stream))
                {
                    evaluateResult = ResultHolder.Result;

                    code = InterpreterOps.EvaluateFile(
                        interpreter, fileName, streamReader,
                        ref evaluateResult);
                }
            }

            // With CodeAndResult, script failures become data. The command returns Ok and a
            // two-element list: the evaluation code first, then its result.
            if (EnumOps.IsSet(
                    flags, EvaluateCommandFlags.CodeAndResult, false))
            {
                result = StringList.MakeList(code, evaluateResult);
                return ReturnCode.Ok;
            }

            // Without CodeAndResult, the evaluation's code and result pass through unchanged.
            result = evaluateResult;
            return code;
        }
        #endregion

        #region ApplyContextVariables Command Callback
        /// <summary>
        /// Accepts three or four words and adds license-derived variables to the interpreter. With
        /// four words, argument 1 is passed as text. Otherwise the license's own culture is passed.
        /// The result is the number of variables reported through count.
        /// </summary>
        public static ReturnCode ApplyContextVariables(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                             )
        {
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError(
                    "APPLYCONTEXT", "?-interpreter <name>? <file> " +
                    "-context|-restore");

                return ReturnCode.Error;
            }

            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(
                clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            int count = 0;

            // Example: if argument 1 is empty and StringHolder.Text is null, nothing is added.
            // Count stays 0 and the command returns Ok with "0".
            if (argumentCount == 4)
            {
                string text = arguments.GetString(1);

                if ((text == null) || String.IsNullOrEmpty(text))
                    text = StringHolder.Text;

                if (text != null)
                {
                    // Expiry and offline state come from the license at call time, so repeating
                    // the command reflects any change in them.
                    if (LicenseOps.AddLicenseInterpreterVariables(
                            interpreter,
                            Engine.GetInverseClientData<IPluginData>(license),
                            license, text,
                            license.IsExpired, license.IsOffline,
                            false, false, ref count,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }
            else if (LicenseOps.AddLicenseInterpreterVariables(
                    interpreter,
                    Engine.GetInverseClientData<IPluginData>(license),
                    license, license.CultureInfo,
                    license.IsExpired, license.IsOffline,
                    false, false, ref count, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Count is returned as text on success. Any failure returned earlier, with the message
            // from AddLicenseInterpreterVariables.
            result = ConversionOps.ToString(count);
            return ReturnCode.Ok;
        }
        #endregion

        #region BreakOutNow Command Callback
        /// <summary>
        /// Accepts one or two words. After the license verifies, it returns Ok with argument 1 as
        /// the result when given, or a null result when not.
        /// </summary>
        public static ReturnCode BreakOutNow(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                   )
        {
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 1) || (argumentCount > 2))
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError("BREAKOUT", "?-interpreter <name>? ?<exitCode>?");
                return ReturnCode.Error;
            }

            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The optional word is returned as given, without being parsed as a number.
            if (argumentCount == 2)
                result = arguments[1];
            else
                result = null;

            return ReturnCode.Ok;
        }
        #endregion

        #region ChangeDuration Command Callback
        /// <summary>
        /// Reads, and optionally replaces, the duration variable for one policy type. Argument 1 is
        /// parsed as PolicyType flags, and the variable name is built from that type. The old value
        /// must parse as a time span even when a new one is being set. The result is the new
        /// duration, or the old one when only querying.
        /// </summary>
        public static ReturnCode ChangeDuration(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                      )
        {
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 2) || (argumentCount > 3))
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError(
                    "CHANGEDURATION", "?-interpreter <name>? <varName> ?duration?");

                return ReturnCode.Error;
            }

            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(
                clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(license, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = license.CultureInfo;
            // The word called varName in the usage text is parsed here as PolicyType flags. A
            // parse failure leaves its message in result.
            object value = InternalExtractFlags(
                interpreter, typeof(PolicyType), null,
                arguments.GetString(1), cultureInfo,
                false, false, false, ref result);

            if (ReferenceOps.GetValue(value) == null)
                return ReturnCode.Error;

            PolicyType type = TypeOps.GetPolicyType(value);
            Result errorResult = ResultHolder.Result;
            // The name is built from the policy type in the Duration format. ChangeVersionRange
            // uses the same type with the Version format, so the two commands touch separate
            // variables.
            string name = VariableOps.BuildName(
                type, VariableNameFormat.Duration);

            // The variable's value arrives in errorResult, while any failure message goes to
            // result. A non-Ok return ends the command.
            if (interpreter.GetVariableValue(VariableFlags.None,
                    name, ref errorResult, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string oldValue = errorResult;

            TimeSpan? oldDuration = null;

            // An empty stored value counts as no duration. Any other value must parse as a time
            // span, or the command fails before a new value is considered.
            if (String.IsNullOrEmpty(oldValue))
            {
                oldDuration = null;
            }
            else if (ValueOps.GetTimeSpan(oldValue,
                    ValueFlags.AnyTimeSpanNoVariables, cultureInfo,
                    ref oldDuration, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // In set mode, a duration that parses with a value is stored as its success string. A
            // parse without a value unsets the variable and clears errorResult to
            // ResultHolder.Result.
            if (argumentCount == 3)
            {
                TimeSpan? newDuration = null;

                if (ValueOps.GetTimeSpan(arguments.GetString(2),
                        ValueFlags.AnyTimeSpanNoVariables, cultureInfo,
                        ref newDuration, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                if (newDuration.HasValue)
                {
                    errorResult = ResultOps.Success(newDuration.Value);

                    if (interpreter.SetVariableValue(VariableFlags.None,
                            name, errorResult.ToString(), null,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
                else
                {
                    if (interpreter.UnsetVariable(VariableFlags.None,
                            name, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    errorResult = ResultHolder.Result;
                }

                // Runs only after a successful set or unset, with the name of the changed
                // variable.
                ClientDataChecker.Check(clientData, name);
            }
            else
            {
                // In query mode the stored duration is echoed back. When there was none, the
                // result is ResultHolder.Result.
                if (oldDuration.HasValue)
                    errorResult = ResultOps.Success(oldDuration.Value);
                else
                    errorResult = ResultHolder.Result;
            }

            result = errorResult;
            return ReturnCode.Ok;
        }
        #endregion

        #region ChangeVersionRange Command Callback
        /// <summary>
        /// Works like ChangeDuration for the policy type's version-range variable. Values are
        /// parsed as pairs of versions, and a null pair means no range. It returns the new range's
        /// text when setting and the stored range's text when querying.
        /// </summary>
        public static ReturnCode ChangeVersionRange(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                          )
        {
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 2) || (argumentCount > 3))
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError(
                    "CHANGEVERSIONRANGE", "?-interpreter <name>? " +
                    "<varName> ?versionRange?");

                return ReturnCode.Error;
            }

            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(
                clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(license, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = license.CultureInfo;
            object value = InternalExtractFlags(
                interpreter, typeof(PolicyType), null,
                arguments.GetString(1), cultureInfo,
                false, false, false, ref result);

            if (ReferenceOps.GetValue(value) == null)
                return ReturnCode.Error;

            PolicyType type = TypeOps.GetPolicyType(value);
            Result errorResult = ResultHolder.Result;
            string name = VariableOps.BuildName(
                type, VariableNameFormat.Version);

            if (interpreter.GetVariableValue(VariableFlags.None,
                    name, ref errorResult, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string oldValue = errorResult;

            // oldPair starts as VersionPairHolder.VersionPair and keeps that value when the
            // variable is empty.
            Pair<Version> oldPair = VersionPairHolder.VersionPair;

            // A stored value that does not parse as a version pair fails the command, even in set
            // mode.
            if (String.IsNullOrEmpty(oldValue))
                oldPair = VersionPairHolder.VersionPair;
            else if (VersionOps.TryParsePair(
                    oldValue, cultureInfo,
                    ref oldPair, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            if (argumentCount == 3)
            {
                Pair<Version> newPair = VersionPairHolder.VersionPair;

                if (VersionOps.TryParsePair(arguments.GetString(2),
                        cultureInfo, ref newPair, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // A null parsed pair unsets the variable and returns a null result. Otherwise the
                // pair's text is both stored and returned.
                string newValue = (newPair != null) ?
                    newPair.ToString() : null;

                errorResult = newValue;

                if (newPair != null)
                {
                    if (interpreter.SetVariableValue(VariableFlags.None,
                            name, newValue, null,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
                else if (interpreter.UnsetVariable(VariableFlags.None,
                        name, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // Runs after every successful set or unset.
                ClientDataChecker.Check(clientData, name);
            }
            else
            {
                // Query mode returns the stored pair's text, or null when the pair is null.
                errorResult = (oldPair != null) ?
                    oldPair.ToString() : null;
            }

            result = errorResult;
            return ReturnCode.Ok;
        }
        #endregion

        #region ConfigureRuleSet Command Callback
        /// <summary>
        /// Needs exactly two words. Argument 1 is parsed twice: once as RuleSetType flags and once
        /// as the rule-set dictionary, read with that type. The parsed rules are configured from an
        /// empty rule set, with some entries marked unsupported. Then they are handed to the
        /// license, and the resulting set's text is returned.
        /// </summary>
        public static ReturnCode ConfigureRuleSet(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
                                        )
        {
            if (interpreter == null)
            {
                result = Engine.NullInterpreterError;
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = Engine.NullArgumentsError;
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 2)
            {
                result = Engine.ExpectedCommandWithOptionsInvalidError(
                    "CONFIGURERULESET", "?-interpreter <name>? <rules>");

                return ReturnCode.Error;
            }

            LicenseIdentifier license = Engine.GetInverseClientData<LicenseIdentifier>(
                clientData);

            if (license == null)
            {
                result = Engine.NoObjectFromClientDataError(null, "ILicense");
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = license.CultureInfo;
            // PerEntity stays the type when the argument is empty and StringHolder.Text is null.
            RuleSetType type = RuleSetType.PerEntity;
            string text = arguments.GetString(1);

            if (String.IsNullOrEmpty(text))
                text = StringHolder.Text;

            object enumValue;

            if (text != null)
            {
                // Flag parse failure returns with the parser's message already in result.
                enumValue = InternalExtractFlags(
                    interpreter, typeof(RuleSetType), null, text,
                    cultureInfo, false, false, false, ref result);

                if (ReferenceOps.GetValue(enumValue) == null)
                    return ReturnCode.Error;

                type = ValueOps.GetEnumValue<RuleSetType>(enumValue);
            }

            // The dictionary is parsed from the raw argument 1, not from the possibly replaced
            // text above.
            RuleSetDictionary ruleSetDictionary = RuleSetOps.ParseDictionary(
                arguments.GetString(1), cultureInfo, type, false,
                false, ref result);

            if (ruleSetDictionary == null)
                return ReturnCode.Error;

            // The unsupported list is passed into ConfigureFromDictionary below. An AppDomain
            // entry, tagged with the header's hex identity, is added when the license has a header
            // and the type lacks ClientData. A PluginData entry is added whenever the type has
            // PluginData.
            StringList unsupported = new StringList();
            IKeyFile header = license.Header;

            if (header != null)
            {
                if (!EnumOps.HasFlags(type, RuleSetType.ClientData, false))
                {
                    unsupported.Add(String.Format(
                        "AppDomain 0x{0}",
                        FormatOps.Identity(KeyFileOps.GetIdentity(
                            header), false)));
                }
            }

            if (EnumOps.HasFlags(type, RuleSetType.PluginData, false))
            {
                unsupported.Add(String.Format(
                    "PluginData {0}", typeof(LicensingPluginData).Name));
            }

            // Configuration starts from the empty rule set with exact name matching. Count begins
            // as Count.Invalid and is filled in by the call; a null set means failure, with the
            // reason in result.
            IRuleSet ruleSet = RuleSetOps.Empty;
            int count = Count.Invalid;
            ruleSet = RuleSetOps.ConfigureFromDictionary(
                ruleSetDictionary, interpreter, ruleSet, MatchMode.Exact,
                unsupported, false, false, false, ref count, ref result);

            if (ruleSet == null)
                return ReturnCode.Error;

            // The license receives the configured set, and the set it gives back is what gets
            // reported. If that set is null, the result is StringHolder.Text and the command still
            // returns Ok.
            ruleSet = license.GetRuleSet(ruleSet);
            result = (ruleSet != null) ?
                ruleSet.ToString() : StringHolder.Text;

            return ReturnCode.Ok;
        }
        #endregion
    }
}
