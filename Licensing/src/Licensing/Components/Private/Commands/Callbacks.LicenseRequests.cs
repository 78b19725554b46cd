/*
 * Script command callbacks for a license server, each taking the interpreter, client data,
 * argument list and a ref result, and each reporting failure by putting a message or exception in
 * result and returning ReturnCode.Error. Every one checks the interpreter, the argument list and
 * its count, then takes a LicenseIdentifier from the client data and uses its culture and text
 * encoding for the calls it makes. MakeUriRequest fetches container text through
 * UriResponse.GetContainer and can fetch a second one to feed CipherOps.Create. RemoveLicense and
 * RequestLicense turn an id into a Guid and then remove it or send a license request for it.
 * JoinUriParts builds a URI from a base, a part and optional query pairs, and no state is shared
 * between the callbacks.
 */
#region Harpy Libraries
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Components.Private.Delegates;
using Plugin = Eagle._Components.Public.Plugin;
using Eagle._Interfaces.Public;
using Eagle._Containers.Public;
using Licensing.Components.Private;
using Licensing.Components.Public;
using App.Licensing;
#endregion

#region System Libraries
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
#endregion

namespace Licensing.Components.Private.Commands
{
    internal static partial class Callbacks
    {
        #region License Vending Machine Functions (Server-Side)
        /// <summary>
        /// Operands start at index 2: an absolute URI there, an optional id at index 3 and optional
        /// flags at index 4. The result is the first container text, or a three-element list when a
        /// comment is given.
        /// </summary>
        public static ReturnCode MakeUriRequest(
            Interpreter interpreter,     /* in */
            IClientData clientData,      /* in */
            ArgumentList arguments,      /* in */
            ref Result result            /* out */
            )

        {
            // The null guards come first so that later dereferences of interpreter and arguments
            // cannot fail, and each guard reports a fixed message.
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

            // The count includes the two leading arguments, which are not read here, so a call
            // with only the uri operand has a count of 3 and passes, while a count of 6 or more is
            // rejected before any lookup.
            if ((argumentCount < 3) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} uri creator " +
                    "timeStamp ?id? ?comment? ?publicKey?\"",
                    GetOperationName(arguments));

                return ReturnCode.Error;
            }

            // The license comes from the client data. A null license stops the command, and so
            // does one that fails LicenseIdentifier.Verify, which leaves its own message in
            // result.
            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (license == null)
            {
                result = "invalid license";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The license culture is passed to every parser below.
            CultureInfo cultureInfo = license.CultureInfo;

            ///////////////////////////////////////////////////////////////////

            Uri uri = null;

            // TryGetUri is asked for an absolute URI, so a relative one fails here with its error
            // left in result.
            if (Value.TryGetUri(arguments[2].String, UriKind.Absolute,
                    cultureInfo, ref uri, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            string idString = null;

            // An empty id is turned into null, so GetContainer gets null rather than an empty
            // string.
            if (argumentCount >= 4)
            {
                idString = arguments[3].String;

                if (String.IsNullOrEmpty(idString))
                    idString = null;
            }

            ///////////////////////////////////////////////////////////////////

            bool noAdjust = false;

            // Flags at index 4 are optional. When present and non-empty they are parsed with
            // ValueFlags.AllowAdjustFlags into noAdjust, which otherwise stays false and is handed
            // to both GetContainer calls.
            if (argumentCount >= 5)
            {
                string flags = arguments[4].String;

                if (String.IsNullOrEmpty(flags))
                    flags = null;

                if (flags != null)
                {
                    if (Value.TryParseValueFlags(flags,
                            ValueFlags.AllowAdjustFlags, cultureInfo,
                            ref noAdjust, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            ///////////////////////////////////////////////////////////////////

            string comment = null;

            if (argumentCount == 6)
            {
                comment = arguments[5].String;

                if (String.IsNullOrEmpty(comment))
                    comment = null;
            }

            ///////////////////////////////////////////////////////////////////

            string localAlgorithm = null;
            StringDictionary localOptions = null;

            if (argumentCount >= 5)
            {
                localAlgorithm = arguments[4].String;

                if (String.IsNullOrEmpty(localAlgorithm))
                    localAlgorithm = null;

                if (localAlgorithm != null)
                {
                    if (AppDomainOps.GetOption(
                            interpreter, localAlgorithm, ref localOptions,
                            ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            ///////////////////////////////////////////////////////////////////

            string environmentVariables = null;

            // This is the first fetch. The request URI, id, options, license encoding, comment and
            // level go to UriResponse.GetContainer, which writes the container text to
            // environmentVariables; the null and false inputs are fixed for this command.
            if (UriResponse.GetContainer(
                    interpreter,                 /* in */
                    uri,                         /* in */
                    null,                        /* in */
                    idString,                    /* in */
                    localOptions,                /* in */
                    license.TextEncoding,        /* in */
                    comment,                     /* in */
                    license.Level,               /* in */
                    false,                       /* in */
                    noAdjust,                    /* in */
                    ref environmentVariables,    /* out */
                    ref result                   /* out */
                ) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // Without a comment the command ends here and returns the container text unchanged;
            // the second fetch and the cipher steps below run only when a comment is given.
            if (comment == null)
            {
                result = environmentVariables;
                return ReturnCode.Ok;
            }

            // The comment is passed through ClientData.GetUserName and becomes the comment of the
            // second fetch, while the request URI text goes through the same call to form that
            // fetch's URI.
            string userName = ClientData.GetUserName(
                comment);

            Uri containerUri = null;

            // WebOps.GetUri reports failure only as false with no message, so a fixed text is set
            // here.
            if (!WebOps.GetUri(ClientData.GetUserName(uri.ToString()),
                    UriKind.Absolute, ref containerUri))
            {
                result = "invalid container uri";
                return ReturnCode.Error;
            }


            string localComment = null;

            // The second fetch reuses the id, options, flags and license settings of the first,
            // but writes its text to localComment.
            if (UriResponse.GetContainer(
                    interpreter,                 /* in */
                    containerUri,                /* in */
                    null,                        /* in */
                    idString,                    /* in */
                    localOptions,                /* in */
                    license.TextEncoding,        /* in */
                    userName,                    /* in */
                    license.Level,               /* in */
                    false,                       /* in */
                    noAdjust,                    /* in */
                    ref localComment,            /* out */
                    ref result                   /* out */
                ) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            byte[] bytes = null;
            // localComment is base64-decoded using the license encoding, level and lock state, and
            // the bytes become the fifth input to CipherOps.Create.
            if (!WebOps.DecodeBase64(interpreter, license.TextEncoding,
                    localComment, license.Level, license.IsLocked,
                    ref bytes, ref result))
            {
                return ReturnCode.Error;
            }

            byte[] rawBytes = null;

            // The first container text must itself be base64. FromBase64String throws on null or
            // malformed input, and the exception object is returned as the result.
            try
            {
                rawBytes = System.Convert.FromBase64String(environmentVariables);
            }
            catch (Exception e)
            {
                result = e;
                return ReturnCode.Error;
            }

            byte[] cipherBytes = null;
            IKeyFile keyFile = null;

            // CipherOps.Create combines the license product, signature and items with both decoded
            // buffers, yielding the cipher bytes and an IKeyFile that are both used below.
            if (CipherOps.Create(
                    license.Product, license.Signature, rawBytes,
                    license.Items, bytes,
                    ref cipherBytes, ref keyFile,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            string pack;

            // When SharedStringOps.Seal is non-null it is added to the key file as an Environment
            // entity before the result is built; a failure there aborts with no partial result.
            pack = SharedStringOps.Seal;

            if (pack != null)
            {
                if (EntityOps.AddText(keyFile, pack,
                        EntityType.Environment, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            // The result order is fixed: the encoded cipher bytes, then the first container text
            // as received, then the second container text, so callers can read the list by
            // position.
            result = StringList.MakeList(
                WebOps.Encode(cipherBytes), environmentVariables,
                localComment);

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RemoveLicense(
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Exactly one operand is accepted, the id at index 2; the count of 3 includes the two
            // leading arguments.
            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} id\"",
                    GetOperationName(arguments));

                return ReturnCode.Error;
            }

            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (license == null)
            {
                result = "invalid license";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = license.CultureInfo;

            ///////////////////////////////////////////////////////////////////

            Guid id = Guid.Empty;

            // The id text is parsed into a Guid using the license culture, and on failure the
            // parser's message is returned.
            if (LicenseIdentifier.TryParse(arguments[2].String,
                    cultureInfo, ref id, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // LicenseData.Remove reports success as a bool. On success result is cleared to an
            // empty string; on failure whatever Remove placed in result is returned with Error.
            if (LicenseData.Remove(id, ref result))
            {
                result = String.Empty;
                return ReturnCode.Ok;
            }

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode RequestLicense(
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Three to five arguments are accepted, with the id at index 2 required; index 3 is
            // only read when index 4 is also present.
            if ((argumentCount < 3) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} id ?licenseType? ?name?\"",
                    GetOperationName(arguments));

                return ReturnCode.Error;
            }

            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (license == null)
            {
                result = "invalid license";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(license, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = license.CultureInfo;

            ///////////////////////////////////////////////////////////////////

            Guid id = Guid.Empty;

            if (LicenseIdentifier.TryParse(arguments[2].String,
                    cultureInfo, ref id, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            Uri url = null;

            // A non-empty operand at index 4 is taken as an absolute URI and skips the assembly
            // lookup below.
            if (argumentCount >= 5)
            {
                string argument = arguments[4].String;

                if (String.IsNullOrEmpty(argument))
                    argument = null;

                if (argument != null)
                {
                    if (Value.TryGetUri(argument, UriKind.Absolute,
                            cultureInfo, ref url, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            ///////////////////////////////////////////////////////////////////

            Assembly assembly = null;

            // Without a URI, the address comes from an assembly version. With five arguments and
            // an empty index 4, a non-empty index 3 names an assembly found through the license's
            // interpreter; otherwise the release executable is used. For example, with three
            // arguments the release executable's version gives the URI.
            if (url == null)
            {
                if (argumentCount == 5)
                {
                    string name = arguments[3].String;

                    if (String.IsNullOrEmpty(name))
                        name = null;

                    if (name != null)
                    {
                        // A named assembly that cannot be found is an error; the code does not
                        // fall back to the release executable.
                        assembly = AppDomainOps.GetAssembly(
                            name, license.GetInterpreter(), ref result);

                        if (assembly == null)
                        {
                            return ReturnCode.Error;
                        }
                    }
                }

                if (assembly == null)
                {
                    assembly = AssemblyOps.GetReleaseExecutable();
                }

                // GetUriFromVersion returns null on failure, with its message in result.
                url = AppDomainOps.GetUriFromVersion(assembly, cultureInfo,
                    ref result);

                if (url == null)
                {
                    return ReturnCode.Error;
                }
            }

            ///////////////////////////////////////////////////////////////////

            string output = null;

            // On success the request output replaces result; on failure result keeps the message
            // from LicenseRequest.
            if (AppDomainOps.LicenseRequest(
                    interpreter, url, license.TextEncoding,
                    id, license.Level, ref output,
                    ref result) == ReturnCode.Ok)
            {
                result = output;
                return ReturnCode.Ok;
            }

            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode JoinUriParts(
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} uri ?queryName? " +
                    "?queryCmd?\"",
                    GetOperationName(arguments));

                return ReturnCode.Error;
            }

            // Only the culture and text encoding are taken from the license here.
            LicenseIdentifier license = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (license == null)
            {
                result = "invalid license";
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = license.CultureInfo;

            ///////////////////////////////////////////////////////////////////

            Uri uri = null;

            if (Value.TryGetUri(arguments[2].String, UriKind.Absolute,
                    cultureInfo, ref uri, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            StringDictionary queryNameValues = null;

            // With five arguments, index 4 names an interpreter variable whose value text
            // ArrayOps.FromString reads as name/value pairs. A null return ends the command with
            // FromString's message in result.
            if (argumentCount == 5)
            {
                Result variableValue = null;

                if (interpreter.GetVariableValue(
                        VariableFlags.None, arguments[4].String,
                        ref variableValue, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                string value;

                value = variableValue.ToString();

                queryNameValues = ArrayOps.FromString(
                    value, false, ref result);

                if (queryNameValues == null)
                    return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            Uri containerUri = null;

            // PluginOps.MakeUri joins the base URI, the text at index 3 and any query pairs, using
            // the license text encoding and UriFlags.PartExistFail.
            if (PluginOps.MakeUri(
                    uri,                         /* in */
                    arguments[3].String,         /* in */
                    queryNameValues,             /* in */
                    license.TextEncoding,        /* in */
                    UriFlags.PartExistFail,      /* in */
                    ref containerUri,            /* out */
                    ref result                   /* out */
                ) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The result is whatever PluginOps.MakeResult renders for the built URI.
            result = PluginOps.MakeResult(containerUri);

            return ReturnCode.Ok;
        }
        #endregion
    }
}
