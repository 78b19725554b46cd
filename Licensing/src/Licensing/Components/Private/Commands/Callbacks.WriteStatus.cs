/*
 * Builds a multi-line status report about the license identifier found in the command's client
 * data, then hands it to FileHashes.SetResult. Optional arguments give a StatusFlags value that
 * picks the sections, and an override file name that is added to every line. Sections are written
 * in a fixed order: one line for the current interpreter, then per-policy-type detail lines, then
 * one line per policy entry. The NoHeader flag changes where the per-policy values come from:
 * lookups made through the interpreter instead of the identifier's plugin and script loaders. Any
 * failing lookup, load or parse ends the call with Error, and lines already built are thrown away.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using App.Licensing;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Licensing.Components.Private.Commands
{
    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        #region Harpy.Basic-Only Command Callbacks
        /// <summary>
        /// Command callback. arguments[0] is never read, arguments[1] holds optional flags and
        /// arguments[2] an optional file name. On success the return code comes from
        /// FileHashes.SetResult. On every failure path Error is returned, and result holds a
        /// message set either here or by a callee.
        /// </summary>
        public static ReturnCode WriteStatus(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
            // These two checks come first because every later step uses the interpreter or the
            // argument list.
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

            int argumentsCount = arguments.Count;

            // Accepts one to three words. For example, a call with four words gets the wrong #
            // args message, while a call with only the command word runs with the default flags
            // and no file name.
            if (argumentsCount < 1 || argumentsCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "?flags? ?fileName?");

                return ReturnCode.Error;
            }

            // The license identifier is taken from the client data. Every line needs its fields,
            // so a missing identifier is reported as invalid client data rather than producing an
            // empty report.
            LicenseIdentifier licenseIdentifier =
                ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseIdentifier == null)
            {
                result = "invalid client data";
                return ReturnCode.Error;
            }

            // The identifier's culture is reused for the command's flag parse and for every
            // per-policy parse below.
            CultureInfo cultureInfo = licenseIdentifier.CultureInfo;

            // Starts from StatusFlags.Default. enumValue is shared by this parse and the four
            // per-policy parses further down.
            StatusFlags flags = StatusFlags.Default;
            object enumValue;

            // The flags word is the second argument, so it exists only when at least two words
            // were passed.
            if (argumentsCount >= 2)
            {
                string value = arguments[1];

                // An empty flags word is treated like an absent one, which leaves the defaults in
                // place.
                if (String.IsNullOrEmpty(value))
                    value = null;

                if (value != null)
                {
                    // The default flags are passed to the parser as text, together with the user's
                    // value. A null return means the text was rejected, and the call ends with
                    // Error using whatever the parser left in result.
                    enumValue = HingeEighth.TryParseFlags(
                        interpreter, typeof(StatusFlags), flags.ToString(),
                        value, cultureInfo, true, true, true, ref result);

                    if (enumValue == null)
                        return ReturnCode.Error;

                    flags = (StatusFlags)enumValue;
                }
            }

            // Stays null unless a non-empty third word is given. It fills the FileName slot of
            // every line, and String.Format renders a null argument as empty text.
            string moduleFileName = null;

            if (argumentsCount == 3)
            {
                string value = arguments[2];

                if (String.IsNullOrEmpty(value))
                    value = null;

                // For example, a file name of lib.dll becomes "Override File: lib.dll". The prefix
                // is added once here and appears unchanged in every line.
                if (value != null)
                    moduleFileName = String.Format(
                        "Override File: {0}", value);
            }

            // Captured once per call, so all lines written by one invocation show the same Count
            // value.
            long ticks = Timestamps.GetTicks();
            long count = ticks;

            // NoHeader is read once here. It decides both where interpreter and policy values come
            // from and whether the " (interpreter)" suffix follows TypeName or PolicyType.
            bool noHeader = AppDomainResolver.HasFlags(
                flags, StatusFlags.NoHeader, true);

            // Whichever section writes first creates the builder. If no section writes anything,
            // it is still null when it reaches FileHashes.SetResult.
            StringBuilder builder = null;

            // Current section: a single line describing the interpreter together with the license
            // identifier.
            if (AppDomainResolver.HasFlags(flags, StatusFlags.Current, true))
            {
                string interpreterId;

                // With NoHeader the id is read from the interpreterId variable; otherwise
                // Timestamps.GetText supplies it.
                if (noHeader)
                {
                    ReturnCode code;
                    Result localResult = null;

                    // localResult receives the variable's value and result receives any error
                    // text.
                    code = TokenEleventh.GetVariableValue(
                        interpreter, VariableFlags.None,
                        "interpreterId", ref localResult, ref result);

                    // Any code other than Ok is reported as plain Error, and result is left as the
                    // callee wrote it.
                    if (code != ReturnCode.Ok)
                        return ReturnCode.Error;

                    interpreterId = localResult;
                }
                else
                {
                    interpreterId = Timestamps.GetText();
                }

                if (builder == null) builder = StringBuilderFactory.Create();

                // Slot {3} holds the " (interpreter)" suffix when NoHeader is set and is empty
                // otherwise, so TypeName reads like "X (interpreter)" in that mode. Identity is
                // EasingCurve.GetText of the identifier, and Data is the identifier's data
                // formatted and then passed through FlintNinth.Display.
                builder.AppendFormat(
                    "Interpreter: {0}, FileName: {1}, TypeName: {2}{3}, " +
                    "InterpreterId: {4}, Author: {5}, Comment: {6}, " +
                    "Identity: {7}, Data: {8}, Count: {9}",
                    FlagConverter.FormatInterpreter(interpreter, true, true),
                    moduleFileName,
                    AnchorFirst.WrapOrNull(licenseIdentifier.TargetType),
                    noHeader ? " (interpreter)" : String.Empty,
                    AnchorFirst.WrapOrNull(interpreterId),
                    licenseIdentifier.Author, licenseIdentifier.Comment,
                    AnchorFirst.WrapOrNull(
                        EasingCurve.GetText(licenseIdentifier)),
                    FlintNinth.Display(
                        FlagConverter.Format(licenseIdentifier.Data, true)),
                    count);

                builder.AppendLine();
            }

            // Commands section: for each known policy type that is also set in flags, it gathers
            // the name, callback name, execution policy, script, path and network flags and key
            // files. It then writes one line per detail flag that is set.
            if (AppDomainResolver.HasFlags(flags, StatusFlags.Commands, true))
            {
                IEnumerable<PolicyType> policyTypes =
                    PolicyTypeTable.GetPolicyTypes();

                // A null list of policy types leaves this section empty without raising an error.
                if (policyTypes != null)
                {
                    foreach (PolicyType policyType in policyTypes)
                    {
                        // Each policy type is tested by casting it to StatusFlags, so a type is
                        // selectable only through the StatusFlags bit that shares its value.
                        if (AppDomainResolver.HasFlags(
                                flags, (StatusFlags)policyType, true))
                        {
                            string name = null;
                            string callbackName = null;

                            // These start as null. The plugin lookup in the else branch fills them
                            // through out parameters; in the NoHeader branch each is set only
                            // after its lookup, and for the enum values its parse, succeeds.
                            ExecutionPolicy? executionPolicy = null;
                            ScriptFlags? scriptFlags = null;
                            PathFlags? pathFlags = null;
                            NetworkFlags? networkFlags = null;

                            IEnumerable<IKeyFile> keyFiles;

                            // NoHeader branch: six properties are looked up by name through
                            // PolicyAccessor.Lookup on the interpreter, and a failed lookup ends
                            // the command. Name and CallbackName are kept as the returned text.
                            // The other four are text that must be parsed into their enum types.
                            if (noHeader)
                            {
                                ReturnCode code;
                                Result localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType, "Name",
                                    ref localResult, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                name = localResult;
                                // localResult is cleared before every lookup so that a value from
                                // the previous property is never passed into the next one.
                                localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType, "CallbackName",
                                    ref localResult, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                callbackName = localResult;
                                localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType,
                                    "ExecutionPolicy", ref localResult,
                                    ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                // Parsed with no base value, unlike the command's own flags
                                // earlier. A null return aborts with Error.
                                enumValue = HingeEighth.TryParseFlags(
                                    interpreter, typeof(ExecutionPolicy),
                                    null, localResult, cultureInfo,
                                    true, true, true, ref result);

                                if (enumValue == null)
                                    return ReturnCode.Error;

                                executionPolicy = (ExecutionPolicy)enumValue;
                                localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType, "ScriptFlags",
                                    ref localResult, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                // Uses the same parse-or-abort step as ExecutionPolicy, repeated
                                // for ScriptFlags, PathFlags and NetworkFlags.
                                enumValue = HingeEighth.TryParseFlags(
                                    interpreter, typeof(ScriptFlags),
                                    null, localResult, cultureInfo,
                                    true, true, true, ref result);

                                if (enumValue == null)
                                    return ReturnCode.Error;

                                scriptFlags = (ScriptFlags)enumValue;
                                localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType, "PathFlags",
                                    ref localResult, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                enumValue = HingeEighth.TryParseFlags(
                                    interpreter, typeof(PathFlags),
                                    null, localResult, cultureInfo,
                                    true, true, true, ref result);

                                if (enumValue == null)
                                    return ReturnCode.Error;

                                pathFlags = (PathFlags)enumValue;
                                localResult = null;

                                code = PolicyAccessor.Lookup(
                                    interpreter, policyType, "NetworkFlags",
                                    ref localResult, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                enumValue = HingeEighth.TryParseFlags(
                                    interpreter, typeof(NetworkFlags),
                                    null, localResult, cultureInfo,
                                    true, true, true, ref result);

                                if (enumValue == null)
                                    return ReturnCode.Error;

                                networkFlags = (NetworkFlags)enumValue;
                                // In this branch the key files are the identifier's own Items, not
                                // scripts loaded through a loader.
                                keyFiles = licenseIdentifier.Items;
                            }
                            else
                            {
                                // Otherwise all six values come from one call on the identifier's
                                // plugin, with the identifier's offline state passed along. This
                                // overload returns no code, so no failure is checked here.
                                PolicyAccessor.Lookup(
                                    OutlineRenderer.GetPlugin(
                                        licenseIdentifier),
                                    policyType, licenseIdentifier.IsOffline,
                                    out name, out callbackName,
                                    out executionPolicy,
                                    out scriptFlags, out pathFlags,
                                    out networkFlags);

                                IScriptLoader scriptLoader = null;

                                // The looked-up name and the policy type select a script loader. A
                                // failed search ends the command, but a successful search can
                                // still yield no loader.
                                ReturnCode code =
                                    BootstrapTypeTable.GetScriptLoader(
                                        interpreter, name, policyType,
                                        ref scriptLoader, ref result);

                                if (code != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                // keyFiles must be assigned before LoadScripts takes it by ref. It
                                // stays null when there is no loader, and the CallbackNames line
                                // then formats a null list.
                                keyFiles = null;

                                // Scripts are loaded only when a loader exists, and a failed load
                                // also aborts the command with Error.
                                if (scriptLoader != null)
                                {
                                    ReturnCode code2 =
                                        scriptLoader.LoadScripts(
                                            ref keyFiles, ref result);

                                    if (code2 != ReturnCode.Ok)
                                        return ReturnCode.Error;
                                }
                            }

                            // Each of the following blocks writes one line for the current policy
                            // type when its detail flag is set. All use the same eleven-slot
                            // layout; only the label and value in slot {5} differ. For example,
                            // with PluginName and ScriptFlags both set, two lines are written for
                            // each selected policy type, PluginName first.
                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.PluginName, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "PluginName: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(name),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            // The CallbackName line shows the callback name from the lookup above,
                            // wrapped the same way as the plugin name.
                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.CallbackName, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "CallbackName: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(callbackName),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            // The execution policy is passed to AnchorFirst.WrapOrNull still in
                            // its nullable form. The ScriptFlags, PathFlags and NetworkFlags lines
                            // below work the same way.
                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.ExecutionPolicy, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "ExecutionPolicy: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(executionPolicy),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.ScriptFlags, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "ScriptFlags: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(scriptFlags),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.PathFlags, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "PathFlags: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(pathFlags),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.NetworkFlags, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "NetworkFlags: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    AnchorFirst.WrapOrNull(networkFlags),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }

                            // CallbackNames differs from the other detail lines: slot {5} holds
                            // the key file list formatted by FlagConverter.Format, not a single
                            // wrapped value.
                            if (AppDomainResolver.HasFlags(
                                    flags, StatusFlags.CallbackNames, true))
                            {
                                if (builder == null)
                                    builder = StringBuilderFactory.Create();

                                builder.AppendFormat(
                                    "Interpreter: {0}, FileName: {1}, " +
                                    "TypeName: {2}, PolicyType: {3}{4}, " +
                                    "CallbackNames: {5}, Author: {6}, " +
                                    "Comment: {7}, Identity: {8}, " +
                                    "Data: {9}, Count: {10}",
                                    FlagConverter.FormatInterpreter(
                                        interpreter, true, true),
                                    moduleFileName,
                                    AnchorFirst.WrapOrNull(
                                        licenseIdentifier.TargetType),
                                    policyType,
                                    noHeader ? " (interpreter)" :
                                        String.Empty,
                                    FlagConverter.Format(keyFiles, true),
                                    licenseIdentifier.Author,
                                    licenseIdentifier.Comment,
                                    AnchorFirst.WrapOrNull(
                                        EasingCurve.GetText(
                                            licenseIdentifier)),
                                    FlintNinth.Display(FlagConverter.Format(
                                        licenseIdentifier.Data, true)),
                                    count);

                                builder.AppendLine();
                            }
                        }
                    }
                }
            }

            // Policies section: it asks ClientDataChecker for a policy table built from the
            // identifier's fields plus its culture, phase, expiry and offline state, then writes
            // one line per entry.
            if (AppDomainResolver.HasFlags(flags, StatusFlags.Policies, true))
            {
                ObjectDictionary policies = ClientDataChecker.GetPolicies(
                    interpreter, OutlineRenderer.GetPlugin(licenseIdentifier),
                    licenseIdentifier.TargetType, licenseIdentifier.Location,
                    licenseIdentifier.Vendor, licenseIdentifier.Author,
                    licenseIdentifier.Comment, licenseIdentifier.Data,
                    EasingCurve.GetText(licenseIdentifier),
                    licenseIdentifier.Items, licenseIdentifier.Header,
                    cultureInfo, licenseIdentifier.Phase,
                    licenseIdentifier.IsExpired, licenseIdentifier.IsOffline,
                    true, true);

                // A null table writes nothing for this section and is not treated as an error.
                if (policies != null)
                {
                    // The client data's identity is formatted once, so every policy line in this
                    // call carries the same prefix.
                    string hashCode = FlagConverter.Format(
                        ZenithSeventh.GetIdentity(clientData));

                    foreach (KeyValuePair<string, object> pair in policies)
                    {
                        if (builder == null)
                            builder = StringBuilderFactory.Create();

                        // Each entry becomes the displayed identity, a colon, the key, an equals
                        // sign and the wrapped value. For example, a key Timeout produces a line
                        // of the form identity:Timeout=value.
                        builder.AppendFormat(
                            "{0}{1}{2}{3}{4}",
                            FlintNinth.Display(hashCode), ':', pair.Key,
                            '=', AnchorFirst.WrapOrNull(pair.Value));

                        builder.AppendLine();
                    }
                }
            }

            // FileHashes.SetResult turns the collected builder, which may be null, into the
            // command result and returns the final code. No path above returns Ok directly.
            return FileHashes.SetResult(
                interpreter, clientData, builder, ref result);
        }
        #endregion
    }
}
