/*
 * Script command callbacks that read, and optionally change, per-policy settings, plus one that
 * configures packages. Each follows the same path: check the interpreter and argument count, get
 * the license identifier from the client data, verify it, then use its culture for every argument
 * match. The two flags commands keep their value in an interpreter variable named from a prefix
 * and the policy type derived from the first argument. Given an extra argument, they set or unset
 * that variable and then clear the policy cache under the same name. ChangePolicyProperty does the
 * same through PolicyAccessor for one named property, and ConfigurePackages turns optional flags
 * into a package database and hands it to Packaging.
 */
namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using Eagle._Components.Private;
    using Eagle._Components.Public;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    using App.Licensing;

    internal static partial class Callbacks
    {
        /// <summary>
        /// Script entry point for a policy's network flags. With only a policy id or URI it reports
        /// the stored flags. With one more argument it replaces or removes them and reports the
        /// outcome. Every failure returns Error and leaves the message in result. Once the variable
        /// has been written or unset, the remaining steps cannot fail, so the command always
        /// returns Ok from that point.
        /// </summary>
        public static ReturnCode ChangeNetworkFlags(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // Holds the parsed flags only while they are turned back into canonical text; null
            // stands for no stored value.
            NetworkFlags? networkFlags = null;

            // Both inputs are checked before anything is dereferenced; a failure here returns its
            // message without touching any variable.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid arguments";
                return ReturnCode.Error;
            }

            // The count includes arguments[0], which is never read here. A call with only a policy
            // id therefore has a count of 2 and only reads, while a count of 3 also writes.
            int argumentCount = arguments.Count;

            if (argumentCount < 2 || argumentCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"policyIdOrUri {0}\"",
                    "?networkFlagsNew?");

                return ReturnCode.Error;
            }

            // Without a license identifier from the client data there is no culture to parse with
            // and nothing to verify, so the command stops before reading any variable.
            LicenseIdentifier packageManager = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (packageManager == null)
            {
                result = "package management not available";
                return ReturnCode.Error;
            }

            // Verify is handed result by reference; on failure this method returns Error without
            // writing result again, so whatever Verify left there is what the caller sees.
            ReturnCode localCode = LicenseIdentifier.Verify(
                packageManager, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            // This culture is passed to every MatchArgument call below: the id, the stored text
            // and the new text.
            CultureInfo cultureInfo = packageManager.CultureInfo;

            // The id or URI is matched as a plain object with no current value. A null return ends
            // the command, with result left as MatchArgument set it.
            object policyIdOrUri = ScriptOps.MatchArgument(
                interpreter, typeof(object), null,
                arguments[1], cultureInfo, false, false,
                true, ref result);

            if (policyIdOrUri == null)
                return ReturnCode.Error;

            // Only the policy type, not the raw id, feeds into the variable name. Different ids
            // that map to the same type therefore share one stored value.
            PolicyType policyType = LicensingOps.GetPolicyType(
                policyIdOrUri);

            // policyValue starts as ResultHolder.Result and is the slot GetVariableValue fills in
            // below.
            Result policyValue = ResultHolder.Result;
            string policyName;

            // The variable name is the prefix, an underscore and the text of the policy type. A
            // type whose text is Foo gives networkFlags_Foo.
            policyName = String.Format(
                "{0}_{1}", "networkFlags", policyType);

            localCode = interpreter.GetVariableValue(
                VariableFlags.DefinedOnlyNoErrorMask, policyName,
                ref policyValue, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            // Stored text that is null or empty means no flags are set, and the value is left as
            // read. Any other text must parse as NetworkFlags. It is then rewritten from the
            // parsed enum, so the reported text uses the enum's own formatting rather than
            // whatever was stored.
            string policyText = (string)policyValue;

            if (String.IsNullOrEmpty(policyText))
            {
                networkFlags = null;
            }
            else
            {
                object flagsValue = ScriptOps.MatchArgument(
                    interpreter, typeof(NetworkFlags), null,
                    (string)policyValue, cultureInfo, false, false,
                    true, ref result);

                // The is test also fails on null, so both a failed match and a value of another
                // type end the command with Error.
                if (!(flagsValue is NetworkFlags))
                    return ReturnCode.Error;

                networkFlags = (NetworkFlags)flagsValue;

                policyValue = networkFlags.ToString();
            }

            // Only a third argument changes state; without it control skips straight to reporting
            // the value read above.
            if (argumentCount == 3)
            {
                string text = arguments[2];

                // An empty third argument is swapped for StringHolder.Text. If that leaves text
                // null, the variable is unset rather than set.
                if (String.IsNullOrEmpty(text))
                    text = StringHolder.Text;

                if (text != null)
                {
                    // This match receives the current canonical text as its third argument, where
                    // the first parse passed null, and the new text is matched with it.
                    object flagsValue = ScriptOps.MatchArgument(
                        interpreter, typeof(NetworkFlags),
                        (string)policyValue, text, cultureInfo, false,
                        false, true, ref result);

                    if (!(flagsValue is NetworkFlags))
                        return ReturnCode.Error;

                    networkFlags = (NetworkFlags)flagsValue;
                    policyValue = networkFlags.ToString();

                    // The variable stores the canonical text of the parsed flags, not the raw
                    // argument. Later reads therefore parse text the enum itself produced.
                    localCode = interpreter.SetVariableValue(
                        VariableFlags.None, policyName,
                        (string)policyValue, null, ref result);

                    if (localCode != ReturnCode.Ok)
                        return ReturnCode.Error;
                }
                else if (interpreter.UnsetVariable(
                        VariableFlags.ApplicationMask, policyName,
                        ref result) != ReturnCode.Ok)
                {
                    // A failed unset returns Error before the cache is cleared, so a cache entry
                    // is only dropped after the variable has really changed.
                    return ReturnCode.Error;
                }
                else
                {
                    // This path is reached only when text is null, so the command reports null
                    // after a successful unset.
                    policyValue = text;
                }

                //
                // NOTE: Clear the policy cache now.
                //
                bool complete = LicensingOps.ClearCache(
                    clientData, policyName);
            }

            // result is the canonical flags text after a read or set, the stored text as-is when
            // it was empty, or null after an unset.
            result = policyValue;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ChangePathFlags(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // Path-flags twin of ChangeNetworkFlags: the steps are identical, but values parse as
            // PathFlags and live in a variable with the pathFlags prefix. The two commands
            // therefore never read or change each other's setting.
            PathFlags? pathFlags = null;

            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid arguments";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // As above, the count includes arguments[0]: 2 reads and 3 writes.
            if (argumentCount < 2 || argumentCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"policyIdOrUri {0}\"",
                    "?pathFlagsNew?");

                return ReturnCode.Error;
            }

            LicenseIdentifier packageManager = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (packageManager == null)
            {
                result = "package management not available";
                return ReturnCode.Error;
            }

            // On failure, the message Verify placed in result is returned unchanged.
            ReturnCode localCode = LicenseIdentifier.Verify(
                packageManager, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = packageManager.CultureInfo;

            object policyIdOrUri = ScriptOps.MatchArgument(
                interpreter, typeof(object), null,
                arguments[1], cultureInfo, false, false,
                true, ref result);

            if (policyIdOrUri == null)
                return ReturnCode.Error;

            // As with network flags, ids that give the same policy type share the one variable.
            PolicyType policyType = LicensingOps.GetPolicyType(
                policyIdOrUri);

            Result policyValue = ResultHolder.Result;
            string policyName;

            // A policy type whose text is Foo gives the variable name pathFlags_Foo.
            policyName = String.Format(
                "{0}_{1}", "pathFlags", policyType);

            localCode = interpreter.GetVariableValue(
                VariableFlags.DefinedOnlyNoErrorMask, policyName,
                ref policyValue, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            string policyText = (string)policyValue;

            // Empty or null stored text means no path flags; anything else must parse as PathFlags
            // and is rewritten in canonical form.
            if (String.IsNullOrEmpty(policyText))
            {
                pathFlags = null;
            }
            else
            {
                object flagsValue = ScriptOps.MatchArgument(
                    interpreter, typeof(PathFlags), null,
                    (string)policyValue, cultureInfo, false, false,
                    true, ref result);

                // A null or non-PathFlags match ends the command, leaving the variable as it was.
                if (!(flagsValue is PathFlags))
                    return ReturnCode.Error;

                pathFlags = (PathFlags)flagsValue;

                policyValue = pathFlags.ToString();
            }

            if (argumentCount == 3)
            {
                string text = arguments[2];

                // An empty argument falls back to StringHolder.Text, and a null text there selects
                // the unset branch.
                if (String.IsNullOrEmpty(text))
                    text = StringHolder.Text;

                if (text != null)
                {
                    object flagsValue = ScriptOps.MatchArgument(
                        interpreter, typeof(PathFlags),
                        (string)policyValue, text, cultureInfo, false,
                        false, true, ref result);

                    if (!(flagsValue is PathFlags))
                        return ReturnCode.Error;

                    pathFlags = (PathFlags)flagsValue;
                    policyValue = pathFlags.ToString();

                    // The canonical text of the parsed flags is stored, so the next read parses
                    // exactly what was written.
                    localCode = interpreter.SetVariableValue(
                        VariableFlags.None, policyName,
                        (string)policyValue, null, ref result);

                    if (localCode != ReturnCode.Ok)
                        return ReturnCode.Error;
                }
                else if (interpreter.UnsetVariable(
                        VariableFlags.ApplicationMask, policyName,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
                else
                {
                    // Only reached with a null text, so the reported value after an unset is null.
                    policyValue = text;
                }

                //
                // NOTE: Clear the policy cache now.
                //
                bool complete = LicensingOps.ClearCache(
                    clientData, policyName);
            }

            // The reported value is the canonical text after a read or set, or null after an
            // unset.
            result = policyValue;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ChangePolicyProperty(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // Reads one named property of a policy through PolicyAccessor. Given a fourth
            // argument, it also sets or unsets that property and clears the accessor's cache for
            // it. The property name decides how the new text is parsed. A name that matches no
            // case reaches the error at the end, and does so only after the id has been matched.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid arguments";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // The count includes arguments[0]: 3 only reads the property, and 4 also writes it.
            if (argumentCount < 3 || argumentCount > 4)
            {
                result = String.Format(
                    "wrong # args: should be \"policyIdOrUri " +
                    "policyProperty ?{0}?\"",
                    "policyPropertyValueNew");

                return ReturnCode.Error;
            }

            LicenseIdentifier packageManager = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (packageManager == null)
            {
                result = "package management not available";
                return ReturnCode.Error;
            }

            ReturnCode localCode = LicenseIdentifier.Verify(
                packageManager, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = packageManager.CultureInfo;

            // Same id matching as the flags commands: a null object ends the command with result
            // as MatchArgument left it.
            object policyIdOrUri = ScriptOps.MatchArgument(
                interpreter, typeof(object), null,
                arguments[1], cultureInfo, false, false,
                true, ref result);

            if (policyIdOrUri == null)
                return ReturnCode.Error;

            PolicyType policyType = LicensingOps.GetPolicyType(
                policyIdOrUri);

            string policyProperty = arguments[2];
            // newValue defaults to StringHolder.Text, and an empty fourth argument is swapped for
            // it too. A null newValue after this means unset. With a count of 3 it is never used,
            // because every write path sits inside argumentCount == 4.
            string newValue = StringHolder.Text;

            if (argumentCount == 4)
            {
                newValue = arguments[3];

                if (String.IsNullOrEmpty(newValue))
                    newValue = StringHolder.Text;
            }

            // Each case first reads the current value, so a property that cannot be read fails
            // before any write is attempted.
            switch (policyProperty)
            {
                // For Flags and Flag, the new text goes to SetValue as-is with no MatchArgument
                // step. The cache is cleared after either a set or an unset. The reported value is
                // newValue, not a canonical form. That makes it null after an unset and the raw
                // argument after a set.
                case PolicyItem.FlagsMember:
                case PolicyItem.FlagMember:
                    {
                        Result localResult = ResultHolder.Result;

                        localCode = PolicyAccessor.GetValue(
                            interpreter, policyType, policyProperty,
                            ref localResult, ref result);

                        if (localCode != ReturnCode.Ok)
                            return ReturnCode.Error;

                        // The value read above is reported only on the read-only path; a write
                        // reports the new value instead.
                        if (argumentCount == 4)
                        {
                            if (newValue != null)
                            {
                                localCode = PolicyAccessor.SetValue(
                                    interpreter, policyType, policyProperty,
                                    newValue, ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;
                            }
                            else
                            {
                                localCode = PolicyAccessor.UnsetValue(
                                    interpreter, policyType, policyProperty,
                                    ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;
                            }

                            bool localComplete = PolicyAccessor.ClearCache(
                                clientData, policyType, policyProperty);

                            result = newValue;
                        }
                        else
                        {
                            result = localResult;
                        }

                        return ReturnCode.Ok;
                    }
                // Value is matched as a plain object. Unlike the flags cases, only a null result
                // is rejected, not a particular type.
                case PolicyItem.ValueMember:
                    {
                        Result localResult = ResultHolder.Result;

                        localCode = PolicyAccessor.GetValue(
                            interpreter, policyType, policyProperty,
                            ref localResult, ref result);

                        if (localCode != ReturnCode.Ok)
                            return ReturnCode.Error;

                        // The read value is reduced to its string form, so it can serve as the
                        // current text for MatchArgument and be reported as a string.
                        if (localResult != null)
                            localResult = localResult.ToString();

                        if (argumentCount == 4)
                        {
                            if (newValue != null)
                            {
                                // The current text is the third argument here, so the new text is
                                // matched with the existing value in view.
                                object localValue = ScriptOps.MatchArgument(
                                    interpreter, typeof(object),
                                    (string)localResult, newValue,
                                    cultureInfo, false, false, true,
                                    ref result);

                                if (localValue == null)
                                    return ReturnCode.Error;

                                localCode = PolicyAccessor.SetValue(
                                    interpreter, policyType, policyProperty,
                                    localValue, ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                // The cache for this property is cleared only after SetValue
                                // succeeds; a failed set returns before it.
                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // The matched object's text is reported, which can differ from the
                                // argument text.
                                result = localValue.ToString();
                            }
                            else
                            {
                                localCode = PolicyAccessor.UnsetValue(
                                    interpreter, policyType, policyProperty,
                                    ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // newValue is null on this path, so the command reports null after
                                // unsetting the value.
                                result = newValue;
                            }
                        }
                        else
                        {
                            result = localResult;
                        }

                        return ReturnCode.Ok;
                    }
                // Same shape as Value, but the new text must match as PackageFlags. The is test
                // rejects both null and any other type before SetValue runs.
                case PolicyItem.PackageFlagsMember:
                    {
                        Result localResult = ResultHolder.Result;

                        localCode = PolicyAccessor.GetValue(
                            interpreter, policyType, policyProperty,
                            ref localResult, ref result);

                        if (localCode != ReturnCode.Ok)
                            return ReturnCode.Error;

                        if (localResult != null)
                            localResult = localResult.ToString();

                        if (argumentCount == 4)
                        {
                            if (newValue != null)
                            {
                                // Parsing with the current flags as the third argument lets the
                                // new text be matched with the existing value in view.
                                object localValue = ScriptOps.MatchArgument(
                                    interpreter, typeof(PackageFlags),
                                    (string)localResult, newValue,
                                    cultureInfo, false, false, true,
                                    ref result);

                                if (!(localValue is PackageFlags))
                                    return ReturnCode.Error;

                                localCode = PolicyAccessor.SetValue(
                                    interpreter, policyType, policyProperty,
                                    localValue, ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // The enum's own text is reported, so the output is canonical even
                                // when the input was written differently.
                                result = localValue.ToString();
                            }
                            else
                            {
                                localCode = PolicyAccessor.UnsetValue(
                                    interpreter, policyType, policyProperty,
                                    ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // Reached only with a null newValue, so null is reported after the
                                // unset.
                                result = newValue;
                            }
                        }
                        else
                        {
                            result = localResult;
                        }

                        return ReturnCode.Ok;
                    }
                // Path flags handled exactly like package flags, with the PathFlags type check
                // guarding SetValue.
                case PolicyItem.PathFlagsMember:
                    {
                        Result localResult = ResultHolder.Result;

                        localCode = PolicyAccessor.GetValue(
                            interpreter, policyType, policyProperty,
                            ref localResult, ref result);

                        if (localCode != ReturnCode.Ok)
                            return ReturnCode.Error;

                        if (localResult != null)
                            localResult = localResult.ToString();

                        if (argumentCount == 4)
                        {
                            if (newValue != null)
                            {
                                object localValue = ScriptOps.MatchArgument(
                                    interpreter, typeof(PathFlags),
                                    (string)localResult, newValue,
                                    cultureInfo, false, false, true,
                                    ref result);

                                // A failed or mistyped match returns before SetValue, so the
                                // property stays unchanged.
                                if (!(localValue is PathFlags))
                                    return ReturnCode.Error;

                                localCode = PolicyAccessor.SetValue(
                                    interpreter, policyType, policyProperty,
                                    localValue, ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                result = localValue.ToString();
                            }
                            else
                            {
                                localCode = PolicyAccessor.UnsetValue(
                                    interpreter, policyType, policyProperty,
                                    ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // null is reported after the unset, as in the other cases.
                                result = newValue;
                            }
                        }
                        else
                        {
                            result = localResult;
                        }

                        return ReturnCode.Ok;
                    }
                // Network flags handled the same way, parsed as NetworkFlags against the current
                // text.
                case PolicyItem.NetworkFlagsMember:
                    {
                        Result localResult = ResultHolder.Result;

                        localCode = PolicyAccessor.GetValue(
                            interpreter, policyType, policyProperty,
                            ref localResult, ref result);

                        if (localCode != ReturnCode.Ok)
                            return ReturnCode.Error;

                        if (localResult != null)
                            localResult = localResult.ToString();

                        if (argumentCount == 4)
                        {
                            if (newValue != null)
                            {
                                object localValue = ScriptOps.MatchArgument(
                                    interpreter, typeof(NetworkFlags),
                                    (string)localResult, newValue,
                                    cultureInfo, false, false, true,
                                    ref result);

                                // The type check stops both null and non-NetworkFlags values from
                                // reaching SetValue.
                                if (!(localValue is NetworkFlags))
                                    return ReturnCode.Error;

                                localCode = PolicyAccessor.SetValue(
                                    interpreter, policyType, policyProperty,
                                    localValue, ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // Canonical NetworkFlags text is reported after a successful set
                                // and cache clear.
                                result = localValue.ToString();
                            }
                            else
                            {
                                localCode = PolicyAccessor.UnsetValue(
                                    interpreter, policyType, policyProperty,
                                    ref result);

                                if (localCode != ReturnCode.Ok)
                                    return ReturnCode.Error;

                                bool localComplete = PolicyAccessor.ClearCache(
                                    clientData, policyType, policyProperty);

                                // null is reported after the unset, since newValue is null here.
                                result = newValue;
                            }
                        }
                        else
                        {
                            result = localResult;
                        }

                        return ReturnCode.Ok;
                    }
            }

            // Reached only when policyProperty matches no case label. A C# string switch compares
            // exactly, so a name that differs only in letter case also ends here.
            result = "wrong value for \"policyProperty\" argument";
            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ConfigurePackages(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
            )
        {
            // Takes one optional flags argument on top of PackageIfNeededFlags.Default, uses it to
            // build the package database and then configures packages with it.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid arguments";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // The count includes arguments[0]: 1 keeps the default flags and 2 supplies new ones.
            if (argumentCount < 1 || argumentCount > 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    "?packageIfNeededFlags?");

                return ReturnCode.Error;
            }

            LicenseIdentifier packageManager = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (packageManager == null)
            {
                result = "package management not available";
                return ReturnCode.Error;
            }

            // On a failed verification the message Verify left in result is returned unchanged.
            ReturnCode localCode = LicenseIdentifier.Verify(
                packageManager, ref result);

            if (localCode != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = packageManager.CultureInfo;

            // The default flags are what the command uses when no argument is given, or when the
            // argument falls back to a null text.
            PackageIfNeededFlags packageIfNeededFlags =
                PackageIfNeededFlags.Default;

            if (argumentCount == 2)
            {
                string value = arguments[1];

                // An empty argument is swapped for StringHolder.Text; if that is null, the default
                // flags stay in place.
                if (String.IsNullOrEmpty(value))
                    value = StringHolder.Text;

                if (value != null)
                {
                    object localResult;

                    // The default's text is passed as the current value, so the argument is
                    // matched with the default flags in view.
                    localResult = ScriptOps.MatchArgument(
                        interpreter, typeof(PackageIfNeededFlags),
                        packageIfNeededFlags.ToString(), value, cultureInfo,
                        false, false, true, ref result);

                    // A null or mistyped match ends the command before any package work is done.
                    if (!(localResult is PackageIfNeededFlags))
                        return ReturnCode.Error;

                    packageIfNeededFlags = (PackageIfNeededFlags)localResult;
                }
            }

            Dictionary<string, StringList> packagesDb;

            // The database is loaded through GetPackagesDb only when the flags include
            // PolicyCache; otherwise an empty dictionary is passed on.
            if (AppDomainResolver.HasFlags(packageIfNeededFlags,
                    PackageIfNeededFlags.PolicyCache, true))
            {
                packagesDb = Packaging.GetPackagesDb(
                    interpreter, null, packageIfNeededFlags, ref result);
            }
            else
            {
                packagesDb = new Dictionary<string, StringList>();
            }

            // The return code and result of Packaging.ConfigurePackages become the command's own,
            // with no further checks.
            return Packaging.ConfigurePackages(
                interpreter, packagesDb, Packaging.GetPackages(),
                null, DefaultPackageProviders.Value,
                cultureInfo, packageIfNeededFlags, ref result);
        }
    }
}
