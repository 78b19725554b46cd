/*
 * Script commands for the interpreter that check their argument lists, run scripts, and answer
 * yes/no questions about the licensing context. Each method takes its first two arguments as the
 * command words, reads the others from index 2 on, and reports through a ReturnCode plus the
 * result passed by ref. Most of them get the shared LicenseIdentifier from the client data through
 * ClientContextFactory, and many then call LicenseIdentifier.Verify before they read or change it.
 * Some change flags on that shared object, so a later command sees the value an earlier one set.
 */
using System;
using System.Globalization;
using System.IO;
using App.Licensing;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using CallFrame = Eagle._Interfaces.Public.ICallFrame;
using ClientData = Eagle._Interfaces.Public.IClientData;
using Result = Eagle._Components.Public.Result;
using Engine = Eagle._Components.Public.Engine;
using StringList = Eagle._Containers.Public.StringList;
using ResultList = Eagle._Containers.Public.ResultList;

namespace Licensing.Components.Private.Commands
{
    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        /// <summary>
        /// Takes three or four arguments, the fourth being an optional result. It returns
        /// ReturnCode.Return rather than Ok, so the interpreter handles it like a return from the
        /// script that called it, carrying that value. Example: "cmd sub" gives Return with a null
        /// result, and "cmd sub oops" gives Return with "oops".
        /// </summary>
        public static ReturnCode ContinueWithNow(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Every command in this class starts with the same null checks on the interpreter and
            // the argument list, and each failure gives Error with a fixed message.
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

            // Index 1 holds the word shown in the usage message, so the optional result argument
            // can only sit at index 3.
            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} ?errorResult?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            // The shared LicenseIdentifier comes from the client data. Without it the command
            // fails before Verify is called.
            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            // Verify fills result with its own message on failure, and that message is what the
            // caller sees.
            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // With only three arguments the result is cleared, so no text is left over from
            // Verify.
            if (argumentCount == 4)
                 result = arguments[3];
            else result = null;

            return ReturnCode.Return;
        }

        /// <summary>
        /// Reads one boolean at index 2, stores it in IsPersistent on the shared identifier and
        /// returns the flag's value after the update. Example: "cmd sub true" gives Ok with a true
        /// result.
        /// </summary>
        public static ReturnCode EnableExtractAndApply(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} boolean\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = data.CultureInfo;

            bool? enabled = null;

            // Parsing uses the identifier's CultureInfo and accepts any boolean form that
            // ValueFlags.AnyBoolean allows. If parsing fails, the parser's message is left in
            // result.
            if (Value.GetBoolean2(
                    arguments[2], ValueFlags.AnyBoolean,
                    cultureInfo, ref enabled,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The flag changes only when the parser produced a value, so a parse that succeeds
            // with a null leaves IsPersistent as it was.
            if (enabled != null)
                data.IsPersistent = (bool)enabled;

            // Unlike FailOnError and FatalError, this reports the flag's value after the update,
            // not the value it had before.
            result = Value.GetBoolean(data.IsPersistent);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Runs the script at index 2, then the argument at index 3 as a cleanup script in the same
        /// interpreter. It needs exactly four arguments, and the fourth must equal
        /// FileOps.NoChannelName.
        /// </summary>
        public static ReturnCode EvaluateWithCleanup(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 4)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} script ?cleanup?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            // The comparison uses StringOps.SystemStringComparisonType. Any other value is
            // rejected before either script runs.
            if (!StringOps.Equals(
                    arguments[argumentCount - 1], FileOps.NoChannelName,
                    StringOps.SystemStringComparisonType))
            {
                result = "invalid cleanup script, must be empty";

                return ReturnCode.Error;
            }

            string script = arguments[2];
            string cleanup = arguments[3];
            ReturnCode scriptCode;
            Result scriptResult = null;
            ReturnCode cleanupCode;
            Result cleanupResult = null;

            // The finally block makes the cleanup run even if EvaluateScript throws. In that case
            // the exception still leaves the method after the cleanup has run.
            try
            {
                scriptCode = Engine.EvaluateScript(
                    interpreter, script, ref scriptResult);
            }
            finally
            {
                cleanupCode = Engine.EvaluateScript(
                    interpreter, cleanup, ref cleanupResult);
            }

            // The script's outcome is returned only when the cleanup succeeds. Example: script
            // Error and cleanup Ok gives the script's Error and message, while script Ok and
            // cleanup Error gives the cleanup's Error and message.
            if (cleanupCode == ReturnCode.Ok)
            {
                result = scriptResult;
                return scriptCode;
            }
            else
            {
                result = cleanupResult;
                return cleanupCode;
            }
        }

        /// <summary>
        /// Runs the script at index 2 and always reports Ok, putting the script's code and result
        /// into a formatted list so a failing script does not stop the caller. With four or five
        /// arguments, the last one is an error script.
        /// </summary>
        public static ReturnCode EvaluateWithoutError(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Three arguments give only a script, four give script and error script, and five put
            // an extra slot between them.
            if ((argumentCount < 3) || (argumentCount > 5))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} script ?{{{{}} script}}? errorScript?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            // With five arguments the index checked here, count minus 2, is index 3, the empty
            // slot between the script and the error script.
            if (argumentCount == 5)
            {
                if (!StringOps.Equals(
                        arguments[argumentCount - 2], FileOps.NoChannelName,
                        StringOps.SystemStringComparisonType))
                {
                    result = "invalid success script, must be empty";

                    return ReturnCode.Error;
                }
            }

            Result scriptResult = null;

            // The script runs in the current interpreter context, with no isolation or saved
            // frame.
            ReturnCode scriptCode = Engine.EvaluateScript(
                interpreter, arguments[2], ref scriptResult);

            // The error script runs only when four or five arguments were given and the script's code is
            // anything other than Ok. Its code and result are added to the list after the script's
            // own code and result.
            if (argumentCount >= 4 && scriptCode != ReturnCode.Ok)
            {
                Result errorResult = null;

                ReturnCode errorCode = Engine.EvaluateScript(
                    interpreter, arguments[argumentCount - 1], ref errorResult);

                // Example: "cmd sub {error x} {handle}" has four arguments, so the script fails,
                // "handle" runs, and the list holds both code/result pairs.
                result = ResultOps.FormatList(
                    scriptCode, scriptResult, errorCode, errorResult);
            }
            else
            {
                result = ResultOps.FormatList(scriptCode, scriptResult);
            }

            // Script failures are reported only inside the list. Error comes back only from the
            // argument checks.
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Runs one script through CommonOps.Isolated, using the global call frame that the shared
        /// identifier provides, and closes that frame afterwards.
        /// </summary>
        public static ReturnCode EvaluateWithScope(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} script\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The frame is taken after Verify succeeds, so the failure paths above never open one.
            CallFrame frame = data.GetGlobalCallFrame();

            try
            {
                int localLevel = 0;

                // The frame is passed by ref, so the evaluator may replace it. localLevel starts
                // at zero for each call.
                return CommonOps.Isolated.EvaluateScript(
                    interpreter, arguments[2], ref frame,
                    ref result, ref localLevel);
            }
            finally
            {
                // The finally block closes whichever frame the evaluator left in the variable,
                // even when evaluation throws.
                data.CloseStackFrame(frame);
            }
        }

        /// <summary>
        /// Sets IsEnabled on the shared identifier from the boolean at index 2 and returns the
        /// value it had before. Unlike the neighbouring commands, it does not call Verify first.
        /// </summary>
        public static ReturnCode FailOnError(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} boolean\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = data.CultureInfo;

            bool? fatal = null;

            if (Value.GetBoolean2(
                    arguments[2], ValueFlags.AnyBoolean,
                    cultureInfo, ref fatal,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // The old value is kept before the assignment, so a caller can restore it later.
            // Example: if the flag was false, "cmd sub true" sets it and returns false.
            bool oldFatal = data.IsEnabled;

            if (fatal != null)
                data.IsEnabled = (bool)fatal;

            result = Value.GetBoolean(oldFatal);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Sets IsDefault on the shared identifier, then optionally raises an error with a message
        /// from index 2 and a numeric error code from index 3.
        /// </summary>
        public static ReturnCode FatalError(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // The usage text lists three words, but only counts of three or four are accepted, so
            // the message is read from index 2 and the code from index 3.
            if ((argumentCount < 3) || (argumentCount > 4))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} boolean ?message? ?code?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            // The previous value is saved first and is returned only on the path where no message
            // is raised.
            bool oldFatal = data.IsDefault;

            // IsDefault is set to true before any parsing, so it stays true even when the code
            // fails to parse or an error is raised.
            data.IsDefault = true;

            int errorCode = 0;

            if (argumentCount == 4)
            {
                string value = arguments[3];

                // An empty code argument counts as absent, so errorCode stays zero.
                if (String.IsNullOrEmpty(value))
                    value = null; /* SANITIZED */

                if (value !=  null)
                {
                    // A code that is not an integer gives Error with the parser's message, and no
                    // message result is built.
                    if (Value.GetInteger2(
                            value, ValueFlags.Integer,
                            data.CultureInfo,
                            ref errorCode, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }
                }
            }

            string message = null;

            // The count check already guarantees at least three arguments, so index 2 is always
            // read here. An empty message counts as no message.
            if (argumentCount >= 3)
            {
                message = arguments[2];

                if (String.IsNullOrEmpty(message))
                    message = null; /* SANITIZED */
            }

            // A message makes the command fail. Example: "cmd sub boom 7" gives Error with message
            // "boom" and error code 7, and "cmd sub boom" leaves the code unset because zero is
            // skipped.
            if (message != null)
            {
                Result localResult = ResultOps.SetErrorAndCode(
                    message, ReturnCode.Ok, null);

                if (errorCode != 0)
                    ResultOps.SetErrorCodeOnly(localResult, errorCode);

                result = localResult;
                return ReturnCode.Error;
            }

            // With no message the call succeeds and reports IsDefault as it was before this call.
            result = Value.GetBoolean(oldFatal);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Walks every file under a directory recursively, sorts the paths, and hands them to
        /// FileHashes.ForEach together with an optional script, pattern and type. Each optional
        /// argument that is empty counts as absent.
        /// </summary>
        public static ReturnCode ForEachFile(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 6))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} script ?directory? ?pattern? ?type?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            string script = arguments[2];

            // Every optional argument is normalised the same way, so an empty string and a missing
            // argument mean the same thing further down.
            if (String.IsNullOrEmpty(script))
                script = null; /* SANITIZED */

            string directory = null;

            if (argumentCount >= 4)
            {
                directory = arguments[3];

                if (String.IsNullOrEmpty(directory))
                    directory = null; /* SANITIZED */
            }

            string pattern = null;

            if (argumentCount >= 5)
            {
                pattern = arguments[4];

                if (String.IsNullOrEmpty(pattern))
                    pattern = null; /* SANITIZED */
            }

            string typeArgument = null;

            if (argumentCount == 6)
            {
                typeArgument = arguments[5];

                if (String.IsNullOrEmpty(typeArgument))
                    typeArgument = null; /* SANITIZED */
            }

            // With no directory argument, the base path from EasingCurve.GetBasePath is resolved
            // through InstanceHolder141.GetFullPath.
            if (directory == null)
                directory = InstanceHolder141.GetFullPath(
                    EasingCurve.GetBasePath(data));

            // Fails early with a display form of the path when HostOps.IsVisible rejects the
            // directory.
            if (!HostOps.IsVisible(directory))
            {
                result = String.Format(
                    "directory \"{0}\" is not visible",
                    AnchorFirst.ForDisplay(directory));

                return ReturnCode.Error;
            }

            string[] paths;

            try
            {
                // FileOps.SearchAnyPattern matches every file here, so the pattern argument is
                // applied later by FileHashes.ForEach rather than by this search.
                paths = Directory.GetFiles(
                    directory, FileOps.SearchAnyPattern, SearchOption.AllDirectories);
            }
            catch (Exception e)
            {
                // Any exception from the search, such as a missing directory or denied access,
                // becomes the Error result instead of leaving the command.
                result = e;
                return ReturnCode.Error;
            }

            // A directory with no files under it is an error, so ForEach is never called with an
            // empty array.
            if ((paths == null) || (paths.Length == 0))
            {
                result = String.Format(
                    "invalid directory \"{0}\"",
                    AnchorFirst.ForDisplay(directory));

                return ReturnCode.Error;
            }

            // Sorting makes the visiting order fixed, whatever order the file system returns the
            // files in.
            Array.Sort(paths);

            return FileHashes.ForEach(
                interpreter, data, paths, script, pattern, typeArgument,
                ref result);
        }

        /// <summary>
        /// Answers whether the name at index 2 can be handled, using FileHashes.CanHandleCommand
        /// first and a list check second. Errors from the first check are passed on.
        /// </summary>
        public static ReturnCode HaveComponent(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} varName\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            bool value = false;

            if (FileHashes.CanHandleCommand(
                    interpreter, arguments[2], clientData,
                    ref value, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // A name that CanHandleCommand rejects is still accepted if
            // ListNormalizer.IsListOrEmpty says it is a list or empty.
            if (!value)
            {
                if (ListNormalizer.IsListOrEmpty(arguments[2]))
                    value = true;
            }

            result = Value.GetBoolean(value);
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Reports whether the shared identifier's HaveConfiguration accepts the name at index 2,
        /// and only after Verify succeeds.
        /// </summary>
        public static ReturnCode HaveConfiguration(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} varName\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            result = Value.GetBoolean(data.HaveConfiguration(arguments[2]));
            return ReturnCode.Ok;
        }

        /// <summary>
        /// Reports whether DefaultProviderOneHundredThirtyEight.HaveEnvironmentVariable accepts the
        /// name at index 2. This command never reads the client data, so it works without a
        /// LicenseIdentifier.
        /// </summary>
        public static ReturnCode HaveEnvironment(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} varName\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            result = Value.GetBoolean(
                DefaultProviderOneHundredThirtyEight.HaveEnvironmentVariable(
                    arguments[2]));

            return ReturnCode.Ok;
        }

        /// <summary>
        /// Checks an identifier expression at index 2, optionally with a kind at index 3, through
        /// FileHashes.HaveIdentifier. It returns true or false, and returns Error only for bad
        /// input.
        /// </summary>
        public static ReturnCode HaveIdentifier(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if ((argumentCount < 3) || (argumentCount > 7))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} expression ?value? ?errors? ?invokeToString? ?invokeProperties? ?aggregateOnly?\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(data, ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // An empty expression counts as absent and ends in the "invalid expression" error
            // further down, after the kind has been parsed.
            string identifier = arguments[2];

            if (String.IsNullOrEmpty(identifier))
                identifier = null; /* SANITIZED */

            CultureInfo cultureInfo = data.CultureInfo;

            // TextValue is used when no kind is given or the kind argument is empty.
            IdentifierKind kind = IdentifierKind.TextValue;

            // The kind is parsed whenever four or more arguments are given. Otherwise the default
            // kind is kept.
            if (argumentCount >= 4)
            {
                string value = arguments[3];

                if (String.IsNullOrEmpty(value))
                    value = null; /* SANITIZED */

                if (value != null)
                {
                    // The text is converted to the IdentifierKind enum type using object flags
                    // from the current scope and the identifier's culture. A null return means
                    // conversion failed, and result then holds the message.
                    object item = HingeEighth.GetValue(
                        interpreter,
                        InstanceHolder043.GetObjectFlags(
                            CurrentScopeGetter.GetScope()),
                        kind.GetType(), value, cultureInfo,
                        false, false, false, ref result);

                    if (item == null)
                        return ReturnCode.Error;

                    kind = (IdentifierKind)item;
                }
            }

            if (identifier != null)
            {
                ResultList warnings = null;

                // The whole argument list goes through, so later slots such as errors or
                // aggregateOnly are read by HaveIdentifier itself. Warnings it collects are thrown
                // away, and any code other than Ok becomes false rather than an error.
                if (FileHashes.HaveIdentifier(
                        interpreter, kind, arguments,
                        ref identifier, ref warnings) == ReturnCode.Ok)
                {
                    result = Value.GetBoolean(true);
                }
                else
                {
                    result = Value.GetBoolean(false);
                }

                return ReturnCode.Ok;
            }

            result = "invalid expression";
            return ReturnCode.Error;
        }

        /// <summary>
        /// Reports true only when the base name of the argument at index 2 is in the list of
        /// allowed names and a plain, non-element variable of that name exists in the interpreter.
        /// </summary>
        public static ReturnCode HaveVariable(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} varName\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            LicenseIdentifier data = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (data == null)
            {
                result = "invalid common data";
                return ReturnCode.Error;
            }

            // The allowed names come from ClientDataChecker.NormalizeNames applied to the
            // identifier's IsExpired value. A null list is an error rather than an empty answer.
            StringList variables = ClientDataChecker.NormalizeNames(
                data.IsExpired);

            if (variables == null)
            {
                result = "variable names list null";
                return ReturnCode.Error;
            }

            // The name is reduced with NameNormalizer2.GetAnyBaseName before both the list lookup
            // and the interpreter check, so a qualified name is compared by its base.
            string variableName = NameNormalizer2.GetAnyBaseName(arguments[2]);

            // Names that are not on the list give false without querying the interpreter at all.
            if (!variables.Contains(variableName))
            {
                result = Value.GetBoolean(false);
                return ReturnCode.Ok;
            }

            // VariableFlags.NoElement makes the check look at the variable itself and not at an
            // array element.
            if (Engine.IsPresentVariable(
                    interpreter, VariableFlags.NoElement,
                    variableName) == ReturnCode.Ok)
            {
                result = Value.GetBoolean(true);
            }
            else
            {
                result = Value.GetBoolean(false);
            }

            return ReturnCode.Ok;
        }

        /// <summary>
        /// Takes no extra arguments and reports whether SpindleSeventh.IsPresentOrAttached returns
        /// true.
        /// </summary>
        public static ReturnCode IsDebuggerPresentOrAttached(
            Interpreter interpreter, /* in */
            ClientData clientData,   /* in */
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
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            if (argumentCount != 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0}\"",
                    arguments.GetOrDefault(1, ofValidEarly: true));

                return ReturnCode.Error;
            }

            // The counter only ever reaches zero or one, so the result is true exactly when that
            // single check succeeds.
            int count = 0;

            if (SpindleSeventh.IsPresentOrAttached())
                count++;

            result = Value.GetBoolean(count > 0);
            return ReturnCode.Ok;
        }
    }
}
