/*
 * Implements script command callbacks that add, remove and require public keys and machine
 * identities, and that change the execution policy. Each callback takes an interpreter, client
 * data and an argument list, and reports its outcome through a return code and a Result. Every
 * callback starts the same way: it rejects a null interpreter or argument list, checks the
 * argument count, gets a license identifier from the client data and verifies it, and only then
 * parses arguments. Key lookups go through FileHashes, and matches are formatted as a list of
 * policy type, name and hexadecimal public key. The execution policy is shared between calls
 * through the interpreter variable named executionPolicy.
 */
#define DEBUG_TRACE

namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using App.Licensing;
    using Eagle._Attributes;
    using Eagle._Components.Public;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    using Licensing.Components.Public;

    using IdentityClientKeys = System.Collections.Generic.Dictionary<System.Guid, string>;

    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        #region Command Callback Methods
        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode AddPublicKey(
            Interpreter interpreter,      /* in */
            IClientData clientData,       /* in */
            ArgumentList arguments,       /* in */
            ref Result result             /* out */
            )
        {
            // Guarded first because each later step uses the interpreter, whether for parsing,
            // tracing or setting variables.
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

            // Accepts two to four arguments, counting the command name itself; any other count
            // returns the usage text as the error result.
            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-noerror] [-noconsole] publicKey ?type ?variable??\"",
                    "addpublickey"); /* EXEMPT */

                return ReturnCode.Error;
            }

            // The license identifier comes from the client data bound to the command, so a command
            // registered without suitable client data fails here instead of later.
            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            // Verify writes its own message into result, so on failure the method returns Error
            // without overwriting that message.
            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string name = null;
            IKeyFile entityKey = null;
            // Left null so the key extraction is not restricted to one policy type; the ring
            // variants pass a concrete type instead.
            PolicyType? policyType = null;

            // Resolves the key arguments into a display name and, when one is found, a key file.
            // Either may come back null on success, and the formatting below handles both cases.
            if (FileHashes.ExtractPublicKey(interpreter,
                    licenseManager, arguments[2], arguments[3], null,
                    policyType, ref name, ref entityKey,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Null name or key values are shown through FormatWrapOrNull, so the trace text is
            // built even when nothing was found.
            TraceWriter.DebugTrace(String.Format(
                "{0}: name = {1}, entityKey = {2}", /* TRANSLATE */
                FlagConverter.FormatInterpreter(interpreter, false, false),
                Utility.FormatWrapOrNull(name), Utility.FormatWrapOrNull(entityKey)),
                typeof(Callbacks).Name, TracePriority.CommandDebug3);

            // Emits a command trace tied to the license identifier's items under the Identity
            // policy type.
            ComponentNotifier.TraceCommandIf(
                interpreter, "AddPublicKey", null,
                licenseManager.Items, typeof(Callbacks).Name,
                PolicyType.Identity, TracePriority.CommandDebug4);

            string rawValue = String.Empty;

            // With a key, the value is a three-element list of Identity, the name and the hex
            // public key; without one, only the name is returned, and that may be null.
            if (entityKey != null)
            {
                rawValue = StringList.MakeList(
                    PolicyType.Identity, name,
                    FlagConverter.ToHexadecimalString(
                    MeshNode.GetPublicKey(entityKey), false));
            }
            else
            {
                rawValue = name;
            }

            string variable = String.Empty;

            // Only the four-argument form names an output variable; an empty name counts as absent
            // and skips the assignment.
            if (argumentCount == 4)
            {
                variable = arguments[3];

                if (String.IsNullOrEmpty(variable))
                    variable = null;

                if (variable != null)
                {
                    // AppendValue together with ListValue adds rawValue as a new list element, so
                    // repeated calls with the same variable accumulate entries instead of
                    // replacing them.
                    if (interpreter.SetVariableValue(
                            VariableFlags.AppendValue | VariableFlags.ListValue,
                            variable, rawValue, null, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // The formatted value is also the command result, whether or not a variable was
            // written.
            result = rawValue;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode AddRingPublicKey(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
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

            // The ring form allows three to five arguments, one more than the plain form at each
            // end, because of the optional type.
            if ((argumentCount < 3) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-culture <name>] [-noerror] [-noconsole] " +
                    "?type? publicKey ?variable??\"",
                    "addringpublickey"); /* EXEMPT */

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The license identifier's culture governs how the type argument is parsed.
            CultureInfo cultureInfo = licenseManager.CultureInfo;
            // Identity is the default type and is also the base value passed to the flags parser.
            PolicyType policyType = PolicyType.Identity;

            // Only the five-argument form carries a type, read from the third argument; an empty
            // string keeps the Identity default.
            if (argumentCount == 5)
            {
                string argument = arguments[2];

                if (String.IsNullOrEmpty(argument))
                    argument = null;

                if (argument != null)
                {
                    object value = Utility.TryParseFlagsEnum(interpreter,
                        typeof(PolicyType), policyType.ToString(), argument,
                        cultureInfo, false, false, false, ref result);

                    // On failure the parser returns something other than a PolicyType and has
                    // already put the error message in result.
                    if (!(value is PolicyType))
                    {
                        return ReturnCode.Error;
                    }

                    policyType = (PolicyType)value;
                }
            }

            string name = null;
            // Seeds the name from the license identifier's original name before extraction, so
            // ExtractPublicKey receives a prefilled name by reference and may replace it.
            string originalName = EasingCurve.GetOriginalName(
                licenseManager); /* NOTE: Original name. */

            if (!String.IsNullOrEmpty(originalName))
            {
                name = InstanceHolder077.GetName(originalName);
            }

            IKeyFile entityKey = null;

            // Indexes from the end, so the key always occupies the last two arguments whatever the
            // count: positions three and four when there are five arguments, positions one and two
            // when there are three.
            if (FileHashes.ExtractPublicKey(
                    interpreter, licenseManager, arguments[argumentCount - 2],
                    arguments[argumentCount - 1], null, policyType,
                    ref name, ref entityKey,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            TraceWriter.DebugTrace(String.Format(
                "{0}: policyType = {1}, " +
                "name = {2}, entityKey = {3}", /* TRANSLATE */
                FlagConverter.FormatInterpreter(interpreter, false, false),
                Utility.FormatWrapOrNull(policyType),
                Utility.FormatWrapOrNull(name),
                Utility.FormatWrapOrNull(entityKey)),
                typeof(Callbacks).Name, TracePriority.CommandDebug3);

            string rawValue = String.Empty;

            // Same list shape as AddPublicKey, except the chosen policy type leads instead of
            // always Identity.
            if (entityKey != null)
            {
                rawValue = StringList.MakeList(
                    policyType, name,
                    FlagConverter.ToHexadecimalString(
                    MeshNode.GetPublicKey(entityKey), false));
            }
            else
            {
                rawValue = name;
            }

            // The optional variable name sits just before the key pair, so it exists only when at
            // least four arguments are given.
            if (argumentCount >= 4)
            {
                string variable = arguments[argumentCount - 3];

                if (String.IsNullOrEmpty(variable))
                    variable = null;

                if (variable != null)
                {
                    if (interpreter.SetVariableValue(
                            VariableFlags.AppendValue | VariableFlags.ListValue,
                            variable, rawValue, null, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            result = rawValue;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode RemovePublicKey(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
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

            // Exactly one argument follows the command name: the key to remove.
            if (argumentCount != 2)
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-noerror] [-noconsole] publicKey\"",
                    "removepublickey"); /* EXEMPT */

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string name = null;

            // Parses the argument into a name; on a parse failure its message is left in result
            // and returned as the error.
            if (FileHashes.ExtractName(interpreter,
                    arguments[1], true, ref name,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            IKeyFile entityKey = null;
            PolicyType? policyType = null;

            // This overload looks the key up by the parsed name instead of parsing key text, with
            // no policy type restriction.
            if (FileHashes.ExtractPublicKey(interpreter,
                    licenseManager, null, policyType, name,
                    ref entityKey, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            TraceWriter.DebugTrace(String.Format(
                "{0}: name = {1}, entityKey = {2}", /* TRANSLATE */
                FlagConverter.FormatInterpreter(interpreter, false, false),
                Utility.FormatWrapOrNull(name), Utility.FormatWrapOrNull(entityKey)),
                typeof(Callbacks).Name, TracePriority.CommandDebug3);

            ComponentNotifier.TraceCommandIf(
                interpreter, "RemovePublicKey", null,
                licenseManager.Items, typeof(Callbacks).Name,
                PolicyType.Identity, TracePriority.CommandDebug4);

            // Reports the match in the same list form the add command produces; when no key was
            // found the result is null, yet the command still returns Ok.
            if (entityKey != null)
            {
                result = StringList.MakeList(
                    PolicyType.Identity, name,
                    FlagConverter.ToHexadecimalString(
                    MeshNode.GetPublicKey(entityKey), false));
            }
            else
            {
                result = null;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode RemoveRingPublicKey(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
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

            // Two to four arguments; only the four-argument form includes a type.
            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-culture <name>] [-noerror] [-noconsole] " +
                    "?type? publicKey\"",
                    "removeringpublickey"); /* EXEMPT */

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = licenseManager.CultureInfo;
            PolicyType policyType = PolicyType.Identity;

            // When the four-argument form supplies an empty type, Identity stays in effect.
            if (argumentCount == 4)
            {
                string argument = arguments[2];

                if (String.IsNullOrEmpty(argument))
                    argument = null;

                if (argument != null)
                {
                    object value = Utility.TryParseFlagsEnum(interpreter,
                        typeof(PolicyType), policyType.ToString(), argument,
                        cultureInfo, false, false, false, ref result);

                    if (!(value is PolicyType))
                    {
                        return ReturnCode.Error;
                    }

                    policyType = (PolicyType)value;
                }
            }

            string name = null;

            // The name is always the last argument, so the same index works with or without a
            // type.
            if (FileHashes.ExtractName(interpreter,
                    arguments[argumentCount - 1], true, ref name,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            IKeyFile entityKey = null;

            // Unlike RemovePublicKey, this lookup is limited to the parsed policy type.
            if (FileHashes.ExtractPublicKey(
                    interpreter, licenseManager, null,
                    policyType, name, ref entityKey,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            TraceWriter.DebugTrace(String.Format(
                "{0}: policyType = {1}, " +
                "name = {2}, entityKey = {3}", /* TRANSLATE */
                FlagConverter.FormatInterpreter(interpreter, false, false),
                Utility.FormatWrapOrNull(policyType),
                Utility.FormatWrapOrNull(name),
                Utility.FormatWrapOrNull(entityKey)),
                typeof(Callbacks).Name, TracePriority.CommandDebug3);

            // A null result with Ok means nothing matched under that type.
            if (entityKey != null)
            {
                result = StringList.MakeList(
                    policyType, name,
                    FlagConverter.ToHexadecimalString(
                    MeshNode.GetPublicKey(entityKey), false));
            }
            else
            {
                result = null;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode RequireMachine(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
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

            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-culture <name>] [-noerror] [-noconsole] " +
                    "identity ?expand?\"", "requiremachine");

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = licenseManager.CultureInfo;
            // Secure path flags are the default used to compute the file system identity; a fourth
            // argument may replace them.
            PathFlags pathFlags = PathOps.GetSecurePathFlags();

            if (argumentCount == 4)
            {
                // The current default flags are passed as the base value, and the parsed fourth
                // argument becomes the flags used below.
                object value = Utility.TryParseFlagsEnum(interpreter,
                    typeof(PathFlags), pathFlags.ToString(), arguments[3],
                    cultureInfo, false, false, true, ref result);

                if (!(value is PathFlags))
                {
                    return ReturnCode.Error;
                }

                pathFlags = (PathFlags)value;
            }

            // Parses the third argument into a map from identity GUID to client key text; null
            // means the parse failed and result already holds the reason.
            IdentityClientKeys identityClientKeys = FileHashes.ParseIdentityClientKeys(
                interpreter, cultureInfo, arguments[2], ref result);

            if (identityClientKeys == null)
            {
                return ReturnCode.Error;
            }

            // The local identity is computed before the wildcard check, so a failure here returns
            // an error even when the map would have matched any machine.
            Guid? identity = PolicyTypeTable.GetFileSystemIdentity(
                interpreter, null, cultureInfo, pathFlags, ref result);

            if (!identity.HasValue)
            {
                return ReturnCode.Error;
            }

            // A Guid.Empty entry matches every machine, and the command then returns Guid.Empty
            // instead of the actual identity.
            if (identityClientKeys.ContainsKey(Guid.Empty))
            {
                result = Guid.Empty;
                return ReturnCode.Ok;
            }

            // Otherwise the computed identity must appear as a key in the map; on a match it
            // becomes the result.
            if (identityClientKeys.ContainsKey(identity.Value))
            {
                result = identity.Value;
                return ReturnCode.Ok;
            }

            // The error names the computed identity so the caller can see which machine failed the
            // check.
            result = String.Format(
                "machine identity {0} was not found", /* TRANSLATE */
                Utility.FormatWrapOrNull(identity));

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode RequirePublicKey(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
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

            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-culture <name>] [-noerror] [-noconsole] " +
                    "?type? publicKey\"", "requirepublickey");

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licenseManager, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = licenseManager.CultureInfo;
            PolicyType policyType = PolicyType.Identity;

            if (argumentCount == 4)
            {
                string argument = arguments[2];

                if (String.IsNullOrEmpty(argument))
                    argument = null;

                if (argument != null)
                {
                    object value = Utility.TryParseFlagsEnum(interpreter,
                        typeof(PolicyType), policyType.ToString(), argument,
                        cultureInfo, false, false, false, ref result);

                    if (!(value is PolicyType))
                    {
                        return ReturnCode.Error;
                    }

                    policyType = (PolicyType)value;
                }
            }

            byte[] key = null;

            // The last argument must be hexadecimal key bytes; a parse error is returned as is.
            if (FlagConverter.ParseHexadecimal(
                    arguments[argumentCount - 1],
                    ref key, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Maps the policy type to the entity type the lookup needs; a null return means no
            // mapping exists and result holds the reason.
            EntityType? entityType = AppDomainResolver.GetEntityType(policyType, ref result);

            if (!entityType.HasValue)
            {
                return ReturnCode.Error;
            }

            IEnumerable<IKeyFile> entityTuples = null;

            // Collects candidate key entries for the policy and entity type, using the names and
            // alternate names from AssemblyLocator and passing the interpreter for context.
            if (PluginLookupRunner.GetEntityTuples(
                    null, policyType, true, AssemblyLocator.GetNames(),
                    AssemblyLocator.GetAlternateNames(), null, null, true,
                    interpreter, entityType.Value, false, false, false, false,
                    false, ref entityTuples, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Checks the candidates against the parsed key; a non-null return is taken as success,
            // and the command returns Ok.
            entityTuples = PluginLookupRunner.CheckEntityTuples(
                entityTuples, key, true, ref result);

            if (entityTuples != null)
            {
                return ReturnCode.Ok;
            }

            // On failure the result becomes the policy type followed by the key re-encoded as
            // hexadecimal, so the message shows what was required.
            result = String.Format("{0} {1}", /* NO-Lexicon */
                policyType, FlagConverter.ToHexadecimalString(key, false));

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////

        public static ReturnCode ChangeLicensePolicy(
            Interpreter interpreter,    /* in */
            IClientData clientData,     /* in */
            ArgumentList arguments,     /* in */
            ref Result result           /* out */
            )
        {
            // Stays null when the stored variable is empty, meaning no policy is in effect.
            ExecutionPolicy? executionPolicy = null;

            if (interpreter == null)
            {
                result = "invalid interpreter"; /* TRANSLATE */
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid arguments"; /* TRANSLATE */
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Two to five arguments are accepted, but only the five-argument form changes
            // anything; shorter forms just report the current policy.
            if ((argumentCount < 2) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be " +
                    "\"{0} [-culture <name>] [-noerror] [-noconsole] " +
                    "identity|trust|attest|connect ?+|-addFlag|-subFlag?\"",
                    "changelicensepolicy"); /* TRANSLATE */

                return ReturnCode.Error;
            }

            LicenseIdentifier licenseManager = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licenseManager == null)
            {
                result = "invalid license manager"; /* TRANSLATE */
                return ReturnCode.Error;
            }

            ReturnCode code = LicenseIdentifier.Verify(licenseManager, ref result);

            if (code != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            Result stringValue = null;

            // Reads the current policy text from the interpreter variable that this command also
            // writes, so each call builds on the previous one.
            code = interpreter.GetVariableValue(
                VariableFlags.UnsetNoErrorMask, "executionPolicy",
                ref stringValue, ref result);

            if (code != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = licenseManager.CultureInfo;
            object value2;

            // An empty stored value means no policy; otherwise the value must parse as
            // ExecutionPolicy, and the normalized enum text replaces the raw stored text.
            if (String.IsNullOrEmpty(stringValue))
            {
                executionPolicy = null;
            }
            else
            {
                value2 = Utility.TryParseFlagsEnum(
                    interpreter, typeof(ExecutionPolicy), null,
                    stringValue, cultureInfo, false, false, true,
                    ref result);

                if (!(value2 is ExecutionPolicy))
                {
                    return ReturnCode.Error;
                }

                executionPolicy = (ExecutionPolicy)value2;
                stringValue = executionPolicy.ToString();
            }

            if (argumentCount == 5)
            {
                // The change argument is the third element; an empty string clears the policy
                // instead of modifying it.
                Argument argument = arguments[2];
                string packageArgument = argument;

                if (String.IsNullOrEmpty(packageArgument))
                    packageArgument = null;

                if (packageArgument != null)
                {
                    // The current text is the base value for parsing, so the +addFlag and -subFlag
                    // forms in the usage line are applied to the stored policy.
                    value2 = Utility.TryParseFlagsEnum(
                        interpreter, typeof(ExecutionPolicy), stringValue,
                        packageArgument, cultureInfo, false, false, true,
                        ref result);

                    if (!(value2 is ExecutionPolicy))
                    {
                        return ReturnCode.Error;
                    }

                    executionPolicy = (ExecutionPolicy)value2;
                    // Bits outside ExecutionPolicy.Mask are dropped before saving, so this path
                    // only ever stores masked values.
                    executionPolicy = executionPolicy & ExecutionPolicy.Mask;
                    stringValue = executionPolicy.ToString();

                    // Writes the new text back to the shared variable that the next call will
                    // read.
                    code = interpreter.SetVariableValue(
                        VariableFlags.AppendValue, "executionPolicy",
                        stringValue, null, ref result); /* EXEMPT */

                    if (code != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
                else
                {
                    // Clearing removes the variable, and the null argument value becomes the
                    // result.
                    code = interpreter.UnsetVariable(
                        VariableFlags.UnsetNoErrorMask,
                        "executionPolicy", ref result); /* EXEMPT */

                    if (code != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    stringValue = packageArgument;
                }

                // Runs after either the update or the clear, recording in the client data that the
                // executionPolicy setting under Identity changed.
                PolicyAccessor.NoteConfigurationChanged(
                    clientData, PolicyType.Identity, "executionPolicy");
            }

            // Returns the policy text after any change; with no change, it is the normalized
            // stored value or the empty text that was read.
            result = stringValue;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////
        #endregion
    }
}
