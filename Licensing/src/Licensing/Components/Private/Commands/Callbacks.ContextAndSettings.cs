/*
 * Implements the licensing sub-commands as static callbacks, each taking the interpreter, the
 * client data and the argument list, and reporting through a ReturnCode plus the ref result. Every
 * callback follows the same path: it rejects a null interpreter or argument list, checks the
 * argument count, and resolves a LicenseIdentifier from the client data through
 * ClientContextFactory. Most callbacks then require LicenseIdentifier.Verify to succeed before
 * doing any work; RequireVariable and RequireVersion skip that step. The remaining work reads
 * operands starting at index 2 and relies on state carried by the LicenseIdentifier, such as
 * CultureInfo, IsExpired, IsOffline and its plugin data. On failure, result holds an error
 * message, either built here through Engine or left by the callee that failed.
 */
namespace Licensing.Components.Private.Commands
{
    #region Using Directives
    using System;
    using System.Globalization;
    using System.Security.Cryptography.X509Certificates;

    using App.Licensing;

    using Eagle._Attributes;
    using Eagle._Components.Public;
    using Eagle._Components.Public.Delegates;
    using Eagle._Components.Public.Delegates.Plugin;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    #endregion

    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        #region Manual Command Support
        /// <summary>
        /// Builds a list of store location names, checks each one, and fetches a certificate for
        /// each location through DefaultProviderOneHundredThirtySix.GetCertificate. From each
        /// certificate found it collects the key produced by InstanceHolder134.GetCertificateKey.
        /// On success the result is the collected keys, in the same order as the location list.
        /// </summary>
        public static ReturnCode RequireTrusted(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // The interpreter is checked first so later steps, such as the
            // EmberFifth.IsAllowedStoreLocation call, can pass it on without their own null
            // checks.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            // The null check has to come before arguments.Count is read below.
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // The first two arguments come before the operands, so a count of 2 means no operands
            // and 4 is the largest allowed. Only a count of exactly 4 reads the operand at index
            // 2; with 3 arguments that operand is accepted but never read.
            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "?cert?thumbprint ?returnNames?", "requiretrusted",
                    "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            // If the client data does not resolve to a LicenseIdentifier, the command fails here
            // and no store is touched.
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            ReturnCode code;

            // Verification must pass before any store is queried. On failure, result keeps
            // whatever message Verify wrote, and Error is returned.
            code = LicenseIdentifier.Verify(client, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            // StringHolder.Text is the default. When it is null and no operand replaces it, the
            // two fallback store names are used instead of a single entry.
            string classification = StringHolder.Text;

            if (argumentCount == 4)
            {
                classification = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 2));

                // An empty operand falls back to the default rather than being passed on. A
                // non-empty one goes through SharedHolder093.NormalizeValue before it is used as a
                // location name.
                if (!String.IsNullOrEmpty(classification))
                {
                    classification = SharedHolder093.NormalizeValue(
                        classification);
                }
                else
                {
                    classification = StringHolder.Text;
                }
            }

            // The list holds either the one chosen name or the two fallbacks, machine store first
            // and file store second. For example, with two arguments and a null default, the loop
            // below runs twice, in that order.
            StringList list = new StringList();

            if (classification != null)
            {
                list.Add(classification);
            }
            else
            {
                list.Add(InstanceHolder018.GetMachineStoreName());
                list.Add(AssemblyLocator.GetFileStoreName());
            }

            // names starts as StringListHolder.Strings and is created only when a key must be
            // added to it. If no certificate yields a key, the result is that starting value as it
            // was.
            StringList names = StringListHolder.Strings;
            X509Certificate2 certificate;
            string thisThumbprint;

            foreach (string storeLocationName in list)
            {
                // An empty entry fails the whole command. This check covers the fallback names as
                // well as a supplied operand.
                if (String.IsNullOrEmpty(storeLocationName))
                {
                    result = Engine.GetInvalidArgumentTypeError(
                        "store location", "wrong number of elements");

                    return ReturnCode.Error;
                }

                // Two checks return the same "not supported" message: first the name must pass
                // UndoStack.IsValidName, then the interpreter must allow that location. The first
                // entry that fails overwrites result, so any keys already collected are discarded.
                if (!UndoStack.IsValidName(storeLocationName))
                {
                    result = Engine.GetOperatorNotSupportedErrorMessage(
                        storeLocationName, "store location");

                    return ReturnCode.Error;
                }

                if (!EmberFifth.IsAllowedStoreLocation(interpreter,
                        storeLocationName))
                {
                    result = Engine.GetOperatorNotSupportedErrorMessage(
                        storeLocationName, "store location");

                    return ReturnCode.Error;
                }

                // The certificate is reset to SharedHolder342.SigningCertificate on every pass.
                // Without this, the certificate found for the previous location would be handed to
                // the next GetCertificate call as its starting value.
                certificate = SharedHolder342.SigningCertificate;

                code = DefaultProviderOneHundredThirtySix.GetCertificate(
                    storeLocationName, true, ref certificate, ref result);

                // A failed lookup for any one location aborts the command, with result set by
                // GetCertificate.
                if (code != ReturnCode.Ok)
                    return ReturnCode.Error;

                // A location that yields no certificate is skipped silently and is not treated as
                // an error.
                if (certificate != null)
                {
                    thisThumbprint = InstanceHolder134.GetCertificateKey(
                        certificate, X509NameType.SimpleName, true);

                    // An empty key is dropped, so the result can have fewer entries than the
                    // location list.
                    if (!String.IsNullOrEmpty(thisThumbprint))
                    {
                        if (names == null)
                            names = new StringList();

                        names.Add(thisThumbprint);
                    }
                }
            }

            result = names;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RequireVariable(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // Checks that a variable name is both allowed for this client and present in the
            // interpreter. This callback does not call LicenseIdentifier.Verify. On success result
            // is left as the caller passed it.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Exactly one operand is accepted, the variable name at index 2.
            if (argumentCount != 3)
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name", "requirevariable", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            // The set of allowed names depends on whether the client is expired. A null set fails
            // the command rather than being treated as empty.
            StringList variableNames = ClientDataChecker.GetVariableNames(
                client.IsExpired);

            if (variableNames == null)
            {
                result = Engine.GetNullVariableNamesError();
                return ReturnCode.Error;
            }

            string name = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments, 2));

            // A name missing from the allowed set is rejected as not supported, even if a variable
            // with that name exists in the interpreter.
            if (!InstanceHolder355.Contains(variableNames, name))
            {
                result = Engine.GetOperatorNotSupportedErrorMessage(
                    name, "variable name");

                return ReturnCode.Error;
            }

            // The existence check passes VariableFlags.NoConvertMask. The not-found message is
            // built from whether the previous frames and the global frame are usable.
            if (InstanceHolder176.Exists(
                    interpreter, VariableFlags.NoConvertMask, name) != ReturnCode.Ok)
            {
                result = VariableOps.GenericNotFoundError(
                    "variable", name, interpreter.PreviousFramesAreUsable,
                    interpreter.GlobalFrameIsUsable, true, true);

                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RequireVerified(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // Works like RequireTrusted, but each entry is treated as a thumbprint: it is
            // validated, hashed with FileHashes.ComputeHash, and the hash is turned into a string.
            // On success there is exactly one signature for each entry in the list, in list order.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Same count rule as RequireTrusted: the operand at index 2 is read only when there
            // are exactly four arguments.
            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "?cert?thumbprint ?returnSignatures?", "requireverified",
                    "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            ReturnCode code;

            // Verification comes before any hashing. A failure returns Error, with result as
            // Verify left it.
            code = LicenseIdentifier.Verify(client, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            string thumbprint = StringHolder.Text;

            if (argumentCount == 4)
            {
                thumbprint = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 2));

                // An empty operand reverts to StringHolder.Text, and a non-empty one is normalized
                // with SharedHolder093.NormalizeValue, just as the store name is in
                // RequireTrusted.
                if (!String.IsNullOrEmpty(thumbprint))
                {
                    thumbprint = SharedHolder093.NormalizeValue(thumbprint);
                }
                else
                {
                    thumbprint = StringHolder.Text;
                }
            }

            StringList list = new StringList();

            // When the value is null, the machine and file store names become the entries, and
            // they must pass the same name and thumbprint checks as a supplied operand.
            if (thumbprint != null)
            {
                list.Add(thumbprint);
            }
            else
            {
                list.Add(InstanceHolder018.GetMachineStoreName());
                list.Add(AssemblyLocator.GetFileStoreName());
            }

            // A new list is used here, so the result never includes values left over from an
            // earlier call.
            StringList signatures = new StringList();
            byte[] thisSignature;

            foreach (string thumbprint2 in list)
            {
                if (String.IsNullOrEmpty(thumbprint2))
                {
                    result = Engine.GetInvalidArgumentTypeError(
                        "thumbprint", "wrong number of elements");

                    return ReturnCode.Error;
                }

                // Each entry must pass UndoStack.IsValidName and then
                // WipeTransition.IsValidThumbprint. The first entry that fails ends the command
                // with its own error message.
                if (!UndoStack.IsValidName(thumbprint2))
                {
                    result = Engine.GetOperatorNotSupportedErrorMessage(
                        thumbprint2, "store location");

                    return ReturnCode.Error;
                }

                if (!WipeTransition.IsValidThumbprint(thumbprint2))
                {
                    result = Engine.GetUnrecognizedVersionErrorMessage(
                        thumbprint2, "thumbprint");

                    return ReturnCode.Error;
                }

                // A null hash means ComputeHash failed and has already put its error into result,
                // so the command simply returns Error.
                thisSignature = FileHashes.ComputeHash(thumbprint2, ref result);

                if (thisSignature == null)
                    return ReturnCode.Error;

                // The true flag passed to FlagConverter.BytesToString sets how the bytes are
                // formatted. Every signature in the list uses the same format.
                signatures.Add(FlagConverter.BytesToString(thisSignature, true));
            }

            result = signatures;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RequireVersion(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // Checks the client against a version range and returns the bounds that were used.
            // This callback does not call LicenseIdentifier.Verify; the range check in
            // LicenseIdentifier.CheckVersion is the only gate.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // With 2 arguments both bounds come from the client. With 3, index 2 replaces the
            // minimum. With 4, index 3 also replaces the maximum.
            if ((argumentCount < 2) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "?minimumVersion? ?maximumVersion?", "requireversion",
                    "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            // The client's culture is used to parse both version operands, so the same text can
            // parse differently for different clients.
            CultureInfo cultureInfo = client.CultureInfo;

            Version minimumVersion = client.MinVersion;

            if (argumentCount >= 3)
            {
                string value = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 2));

                // An empty operand is replaced by StringHolder.Text. If that is null, parsing is
                // skipped and the client's own bound stays in place.
                if (String.IsNullOrEmpty(value))
                {
                    value = StringHolder.Text;
                }

                if (value != null)
                {
                    // A parse failure returns Error, with result set by StringToVersion. The bound
                    // passed by ref is only relied on after a successful parse.
                    if (InstanceHolder145.StringToVersion(value, cultureInfo,
                            ref minimumVersion, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            Version maximumVersion = client.MaxVersion;

            if (argumentCount == 4)
            {
                string value = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 3));

                if (String.IsNullOrEmpty(value))
                {
                    value = StringHolder.Text;
                }

                if (value != null)
                {
                    if (InstanceHolder145.StringToVersion(value, cultureInfo,
                            ref maximumVersion, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            // Both bounds must be settled before this call. It fails the command if the client
            // falls outside the range, and result holds CheckVersion's message.
            if (LicenseIdentifier.CheckVersion(client, minimumVersion,
                    maximumVersion, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The result lists the bounds actually used, minimum first. For example, with four
            // arguments and operands "1.0" and "", the list holds the parsed 1.0 and then
            // client.MaxVersion, unless StringHolder.Text supplies text for the maximum.
            result = MantleFourth.MakeList(
                new object[] { minimumVersion, maximumVersion });

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RestoreContextVariables(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // After verification, this hands the name operand to
            // ClientDataChecker.RestoreContextVariables along with the client's expired state and
            // fixed flags. On success the result is the line number the callee reports.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Exactly one operand, the name at index 2, is accepted.
            if (argumentCount != 3)
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name", "restrorecontextvariables", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // errorLine starts at 0 and is filled in by the callee. On failure, result holds the
            // callee's error and errorLine is not returned.
            int errorLine = 0;

            if (ClientDataChecker.RestoreContextVariables(
                    interpreter, clientData, QuillSixth.ArgumentStringReader(
                        PrismFirst.GetArgument(arguments, 2)), client.IsExpired,
                    true, true, false, true, ref errorLine,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            result = errorLine;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ReturnBackNow(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // After verification, this returns either the value SharedHolder319 derives from the
            // single optional operand, or null when no operand is given.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Two or three arguments are accepted, so at most one operand, at index 2, is read.
            if ((argumentCount < 2) || (argumentCount > 3))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "?-force bool?", "returnbacknow", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            if (argumentCount == 3)
            {
                result = SharedHolder319.GetValue(
                    PrismFirst.GetArgument(arguments, 2));
            }
            else
            {
                // With no operand the result is explicitly set to null, so any value the caller
                // passed in through result is not returned.
                result = null;
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode SaveContextVariables(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // After verification, this passes the client's plugin data, culture, expired state and
            // offline state to ClientDataChecker.SaveContextVariables, together with the name at
            // index 2. It returns the line number the callee reports.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name", "savecontextvariables", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // As in RestoreContextVariables, errorLine is returned only when the save succeeds.
            int errorLine = 0;

            if (ClientDataChecker.SaveContextVariables(
                    interpreter, OutlineRenderer.GetPluginData(client), clientData,
                    QuillSixth.ArgumentStringReader(
                        PrismFirst.GetArgument(arguments, 2)),
                    client.CultureInfo, client.IsExpired, true,
                    client.IsOffline, ref errorLine,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            result = errorLine;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode SetConfiguration(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // A key alone reads a configuration value; a key with a value writes it. Both paths
            // run only after the client has been verified.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "key ?value?", "setconfiguration", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string key = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments, 2));

            if (argumentCount == 4)
            {
                string value = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 3));

                // On a successful write, the result is the value that was written. On failure,
                // result keeps the message from client.SetConfiguration.
                if (client.SetConfiguration(key, value, ref result) == ReturnCode.Ok)
                {
                    result = value;
                    return ReturnCode.Ok;
                }

                return ReturnCode.Error;
            }
            else if (client.GetConfiguration(key, out string value1) && (value1 != null))
            {
                result = value1;
                return ReturnCode.Ok;
            }

            result = Engine.GetInvalidArgumentValueErrorMessage(null, null, key);
            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode SetData(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // Reads or writes named data in an application domain found from the client's plugin
            // data. The stored name is built from the name operand by UmbraSeventh.Format together
            // with two values from InstanceHolder047 and InstanceHolder367.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name ?value?", "setdata", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            AppDomain domain = AppDomainResolver.GetDomain(
                OutlineRenderer.GetPluginData(client));

            // Without a domain, neither the read path nor the write path can run, so the command
            // fails before any operands are read.
            if (domain == null)
            {
                result = Engine.GetCannotBePerformedErrorMessage(
                    "application domain not found",
                    "querying application domains");

                return ReturnCode.Error;
            }

            string name = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments, 2));

            if (argumentCount == 4)
            {
                Argument argument = PrismFirst.GetArgument(arguments, 3);

                // When the value argument is null, EmptyObjects.Value is stored in its place.
                object value = (argument != null) ?
                    ArgumentValues.GetValue(argument) : EmptyObjects.Value;

                try
                {
                    DataSetter.SetData(domain, UmbraSeventh.Format(
                        name, InstanceHolder047.GetValue(),
                        InstanceHolder367.GetValue()), value);

                    return ReturnCode.Ok;
                }
                catch (FormatException e)
                {
                    TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                        TracePriority.DatabaseError);

                    result = Engine.GetCannotBeConvertedErrorMessage(
                        "variable name", name, null, null);
                }
                catch (AppDomainUnloadedException e)
                {
                    TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                        TracePriority.DatabaseError);

                    result = Engine.GetWouldBlockErrorMessage(
                        "variable name", name, "getting data from untrusted domain");
                }
            }
            else
            {
                try
                {
                    object value = SharedHolder037.GetData(domain,
                        UmbraSeventh.Format(name, InstanceHolder047.GetValue(),
                            InstanceHolder367.GetValue()));

                    // The read succeeds only when NullChecks.ErrorFromArray returns non-null for
                    // the fetched value. In that case the value is converted with
                    // ObjectResults.FromObjectArray; any other value produces an invalid-value
                    // error.
                    if (NullChecks.ErrorFromArray(value) != null)
                    {
                        result = ObjectResults.FromObjectArray(value);
                        return ReturnCode.Ok;
                    }

                    result = Engine.GetInvalidArgumentValueErrorMessage(
                        "variable name", null, name);
                }
                catch (FormatException e)
                {
                    TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                        TracePriority.DatabaseError);

                    result = Engine.GetCannotBeConvertedErrorMessage(
                        "variable name", name, null, null);
                }
                catch (AppDomainUnloadedException e)
                {
                    TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                        TracePriority.DatabaseError);

                    result = Engine.GetWouldBlockErrorMessage(
                        "variable name", name, "getting data from untrusted domain");
                }
            }

            // This is reached only by a failed read or a caught exception. Every successful path
            // returns earlier.
            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode SetEnvironment(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // With a name alone, this reads an entry through the DefaultProvider helpers. With a
            // name and a value, it either updates the entry or, when the value ends up null,
            // unsets an entry that already exists.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name ?value?", "setenvironment", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string name = QuillSixth.ArgumentStringReader(
                PrismFirst.GetArgument(arguments, 2));

            if (argumentCount == 4)
            {
                string value = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 3));

                // An empty value is replaced by StringHolder.Text. Whether that replacement is
                // null decides between the update path and the unset path.
                if (String.IsNullOrEmpty(value))
                {
                    value = StringHolder.Text;
                }

                if (value != null)
                {
                    // A successful update returns the value that was written. A failed one
                    // produces a cannot-be-set error that names both the value and the name.
                    if (DefaultProviderFourteen.Update(name, value))
                    {
                        long id = Timestamps.GetCurrentThreadId();
                        result = value;
                        return ReturnCode.Ok;
                    }

                    result = Engine.GetCannotBeSetErrorMessage(null, value, name);
                }
                else if (DefaultProviderOneHundredThirtyEight.Exists(name))
                {
                    if (InstanceHolder030.Unset(name))
                    {
                        long id = Timestamps.GetCurrentThreadId();
                        result = String.Empty;
                        return ReturnCode.Ok;
                    }

                    result = Engine.GetCannotBeSetErrorMessage(null, null, name);
                }
                else
                {
                    // A null value for a name that does not exist is rejected as an invalid value.
                    result = Engine.GetInvalidArgumentValueErrorMessage(
                        "value", null, name);
                }
            }
            else if (DefaultProviderOneHundredThirtyEight.Exists(name))
            {
                // A name that exists but has a null value from
                // DefaultProviderOneHundredTwentyTwo.Get is reported as "cannot be obtained", not
                // returned as empty.
                string path = DefaultProviderOneHundredTwentyTwo.Get(name);

                if (path != null)
                {
                    result = path;
                    return ReturnCode.Ok;
                }

                result = Engine.GetCannotBeObtainedErrorMessage(null, name);
            }
            else
            {
                result = Engine.GetInvalidArgumentValueErrorMessage(
                    "name", null, name);
            }

            // Every error branch above sets result and then falls through to this return.
            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode SetVariable(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            #region Check Interpreter
            // After verification, this writes or reads a variable through the LicenseIdentifier,
            // with the name at index 2. Four arguments mean a write with the value at index 3, and
            // three mean a read.
            if (interpreter == null)
            {
                result = Engine.GetNullInterpreterError();
                return ReturnCode.Error;
            }
            #endregion

            #region Check Arguments
            if (arguments == null)
            {
                result = Engine.GetNullArgumentListError();
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = Engine.GetOperatorExpectedErrorMessage(
                    "name ?value?", "setvariable", "licensing");

                return ReturnCode.Error;
            }
            #endregion

            #region Check Client Data
            LicenseIdentifier client = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (client == null)
            {
                result = Engine.GetClientDataNotFoundError();
                return ReturnCode.Error;
            }
            #endregion

            if (LicenseIdentifier.Verify(
                    client, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            if (argumentCount == 4)
            {
                string value = QuillSixth.ArgumentStringReader(
                    PrismFirst.GetArgument(arguments, 3));

                // A successful write returns the value that was written. On failure, result holds
                // the message from client.SetVariable.
                if (client.SetVariable(
                        interpreter, QuillSixth.ArgumentStringReader(
                            PrismFirst.GetArgument(arguments, 2)),
                        value, ref result) == ReturnCode.Ok)
                {
                    result = value;
                    return ReturnCode.Ok;
                }
            }
            else
            {
                // The read places its value in localResult, which starts from ResultHolder.Result,
                // and places any error in result. Only a successful read copies localResult into
                // result.
                Result localResult = ResultHolder.Result;

                if (client.GetVariable(interpreter, QuillSixth.ArgumentStringReader(
                            PrismFirst.GetArgument(arguments, 2)),
                        ref localResult, ref result) == ReturnCode.Ok)
                {
                    result = localResult;
                    return ReturnCode.Ok;
                }
            }

            // Both a failed write and a failed read end here, with result as the client method
            // left it.
            return ReturnCode.Error;
        }
        #endregion
    }
}
