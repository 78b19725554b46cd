/*
 * These callbacks implement licensing script commands. They issue a ticket from standard input,
 * report whether the interpreter is restricted, join sub-paths into a list, query license key
 * details through subcommands, list components and context variables, match the running platform
 * against a pattern, and conditionally evaluate a script. Each follows one pattern: reject a null
 * interpreter or argument list, count the arguments without options, check that count against a
 * usage string, and fetch the LicenseIdentifier from the client data. IssueTicket, KeyUsage,
 * ListComponents and ListContextVariables also verify that identifier before doing any work. Each
 * returns ReturnCode.Ok or Error and passes its value or error text through the ref Result,
 * parsing enums, booleans and GUIDs with the culture captured from the identifier.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using App.Licensing;
using Eagle._Components.Private;
using Eagle._Components.Public;
using Eagle._Constants;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Public;

namespace Licensing.Components.Private.Commands
{
    internal static partial class Callbacks
    {
        ///////////////////////////////////////////////////////////////////////

        #region Licensing CLR (Command) Commands
        public static ReturnCode IssueTicket(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
            )
        {
            // The null checks come first because later steps index the argument list and call
            // interpreter.GetHost().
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

            // Options are left out of the count, so only positional words matter. The code reads
            // machineName at position 1, scope at 2, policy type at 3 and, with five words, a
            // signature ID at 4.
            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // For example, "cmd host" gives a count of 2 and uses the default scope and policy
            // type, while six positional words are rejected.
            if ((argumentCount < 2) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} machineName " +
                    "[scope [policyType [emailAddress [validate [quiet " +
                    "[options [errorVariable [noComplain " +
                    "[hadErrorsVariable]]]]]]]]]\"", arguments[0]);

                return ReturnCode.Error;
            }

            // The identifier is taken from the client data bound to the command. The culture and
            // text encoding used below both come from it, so without it the command cannot
            // continue.
            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            // When verification fails, result already holds the error text set by Verify, and it
            // is returned unchanged.
            if (LicenseIdentifier.Verify(
                    licensingInfo, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            //
            // BUGFIX: Due to the fact that the host CLR may interpret scripts
            //         in a different thread, we must make sure to capture
            //         and save this script thread's culture prior to calling
            //         into ObjectOps.GetEnumMaybe() (it uses the current
            //         thread culture for parsing).
            //
            CultureInfo cultureInfo = licensingInfo.CultureInfo;

            // A neutral word is replaced by StringHolder.Text before parsing. If the value is null
            // after that, the default scope stays in effect.
            TicketScope ticketScope = DefaultTicketScope;

            string value = ArgumentList.GetStringRepresentation(
                arguments, 2);

            if (StringOps.IsNeutral(value))
                value = StringHolder.Text;

            if (value != null)
            {
                // GetEnumMaybe parses with the captured culture, not the current thread's culture.
                // Failure shows up as Value.GetEnum returning null, and result then already holds
                // the parse error.
                object enumValue = ObjectOps.GetEnumMaybe(
                    interpreter, typeof(TicketScope), ticketScope, value,
                    cultureInfo, true, false, false, ref result);

                if (Value.GetEnum(enumValue) == null)
                    return ReturnCode.Error;

                ticketScope = (TicketScope)enumValue;
            }

            // The policy type at position 3 goes through the same neutral check, null check and
            // enum parse as the scope.
            PolicyType policyType = DefaultPolicyType;

            value = ArgumentList.GetStringRepresentation(arguments, 3);

            if (StringOps.IsNeutral(value))
                value = StringHolder.Text;

            if (value != null)
            {
                object enumValue = ObjectOps.GetEnumMaybe(
                    interpreter, typeof(PolicyType), policyType,
                    value, cultureInfo, true, false, false, ref result);

                if (Value.GetEnum(enumValue) == null)
                    return ReturnCode.Error;

                policyType = (PolicyType)enumValue;
            }

            // The signature ID stays null unless exactly five positional words are given. A
            // non-null value that does not parse as a GUID fails the whole command.
            Guid? signatureId = null;

            if (argumentCount == 5)
            {
                value = ArgumentList.GetStringRepresentation(
                    arguments, 4);

                if (StringOps.IsNeutral(value))
                    value = StringHolder.Text;

                if (value != null)
                {
                    signatureId = StringOps.ParseGuid(
                        cultureInfo, value, ref result);

                    if (!signatureId.HasValue)
                        return ReturnCode.Error;
                }
            }

            // data starts as ByteArrayHolder.Bytes and is replaced by what GetStandardInput reads
            // for the machineName word at position 1.
            byte[] data = ByteArrayHolder.Bytes;

            if (HostOps.GetStandardInput(
                    ArgumentList.GetStringRepresentation(arguments, 1),
                    cultureInfo, ref data, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The bytes are converted in place according to the identifier's TextEncoding before
            // they reach the ticket issuer.
            StringOps.Convert(licensingInfo.TextEncoding, ref data);

            // This calls the overload that takes the interpreter's host, the parsed policy type
            // and scope, the converted bytes and the optional ID. On failure, its error in result
            // is passed back as is.
            if (IssueTicket(
                    interpreter, interpreter.GetHost(),
                    policyType, ticketScope, data, signatureId,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The debug calls record the policy type with the formatted result, then the signature
            // ID when there is one. They do not change result or the return code.
            bool debug = Debug(
                String.Format("IssueTicket: Result = {0}", policyType),
                StringList.MaybeFormat(result));

            if (signatureId.HasValue)
                debug = Debug("IssueTicket*: ID", signatureId.ToString());
            else
                debug = Debug("IssueTicket*: ID");

            long microseconds = Time.GetMicroseconds();

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode IsRestrictedInterpreter(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // Only the command name is allowed. Any positional word after it is a usage error.
            if (argumentCount != 1)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            // This command never reads licensing information. The answer comes directly from
            // SharedStringOps for the calling interpreter.
            result = SharedStringOps.IsRestrictedInterpreter(interpreter);
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode JoinSubPaths(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // At least the command name, a base path and one sub-path are needed. There is no
            // upper limit.
            if (argumentCount < 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} path1 subPath1 " +
                    "subPath2 ?...? subPathN ?pathSeparator?\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            // The range covers the positional words after the command name. The throw marker means
            // this call may throw instead of returning an error.
            IList list = ArgumentList.GetRange(
                arguments, 1, argumentCount - 1); /* throw */

            // FixupIList prepares the copied list and can fail with its own message in result.
            if (ListOps.FixupIList(list, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The separator is the value Base.IsSecure gives for this client data. When that value
            // is neutral, the identifier's Key is used instead.
            Argument pathSeparator = Base.IsSecure(clientData);

            if (StringOps.IsNeutral(pathSeparator))
                pathSeparator = licensingInfo.Key;

            // Trimming happens only when a non-neutral separator was found. The start index passed
            // is 1, so element 0 is not included in the trim.
            if (!StringOps.IsNeutral(pathSeparator))
                ListOps.TrimToEndAll(list, 1, pathSeparator);

            // The trimmed elements are returned as a single script list.
            result = ListOps.CreateList(null, list); /* throw */
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode KeyUsage(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // At least a word at position 1 is needed, because that word is resolved as the
            // subcommand below.
            if (argumentCount < 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} " +
                    "key ?options ...?\" or \"{0} " +
                    "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                    "key start\" or \"{0} " +
                    "key issuedOn ?options ...?\" or \"{0} " +
                    "key expiresOn ?options ...?\" or \"{0} " +
                    "key validOn ?options ...?\" or \"{0} " +
                    "key attributes ?options ...?\" or \"{0} " +
                    "key name ?validate? ?withdrawn?\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licensingInfo, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The ensemble holds every accepted subcommand name. The lookup resolves the word at
            // position 1 to one of these names, and the switch then matches on it.
            EnsembleDictionary options = new EnsembleDictionary();

            options.Add("issuer", SubCommandHolder.Default);
            options.Add("start", SubCommandHolder.Default);
            options.Add("issuedOn", SubCommandHolder.Default);
            options.Add("expiresOn", SubCommandHolder.Default);
            options.Add("validOn", SubCommandHolder.Default);
            options.Add("attributes", SubCommandHolder.Default);
            options.Add("name", SubCommandHolder.Default);
            options.Add("-filesystemconnection", SubCommandHolder.Default);

            string subCommand = ArgumentList.GetStringRepresentation(
                arguments, 1);

            if (ArgumentOps.GetEnsembleDictionarySubCommandAndValidate(
                    interpreter, options, null, true, null, ref subCommand,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // start and attributes are the only subcommands that can run with just two positional
            // words. Every other subcommand needs a key word at position 2.
            bool isStart = String.Equals(subCommand, "start");
            bool isAttributes = String.Equals(subCommand, "attributes");

            if ((argumentCount < 3) && !isStart && !isAttributes)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} " +
                    "key ?options ...?\" or \"{0} " +
                    "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                    "key start\" or \"{0} " +
                    "key issuedOn ?options ...?\" or \"{0} " +
                    "key expiresOn ?options ...?\" or \"{0} " +
                    "key validOn ?options ...?\" or \"{0} " +
                    "key attributes ?options ...?\" or \"{0} " +
                    "key name ?validate? ?withdrawn?\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            //
            // BUGFIX: Due to the fact that the host CLR may interpret
            //         scripts in a different thread, we must make sure
            //         to capture and save this script thread's culture
            //         prior to calling into ObjectOps.GetEnumMaybe()
            //         (it uses the current thread culture for
            //         parsing).
            //
            CultureInfo cultureInfo = licensingInfo.CultureInfo;

            // The key is parsed from position 2 for every subcommand except attributes. No default
            // enum value is passed, so a given key word must name an EntityType.
            EntityType? keyId = null;

            string value;

            if (!isAttributes && (argumentCount >= 3))
            {
                value = ArgumentList.GetStringRepresentation(
                    arguments, 2);

                if (StringOps.IsNeutral(value))
                    value = StringHolder.Text;

                if (value != null)
                {
                    object enumValue = ObjectOps.GetEnumMaybe(
                        interpreter, typeof(EntityType), null,
                        value, cultureInfo, true, false, false,
                        ref result);

                    if (Value.GetEnum(enumValue) == null)
                        return ReturnCode.Error;

                    keyId = (EntityType)enumValue;
                }
            }

            // Each case checks its own argument count before doing any work, and each reuses the
            // same combined usage text.
            switch (subCommand)
            {
                case "issuer":
                    {
                        // issuer allows up to six positional words: command, subcommand, key,
                        // issuer, validate and withdrawn.
                        if (argumentCount > 6)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        // VerifyKeyId returns null with an error in result for a key it rejects.
                        // Otherwise, the triplet's X value is what the issuer is checked against.
                        AnyTriplet<string, bool, bool> keyPair =
                            LicenseManager.VerifyKeyId(keyId.Value, ref result);

                        if (keyPair == null)
                            return ReturnCode.Error;

                        // The issuer defaults to StringHolder.Text. A given non-null issuer is
                        // checked by VerifyHost against keyPair.X, and that call may rewrite the
                        // issuer.
                        string issuer = StringHolder.Text;

                        if (argumentCount >= 4)
                        {
                            issuer = ArgumentList.GetStringRepresentation(
                                arguments, 3);

                            if (StringOps.IsNeutral(
                                    issuer))
                            {
                                issuer = StringHolder.Text;
                            }

                            if (issuer != null)
                            {
                                if (StringOps.VerifyHost(
                                        keyPair.X, issuer, ref issuer,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        // validate starts at DefaultValidate and is replaced only by a boolean
                        // parsed at position 4. A word that does not parse fails the command.
                        bool validate = DefaultValidate;

                        if (argumentCount >= 5)
                        {
                            value = ArgumentList.GetStringRepresentation(
                                arguments, 4);

                            if (StringOps.IsNeutral(value))
                                value = StringHolder.Text;

                            if (value != null)
                            {
                                if (StringList.ParseBoolean(
                                        value, ValueFlags.AnyBoolean,
                                        cultureInfo, ref validate,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        // withdrawn is read only when all six words are present, at position 5.
                        bool withdrawn = DefaultWithdrawn;

                        if (argumentCount == 6)
                        {
                            value = ArgumentList.GetStringRepresentation(
                                arguments, 5);

                            if (StringOps.IsNeutral(value))
                                value = StringHolder.Text;

                            if (value != null)
                            {
                                if (StringList.ParseBoolean(
                                        value, ValueFlags.AnyBoolean,
                                        cultureInfo, ref withdrawn,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        // The verdict from VerifyKeyIssuer is stored as the result, and the
                        // command returns Ok. The outcome is therefore carried in the value rather
                        // than in the return code.
                        result = LicenseManager.VerifyKeyIssuer(
                            keyId.Value, issuer, validate, withdrawn);

                        return ReturnCode.Ok;
                    }
                case "start":
                    {
                        // start allows at most three words. With a key it starts that key; without
                        // one it calls OnStartKey with no argument.
                        if (argumentCount > 3)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        if (keyId.HasValue)
                            result = LicenseManager.OnStartKey(keyId.Value);
                        else
                            result = LicenseManager.OnStartKey();

                        return ReturnCode.Ok;
                    }
                case "issuedOn":
                    {
                        // issuedOn needs exactly the command, the subcommand and a key. A null
                        // triplet means the call failed and already set result.
                        if (argumentCount != 3)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        AnyTriplet<string, bool, bool> issuedOn =
                            LicenseManager.VerifyKeyIssuedOn(keyId.Value, ref result);

                        if (issuedOn == null)
                            return ReturnCode.Error;

                        result = new Result(issuedOn);
                        return ReturnCode.Ok;
                    }
                case "expiresOn":
                    {
                        if (argumentCount != 3)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        // For expiresOn, the result is whatever VerifyKeyExpiresOn returns. This
                        // case has no error path after the count check.
                        result = LicenseManager.VerifyKeyExpiresOn(
                            keyId.Value);

                        return ReturnCode.Ok;
                    }
                case "validOn":
                    {
                        if (argumentCount != 3)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        AnyTriplet<string, bool, bool> validOn;

                        // GetKeyValidOn reports failure through its bool. Success with a null
                        // triplet is treated as an error too, and each case gets its own message
                        // so the two can be told apart.
                        if (LicenseManager.GetKeyValidOn(
                                keyId.Value, out validOn))
                        {
                            if (validOn == null)
                            {
                                result = String.Format(
                                    "invalid validity information for license key {0}",
                                    keyId);

                                return ReturnCode.Error;
                            }

                            result = new Result(validOn);
                        }
                        else
                        {
                            result = String.Format(
                                "cannot retrieve validity information for license key {0}",
                                keyId);

                            return ReturnCode.Error;
                        }

                        return ReturnCode.Ok;
                    }
                case "attributes":
                    {
                        // attributes takes exactly two words and no key. The list from
                        // VerifyKeyAttributes becomes the result, and a null list becomes an
                        // error.
                        if (argumentCount != 2)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        StringList list = LicenseManager.VerifyKeyAttributes();

                        if (list == null)
                        {
                            result = "cannot verify license key attributes";
                            return ReturnCode.Error;
                        }

                        result = list;
                        return ReturnCode.Ok;
                    }
                case "name":
                    {
                        // name follows the same pattern as issuer, with the same count limit and
                        // boolean positions. The difference is that a non-null name at position 3
                        // must pass VerifyCertificateName instead of a host check.
                        if (argumentCount > 6)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        string name = StringHolder.Text;

                        if (argumentCount >= 4)
                        {
                            name = ArgumentList.GetStringRepresentation(
                                arguments, 3);

                            if (StringOps.IsNeutral(name))
                                name = StringHolder.Text;

                            if (name != null)
                            {
                                if (!SharedStringOps.VerifyCertificateName(
                                        name, false, false, ref result))
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        bool validate = DefaultValidate;

                        if (argumentCount >= 5)
                        {
                            value = ArgumentList.GetStringRepresentation(
                                arguments, 4);

                            if (StringOps.IsNeutral(value))
                                value = StringHolder.Text;

                            if (value != null)
                            {
                                if (StringList.ParseBoolean(
                                        value, ValueFlags.AnyBoolean,
                                        cultureInfo, ref validate,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        bool withdrawn = DefaultWithdrawn;

                        if (argumentCount == 6)
                        {
                            value = ArgumentList.GetStringRepresentation(
                                arguments, 5);

                            if (StringOps.IsNeutral(value))
                                value = StringHolder.Text;

                            if (value != null)
                            {
                                if (StringList.ParseBoolean(
                                        value, ValueFlags.AnyBoolean,
                                        cultureInfo, ref withdrawn,
                                        ref result) != ReturnCode.Ok)
                                {
                                    return ReturnCode.Error;
                                }
                            }
                        }

                        // As with issuer, the verdict from VerifyKeyName is the result value and
                        // the return code is Ok.
                        result = LicenseManager.VerifyKeyName(
                            keyId.Value, name, validate, withdrawn);

                        return ReturnCode.Ok;
                    }
                // -filesystemconnection needs exactly three words and returns the triplet from
                // VerifyKeyId itself as the result.
                case "-filesystemconnection":
                    {
                        if (argumentCount != 3)
                        {
                            result = String.Format(
                                "wrong # args: should be \"{0} " +
                                "key ?options ...?\" or \"{0} " +
                                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                                "key start\" or \"{0} " +
                                "key issuedOn ?options ...?\" or \"{0} " +
                                "key expiresOn ?options ...?\" or \"{0} " +
                                "key validOn ?options ...?\" or \"{0} " +
                                "key attributes ?options ...?\" or \"{0} " +
                                "key name ?validate? ?withdrawn?\"",
                                arguments[0]);

                            return ReturnCode.Error;
                        }

                        AnyTriplet<string, bool, bool> keyPair =
                            LicenseManager.VerifyKeyId(keyId.Value, ref result);

                        if (keyPair == null)
                            return ReturnCode.Error;

                        result = new Result(keyPair);
                        return ReturnCode.Ok;
                    }
            }

            // This is reached only when the resolved subcommand matches none of the cases, and it
            // reports the full usage text.
            result = String.Format(
                "wrong # args: should be \"{0} " +
                "key ?options ...?\" or \"{0} " +
                "key issuer ?issuer? ?validate? ?withdrawn?\" or \"{0} " +
                "key start\" or \"{0} " +
                "key issuedOn ?options ...?\" or \"{0} " +
                "key expiresOn ?options ...?\" or \"{0} " +
                "key validOn ?options ...?\" or \"{0} " +
                "key attributes ?options ...?\" or \"{0} " +
                "key name ?validate? ?withdrawn?\"",
                arguments[0]);

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ListComponents(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // No positional words are accepted after the command name.
            if (argumentCount != 1)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licensingInfo, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The list starts as StringListHolder.Strings and is filled by
            // FileHashes.GetComponents. It is then normalized in place before being returned as
            // the result.
            StringList list = StringListHolder.Strings;

            if (FileHashes.GetComponents(
                    interpreter, clientData,
                    ref list, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ListNormalizer.Normalize(ref list);

            result = list;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ListContextVariables(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // No positional words are accepted after the command name.
            if (argumentCount != 1)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(
                    licensingInfo, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The result is whatever ClientDataChecker.NormalizeNames returns for the identifier's
            // IsExpired value.
            result = ClientDataChecker.NormalizeNames(licensingInfo.IsExpired);

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode MatchPlatform(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // Exactly one positional word is required. The match mode travels inside that word,
            // not as a separate argument.
            if (argumentCount != 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} " +
                    "platform ?matchMode?\"", arguments[0]);

                return ReturnCode.Error;
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            // The word is split on PatternSeparator. Element 0 is the pattern and element 1, if
            // present, names the match mode. For example, a split giving "win*" and "Glob"
            // glob-matches "win*" against StringList.Platform.
            StringList patterns = StringListHolder.Strings;

            if (HostOps.MaybeSplitPatterns(
                    interpreter, ArgumentList.GetStringRepresentation(
                    arguments, 1), PatternSeparator,
                    Length.Invalid, true, ref patterns,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            //
            // BUGFIX: Due to the fact that the host CLR may interpret scripts
            //         in a different thread, we must make sure to capture
            //         and save this script thread's culture prior to calling
            //         into ObjectOps.GetEnumMaybe() (it uses the current
            //         thread culture for parsing).
            //
            CultureInfo cultureInfo = licensingInfo.CultureInfo;

            MatchMode matchMode = DefaultMatchMode;

            string value;

            // The mode is parsed only when a second element exists. Otherwise DefaultMatchMode
            // applies.
            if (patterns.Count > 1)
            {
                value = patterns[1];

                if (StringOps.IsNeutral(value))
                    value = StringHolder.Text;

                if (value != null)
                {
                    object enumValue = ObjectOps.GetEnumMaybe(
                        interpreter, typeof(MatchMode), matchMode, value,
                        cultureInfo, true, false, false, ref result);

                    if (Value.GetEnum(enumValue) == null)
                        return ReturnCode.Error;

                    matchMode = (MatchMode)enumValue;
                }
            }

            // An empty split skips matching entirely and returns true, so an empty specification
            // matches any platform.
            if (patterns.Count > 0)
            {
                switch (matchMode)
                {
                    // Exact mode compares StringList.Platform with the pattern using
                    // StringList.Equals.
                    case MatchMode.Exact:
                        {
                            if (StringList.Equals(
                                    StringList.Platform, patterns[0]))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }

                            return ReturnCode.Ok;
                        }
                    // Glob mode matches the whole platform string, starting at offset 0 in both
                    // strings.
                    case MatchMode.Glob:
                        {
                            if (Glob.Match(
                                    interpreter, StringList.Platform, 0,
                                    patterns[0], 0, false))
                            {
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }

                            return ReturnCode.Ok;
                        }
                    // Regex.Match throws for a malformed pattern. The catch turns that exception
                    // into an error result instead of letting it escape the command.
                    case MatchMode.RegExp:
                        {
                            try
                            {
                                Match match = Regex.Match(
                                    StringList.Platform, patterns[0]);

                                if ((match != null) && (match.Success))
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }

                                return ReturnCode.Ok;
                            }
                            catch (Exception e)
                            {
                                result = ResultOps.FromException(e);
                                return ReturnCode.Error;
                            }
                        }
                    // Any other MatchMode value is rejected, and the mode is named in the message.
                    default:
                        {
                            result = String.Format(
                                "invalid match mode {0}", matchMode);

                            return ReturnCode.Error;
                        }
                }
            }
            else
            {
                result = true;
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode MaybeEvaluate(
            Interpreter interpreter,   /* in */
            IClientData clientData,    /* in */
            ArgumentList arguments,    /* in */
            ref Result result          /* out */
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

            int argumentCount = Vars.Argument.GetCountWithoutOptions(
                arguments);

            // The script word is required, and one optional word may follow it.
            if ((argumentCount < 2) || (argumentCount > 3))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} script " +
                    "?result? ?nsList?\"",
                    arguments[0]);

                return ReturnCode.Error;
            }

            if (argumentCount == 3)
            {
                // A third word is accepted only when MatchTcl matches it against "nsList". Any
                // other text is rejected before anything is read or run.
                if (!StringOps.MatchTcl(
                        ArgumentList.GetStringRepresentation(
                        arguments, argumentCount - 1), "nsList"))
                {
                    result = "unsupported value type";
                    return ReturnCode.Error;
                }
            }

            LicenseIdentifier licensingInfo = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (licensingInfo == null)
            {
                result = "invalid licensing information";
                return ReturnCode.Error;
            }

            // The label combines the identifier's Location, the literal "ObjectId" and
            // LicenseKeyContextVariable into one list, and it is passed to the boolean read below.
            string label = StringList.MakeList(
                licensingInfo.Location, "ObjectId",
                LicenseKeyContextVariable);

            //
            // BUGFIX: Due to the fact that the host CLR may interpret scripts
            //         in a different thread, we must make sure to capture
            //         and save this script thread's culture prior to calling
            //         into ObjectOps.GetBoolMaybe() (it uses the current
            //         thread culture for parsing).
            //
            CultureInfo cultureInfo = licensingInfo.CultureInfo;

            bool useScript2 = false;

            // GetBoolFromInStandardInput sets useScript2 from the script word at position 1 and
            // the label, parsing with the captured culture. A failure returns its error.
            if (HostOps.GetBoolFromInStandardInput(
                    interpreter, cultureInfo,
                    ArgumentList.GetStringRepresentation(arguments, 1),
                    label, ref useScript2,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // When the flag is false and a third word was given, the command returns Ok without
            // evaluating the script.
            if (!useScript2 && argumentCount != 2)
                return ReturnCode.Ok;

            // Both branches evaluate the script at position 1: when the flag is set it is chosen
            // directly, and otherwise argumentCount is 2 here, so argumentCount - 1 picks position
            // 1 as well.
            return SharedScriptOps.Evaluate(
                interpreter, ArgumentList.GetStringRepresentation(
                arguments, useScript2 ? 1 : argumentCount - 1),
                ref result);
        }
        #endregion
    }
}
