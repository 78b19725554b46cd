/*
 * Implements four script-command callbacks for a licensing layer on an Eagle interpreter, and each
 * one starts the same way. It rejects a null interpreter or argument list, checks the argument
 * count against that command's limits, fetches the LicenseIdentifier attached to the client data,
 * verifies it, and then parses values with the license's culture. SkipLicense and StorageType read
 * global variables, can overwrite them from arguments, and report the resulting values. Snippet
 * sends its work to evaluate, execute, parse or subst handlers. SwapCommands swaps runtime options
 * through a named command and removes that command afterwards unless Persist is requested. Each
 * failure sets the result to a message and returns ReturnCode.Error.
 */
using System;
using System.Globalization;
using System.Runtime.Versioning;
using App.Licensing;
using Eagle._Attributes;
using Eagle._Containers.Public;
using Eagle._Components.Public;
using Eagle._Components.Public.Delegates;
using Eagle._Interfaces.Public;
using Eagle._Tests;

namespace Licensing.Components
{
    namespace Private
    {
        namespace Commands
        {
            #region Script Callbacks
            internal static partial class Callbacks
            {
                #region Public Callbacks
                /// <summary>
                /// Reads the global skip-license and license-type variables, can overwrite each
                /// from an argument, and returns a list whose first element is the skip value and
                /// whose second is the license type. With the minimum argument count the call only
                /// reads. Reaching SkipLicenseEnabledArgumentCount also writes the skip flag, and
                /// exactly SkipLicenseMaximumArgumentCount also writes the type. For each element,
                /// a value just written takes the place of the value read.
                /// </summary>
                public static ReturnCode SkipLicense(
                    Interpreter interpreter,
                    IClientData clientData,
                    ArgumentList arguments,
                    ref Result result
                    )
                {
                    //
                    // NOTE: Has a result.
                    //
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

                    // Both bounds are checked before any license or variable work. The usage
                    // message uses arguments[0], the command name as it was invoked.
                    if (argumentCount < SkipLicenseMinimumArgumentCount ||
                        argumentCount > SkipLicenseMaximumArgumentCount)
                    {
                        result = String.Format(
                            "wrong # args: should be \"{0} variableName ?value?\"",
                            arguments[0]);

                        return ReturnCode.Error;
                    }

                    // The license comes from the client data, not from the interpreter. With no
                    // license the command fails before it reads or writes any variable.
                    LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

                    if (license == null)
                    {
                        result = "no license is associated with this interpreter";
                        return ReturnCode.Error;
                    }

                    // On failure, Verify is expected to leave its message in result, so the method
                    // returns Error without replacing that text.
                    if (LicenseIdentifier.Verify(license,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    Result previousValue = null;

                    // The variable name is built from the license array and its skip field, and it
                    // is read through the global-only flags. If this read fails, the command stops
                    // with the lookup's error.
                    if (interpreter.GetVariableValue(
                            VariableFlags.GlobalOnlyMask,
                            Variable.GlobalVariableName(Vars.Core.License,
                                Vars.Fields.SkipLicense),
                            ref previousValue, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    CultureInfo cultureInfo = license.CultureInfo;

                    bool? newValue;

                    // An empty or null stored value means "unset" and becomes a null bool, not
                    // false. It is then reported as the null object instead of a boolean.
                    if (String.IsNullOrEmpty(previousValue))
                    {
                        newValue = null;
                    }
                    else
                    {
                        newValue = null;

                        // AnyBoolean lets any boolean spelling the Value parser recognizes
                        // through; the parse uses the license culture. A stored value that is not
                        // a boolean fails the whole command, even when the caller only meant to
                        // set the value.
                        if (Value.GetBoolean2(
                                previousValue, ValueFlags.AnyBoolean,
                                cultureInfo, ref newValue,
                                ref result) != ReturnCode.Ok)
                        {
                            return ReturnCode.Error;
                        }
                    }

                    // The same holder is reused for the license-type read. Clearing it first means
                    // a failed or empty read cannot leave the skip value where the type is
                    // expected.
                    previousValue = null;

                    if (interpreter.GetVariableValue(
                            VariableFlags.GlobalOnlyMask,
                            Variable.GlobalVariableName(Vars.Core.License,
                                Vars.Fields.LicenseType),
                            ref previousValue, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    object enumValue;
                    LicenseType? licenseType;

                    if (String.IsNullOrEmpty(previousValue))
                    {
                        licenseType = null;
                    }
                    else
                    {
                        // Passing null as the old value parses the stored text on its own. A
                        // result that is not a LicenseType, including null, counts as failure, and
                        // TryParseFlags has already put the message in result.
                        enumValue = EnumOps.TryParseFlags(
                            interpreter, typeof(LicenseType), null,
                            previousValue, cultureInfo, false, false, false,
                            ref result);

                        if (!(enumValue is LicenseType))
                        {
                            return ReturnCode.Error;
                        }

                        licenseType = (LicenseType)enumValue;
                    }

                    // The reply is built in a fixed order. The skip element is added first, then
                    // the type element, so callers can rely on its position.
                    StringList newContent = new StringList();
                    bool? oldValue = null;

                    // Only when the optional value argument is present is it parsed and written
                    // back. Otherwise the value read from the variable is reported unchanged.
                    if (argumentCount >= SkipLicenseEnabledArgumentCount)
                    {
                        oldValue = null;

                        if (Value.GetBoolean2(
                                arguments[SkipLicenseEnabledArgumentIndex],
                                ValueFlags.AnyBoolean, cultureInfo,
                                ref oldValue, ref result) != ReturnCode.Ok)
                        {
                            return ReturnCode.Error;
                        }

                        // A parsed bool is turned into a Result for storage. If the parse gives no
                        // value, null is written, so the variable is left empty and later reads
                        // report it as unset.
                        previousValue = oldValue.HasValue ?
                            (Result)oldValue.Value : null;

                        if (interpreter.SetVariableValue(
                                VariableFlags.GlobalOnlyMask,
                                Variable.GlobalVariableName(Vars.Core.License,
                                    Vars.Fields.SkipLicense),
                                previousValue, null,
                                ref result) != ReturnCode.Ok)
                        {
                            return ReturnCode.Error;
                        }

                        // Called with the same global name right after a successful write.
                        // StorageType and the type write below follow the same pattern.
                        ClientDataChecker.Check(clientData, 
                            Variable.GlobalVariableName(Vars.Core.License,
                                Vars.Fields.SkipLicense));

                        // Reports the value just written, not the value that was in the variable
                        // before.
                        newContent.Add(oldValue.HasValue ?
                            (Result)oldValue.Value : null);
                    }
                    else
                    {
                        newContent.Add(newValue.HasValue ?
                            (Result)newValue.Value : null);
                    }

                    // The type argument is only considered at the maximum count. An empty argument
                    // skips parsing and is written to the variable as it stands.
                    if (argumentCount == SkipLicenseMaximumArgumentCount)
                    {
                        Result licenseTypeValue =
                            arguments[SkipLicenseTypeArgumentIndex];

                        if (!String.IsNullOrEmpty(licenseTypeValue))
                        {
                            // The current type, as its enum name, is passed as the starting value
                            // to TryParseFlags. The argument is then parsed against the existing
                            // type rather than from nothing.
                            string oldLicenseType = licenseType.HasValue ?
                                licenseType.ToString() : null;

                            enumValue = EnumOps.TryParseFlags(
                                interpreter, typeof(LicenseType),
                                oldLicenseType, licenseTypeValue, cultureInfo,
                                false, false, false, ref result);

                            if (!(enumValue is LicenseType))
                            {
                                return ReturnCode.Error;
                            }

                            licenseType = (LicenseType)enumValue;
                            // Stores the canonical enum name instead of the caller's raw text, so
                            // a later read parses back to the same value.
                            licenseTypeValue = licenseType.ToString();
                        }

                        if (interpreter.SetVariableValue(
                                VariableFlags.GlobalOnlyMask,
                                Variable.GlobalVariableName(Vars.Core.License,
                                    Vars.Fields.LicenseType),
                                licenseTypeValue, null,
                                ref result) != ReturnCode.Ok)
                        {
                            return ReturnCode.Error;
                        }

                        ClientDataChecker.Check(clientData, 
                            Variable.GlobalVariableName(Vars.Core.License,
                                Vars.Fields.LicenseType));

                        newContent.Add(licenseTypeValue);
                    }
                    else
                    {
                        // When no type is being set, the value read (possibly null) is passed
                        // through FormatOps.WrapOrNullObject before it is added as the second
                        // element.
                        newContent.Add(FormatOps.WrapOrNullObject(
                            licenseType));
                    }

                    // Example: one extra argument "yes" with a stored type writes the skip flag,
                    // and the reply holds the parsed true value followed by the unchanged stored
                    // type.
                    result = newContent;
                    return ReturnCode.Ok;
                }

                /// <summary>
                /// Resolves a snippet sub-command (evaluate, execute, parse or subst) and hands its
                /// arguments to LicenseOps or the interpreter. Each branch repeats the same
                /// pattern: check its own count bounds, parse snippet and lookup flags starting at
                /// SnippetBaseArgumentIndex, then call the worker.
                /// </summary>
                public static ReturnCode Snippet(
                    Interpreter interpreter,
                    IClientData clientData,
                    ArgumentList arguments,
                    ref Result result
                    )
                {
                    //
                    // NOTE: Has a result.
                    //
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

                    // Only a lower bound is checked here. Each sub-command checks its own upper
                    // and lower bounds after dispatch.
                    if (argumentCount < SnippetMinimumArgumentCount)
                    {
                        result = String.Format(
                            "wrong # args: should be \"{0} subCommand ?void ...?\"",
                            arguments[0]);

                        return ReturnCode.Error;
                    }

                    LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

                    if (license == null)
                    {
                        result = "no license is associated with this interpreter";
                        return ReturnCode.Error;
                    }

                    if (LicenseIdentifier.Verify(license,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    // A fresh dictionary is built on each call. The values are null because only
                    // the sub-command names are used for the mapping.
                    EnsembleDictionary subCommands = new EnsembleDictionary();

                    subCommands.Add(SnippetSubCommand.Evaluate, null);
                    subCommands.Add(SnippetSubCommand.Execute, null);
                    subCommands.Add(SnippetSubCommand.Parse, null);
                    subCommands.Add(SnippetSubCommand.Subst, null);

                    // The sub-command is the last argument the minimum count requires. For
                    // example, a minimum of 2 reads index 1, the word right after the command
                    // name.
                    string subCommand = arguments.GetStringFromIndex(
                        SnippetMinimumArgumentCount - 1);

                    // subCommand is passed by reference and holds the mapped name afterward, so
                    // the switch below compares against the canonical constants. An unmatched name
                    // fails here with the lookup's message.
                    if (interpreter.GetEnsembleMappingOrError(
                            subCommands, null, true, null,
                            ref subCommand, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    CultureInfo cultureInfo = license.CultureInfo;

                    // Both flag sets start empty. Within the chosen branch,
                    // GetSnippetAndLookupFlags fills them from the arguments.
                    SnippetFlags snippetFlags = SnippetFlags.None;
                    LookupFlags lookupFlags = LookupFlags.None;

                    switch (subCommand)
                    {
                        // Evaluates snippet text. The result is a variable name, not the output of
                        // the evaluation.
                        case SnippetSubCommand.Evaluate:
                            {
                                if (argumentCount < SnippetEvaluateMinimumArgumentCount ||
                                    argumentCount > SnippetEvaluateMaximumArgumentCount)
                                {
                                    result = String.Format(
                                        "wrong # args: should be \"{0} subCommand ?void ...?\"",
                                        arguments[0]);

                                    return ReturnCode.Error;
                                }

                                //
                                // NOTE: First, attempt to get a set of flags
                                //       and a lookup context from the arguments.
                                //
                                if (FileHashes.GetSnippetAndLookupFlags(
                                        interpreter, arguments, cultureInfo,
                                        SnippetBaseArgumentIndex,
                                        false, ref snippetFlags,
                                        ref lookupFlags,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                string retVariableName = null;

                                // The return-variable argument is only read at the maximum count.
                                // An empty name is turned into null so it counts the same as no
                                // name.
                                if (argumentCount == SnippetEvaluateMaximumArgumentCount)
                                {
                                    retVariableName =
                                        arguments.GetStringFromIndex(
                                            SnippetEvaluateReturnVariableIndex);

                                    if (String.IsNullOrEmpty(retVariableName))
                                    {
                                        retVariableName = null;
                                    }
                                }

                                string text = arguments.GetStringFromIndex(
                                    SnippetEvaluateTextArgumentIndex);

                                // retVariableName is passed by reference and EvaluateSnippet may
                                // set or change it. The updated name is what the caller receives.
                                if (LicenseOps.EvaluateSnippet(
                                        interpreter, text, snippetFlags,
                                        lookupFlags, ref retVariableName,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                // Overwrites whatever EvaluateSnippet put in result with the
                                // variable name, which may be null.
                                result = retVariableName;
                                return ReturnCode.Ok;
                            }
                        // Reads no text argument. The reply is the count LicenseOps.CountSnippets
                        // reports for the parsed flags.
                        case SnippetSubCommand.Execute:
                            {
                                if (argumentCount < SnippetExecuteMinimumArgumentCount ||
                                    argumentCount > SnippetExecuteMaximumArgumentCount)
                                {
                                    result = String.Format(
                                        "wrong # args: should be \"{0} subCommand ?void ...?\"",
                                        arguments[0]);

                                    return ReturnCode.Error;
                                }

                                //
                                // NOTE: First, attempt to get a set of flags
                                //       and a lookup context from the arguments.
                                //
                                if (FileHashes.GetSnippetAndLookupFlags(
                                        interpreter, arguments, cultureInfo,
                                        SnippetBaseArgumentIndex,
                                        false, ref snippetFlags,
                                        ref lookupFlags,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                // Starts at Count.Invalid, so if the callee succeeds without
                                // setting it, the caller receives that value.
                                int countValue = Count.Invalid;

                                if (LicenseOps.CountSnippets(
                                        interpreter, snippetFlags,
                                        lookupFlags, ref countValue,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                result = countValue;
                                return ReturnCode.Ok;
                            }
                        // Parses the text into an ISnippet and returns its contents as a list of
                        // string pairs built from ToList.
                        case SnippetSubCommand.Parse:
                            {
                                if (argumentCount < SnippetParseMinimumArgumentCount ||
                                    argumentCount > SnippetParseMaximumArgumentCount)
                                {
                                    result = String.Format(
                                        "wrong # args: should be \"{0} subCommand ?void ...?\"",
                                        arguments[0]);

                                    return ReturnCode.Error;
                                }

                                //
                                // NOTE: First, attempt to get a set of flags
                                //       and a lookup context from the arguments.
                                //
                                if (FileHashes.GetSnippetAndLookupFlags(
                                        interpreter, arguments, cultureInfo,
                                        SnippetBaseArgumentIndex,
                                        false, ref snippetFlags,
                                        ref lookupFlags,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                string text = arguments.GetStringFromIndex(
                                    SnippetParseTextArgumentIndex);

                                ISnippet snippet = null;

                                if (LicenseOps.ParseSnippet(
                                        interpreter, text, snippetFlags,
                                        lookupFlags, ref snippet,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                // A null snippet is rejected even when ParseSnippet returned Ok,
                                // because ToList would otherwise be called on null.
                                if (snippet == null)
                                {
                                    result = "invalid snippet";
                                    return ReturnCode.Error;
                                }

                                result = new StringPairList(snippet.ToList());
                                return ReturnCode.Ok;
                            }
                        // The return code and result of SubstituteLicense are passed straight to
                        // the caller, so nothing more is done after it.
                        case SnippetSubCommand.Subst:
                            {
                                if (argumentCount < SnippetSubstMinimumArgumentCount ||
                                    argumentCount > SnippetSubstMaximumArgumentCount)
                                {
                                    result = String.Format(
                                        "wrong # args: should be \"{0} subCommand ?void ...?\"",
                                        arguments[0]);

                                    return ReturnCode.Error;
                                }

                                //
                                // NOTE: First, attempt to get a set of flags
                                //       and a lookup context from the arguments.
                                //
                                if (FileHashes.GetSnippetAndLookupFlags(
                                        interpreter, arguments, cultureInfo,
                                        SnippetBaseArgumentIndex,
                                        false, ref snippetFlags,
                                        ref lookupFlags,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }

                                string text = arguments.GetStringFromIndex(
                                    SnippetSubstTextArgumentIndex);

                                return interpreter.SubstituteLicense(
                                    text, snippetFlags, lookupFlags,
                                    ref result);
                            }
                        // Only reached if the mapped name is none of the four constants. The
                        // general usage message is reused.
                        default:
                            {
                                result = String.Format(
                                    "wrong # args: should be \"{0} subCommand ?void ...?\"",
                                    arguments[0]);

                                return ReturnCode.Error;
                            }
                    }
                }

                /// <summary>
                /// Reads the global storage-type option, normalizes it to its enum name, can
                /// replace it from an argument, and returns the resulting string. It uses
                /// EnumOps.TryParse rather than TryParseFlags, so the stored text is handled as a
                /// plain enum value.
                /// </summary>
                public static ReturnCode StorageType(
                    Interpreter interpreter,
                    IClientData clientData,
                    ArgumentList arguments,
                    ref Result result
                    )
                {
                    //
                    // NOTE: Has a result.
                    //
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

                    if (argumentCount < StorageTypeMinimumArgumentCount ||
                        argumentCount > StorageTypeMaximumArgumentCount)
                    {
                        result = String.Format(
                            "wrong # args: should be \"{0} variableName ?value?\"",
                            arguments[0]);

                        return ReturnCode.Error;
                    }

                    LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

                    if (license == null)
                    {
                        result = "no license is associated with this interpreter";
                        return ReturnCode.Error;
                    }

                    if (LicenseIdentifier.Verify(license,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    Result previousValue = null;

                    if (interpreter.GetVariableValue(
                            VariableFlags.GlobalOnlyMask,
                            Vars.Options.StorageType,
                            ref previousValue, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    object enumValue;
                    Public.StorageType? storageType;

                    // An empty or null stored value is left as it is and returned unchanged when
                    // no new value is given.
                    if (String.IsNullOrEmpty(previousValue))
                    {
                        storageType = null;
                    }
                    else
                    {
                        // A stored value that does not parse to Public.StorageType fails the
                        // command, even when the caller is about to overwrite it.
                        enumValue = EnumOps.TryParse(
                            typeof(Public.StorageType), previousValue,
                            false, false, ref result);

                        if (!(enumValue is Public.StorageType))
                        {
                            return ReturnCode.Error;
                        }

                        storageType = (Public.StorageType)enumValue;
                        // Replaces the stored text with the enum name, so the reply is canonical.
                        // For example, text that parses to a member is reported as that member's
                        // declared name.
                        previousValue = storageType.ToString();
                    }

                    if (argumentCount == StorageTypeMaximumArgumentCount)
                    {
                        // At the maximum count the argument replaces the value read. An empty
                        // argument is not parsed and is written as it stands.
                        previousValue = arguments[StorageTypeEnableArgumentIndex];

                        if (!String.IsNullOrEmpty(previousValue))
                        {
                            enumValue = EnumOps.TryParse(
                                typeof(Public.StorageType), previousValue,
                                false, false, ref result);

                            if (!(enumValue is Public.StorageType))
                            {
                                return ReturnCode.Error;
                            }

                            storageType = (Public.StorageType)enumValue;
                            previousValue = storageType.ToString();
                        }

                        if (interpreter.SetVariableValue(
                                VariableFlags.GlobalOnlyMask,
                                Vars.Options.StorageType,
                                previousValue, null,
                                ref result) != ReturnCode.Ok)
                        {
                            return ReturnCode.Error;
                        }

                        ClientDataChecker.Check(clientData, Vars.Options.StorageType);
                    }

                    // The reply is whichever string was written, or the normalized value that was
                    // read.
                    result = previousValue;
                    return ReturnCode.Ok;
                }

                /// <summary>
                /// Swaps runtime options through a named command. It parses optional swap flags,
                /// checks that the command name matches the Characters.GenericName pattern, looks
                /// the command up, requires it to be a runtime option command, and calls
                /// LicenseOps.SwapRuntimeOptions. Unless Persist is set, the command is removed
                /// afterward whatever the outcome.
                /// </summary>
                public static ReturnCode SwapCommands(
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

                    int argumentCount = arguments.Count;

                    if (argumentCount < SwapCommandsMinimumArgumentCount ||
                        argumentCount > SwapCommandsMaximumArgumentCount)
                    {
                        // The usage message names Characters.GenericName instead of arguments[0],
                        // because the expected command name is fixed by that pattern.
                        result = String.Format(
                            "wrong # args: should be \"{0} ?flags ...? commandName\"",
                            Characters.GenericName);

                        return ReturnCode.Error;
                    }

                    LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

                    if (license == null)
                    {
                        result = "no license is associated with this interpreter";
                        return ReturnCode.Error;
                    }

                    ReturnCode code;

                    if (LicenseIdentifier.Verify(license,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    CultureInfo cultureInfo = license.CultureInfo;
                    SwapFlags swapFlags = SwapFlags.Default;
                    string flagsValue;
                    object enumValue;

                    // The flags argument is optional. An empty string is treated as absent, which
                    // leaves SwapFlags.Default in place.
                    if (argumentCount >= SwapCommandsFlagsArgumentCount)
                    {
                        flagsValue = arguments.GetStringFromIndex(
                            SwapCommandsFlagsArgumentIndex);

                        if (String.IsNullOrEmpty(flagsValue))
                        {
                            flagsValue = null;
                        }

                        if (flagsValue != null)
                        {
                            // Parsing starts from the text of SwapFlags.Default, so the argument
                            // is applied against the default set instead of replacing it from
                            // scratch.
                            enumValue = EnumOps.TryParseFlags(
                                interpreter, typeof(SwapFlags),
                                swapFlags.ToString(), flagsValue,
                                cultureInfo, false, false, false,
                                ref result);

                            if (!(enumValue is SwapFlags))
                            {
                                return ReturnCode.Error;
                            }

                            swapFlags = (SwapFlags)enumValue;
                        }
                    }

                    string commandName = arguments.GetStringFromIndex(
                        SwapCommandsNameArgumentIndex);

                    // The name is matched with StringOps.Match against Characters.GenericName.
                    // Note the format places the command name ({1}) before the pattern ({0}).
                    if (!StringOps.Match(
                            commandName, Characters.GenericName))
                    {
                        result = String.Format(
                            "{1} does not match command names {0}",
                            Characters.GenericName, commandName);

                        return ReturnCode.Error;
                    }

                    long token = 0;
                    ICommand command = null;

                    // Looks the command up with LookupFlags.UnsafeUnimportable. A lookup failure
                    // ends the call before the try block, so no cleanup runs for a command that
                    // was not found.
                    if (interpreter.GetCommand(
                            commandName, LookupFlags.UnsafeUnimportable,
                            ref token, ref command,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    // Only commands that IsTargetRuntimeOption accepts go on to the swap and the
                    // removal in the finally block.
                    if (!IsTargetRuntimeOption(command))
                    {
                        result = "command is not a runtime option command";
                        return ReturnCode.Error;
                    }

                    // The try/finally makes sure the removal step runs whether the swap succeeds,
                    // fails or throws.
                    try
                    {
                        StringList messages = new StringList();
                        Result error = null;

                        // On success the collected messages become the result. On failure the
                        // separate error value is returned and any messages are dropped.
                        if (LicenseOps.SwapRuntimeOptions(
                                interpreter, swapFlags,
                                ref messages, ref error) == ReturnCode.Ok)
                        {
                            result = messages;
                            return ReturnCode.Ok;
                        }

                        result = error;
                        return ReturnCode.Error;
                    }
                    finally
                    {
                        // HasFlags with true needs every flag asked for, here just Persist.
                        // Without it, the command is removed once the swap is done.
                        if (!FlagOps.HasFlags(
                                swapFlags, SwapFlags.Persist, true))
                        {
                            // If removal fails, the runtime option command is created again from
                            // the same command, license and client data.
                            if (CommandOps.RemoveCommands(
                                    interpreter, commandName) != ReturnCode.Ok)
                            {
                                Result error = null;

                                // The return value has already been decided by this point, so a
                                // failure here cannot change it. It is only reported through
                                // DebugOps.Complain, and code is used for nothing else.
                                if ((code = interpreter.CreateRuntimeOption(
                                        command, license, clientData,
                                        ref error)) != ReturnCode.Ok)
                                {
                                    DebugOps.Complain(interpreter, code, error);
                                }
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
        }
    }
}
