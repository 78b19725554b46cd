/*
 * These are script command callbacks that share one convention: each checks the interpreter and
 * argument list, and on failure stores a message or exception in result and returns
 * ReturnCode.Error. EvaluateInSandbox registers a SandboxHandle under an interpreter id with the
 * license manager, builds a child interpreter and queues it on a background thread, returning that
 * id. WaitForSandbox and CleanupForSandbox take the id back, find the same handle and wait on its
 * end event; only CleanupForSandbox then unregisters it and deletes the output and summary files.
 * DownloadAndInstall fetches an archive into temporary directories under the interpreter
 * directory, extracts it, installs from the extracted tree and deletes the temporaries in finally
 * blocks. WriteWithoutFail and ExtractZipFile are thin wrappers over helpers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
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
        #region Eagle License Command Callbacks
        /// <summary>
        /// The result and return code come entirely from WriteLicenseStream. The argument list is
        /// read from index 3 for the forwarded message and from index 4 for the buffered strings.
        /// With no try block here, an exception from those helpers reaches the caller rather than
        /// becoming an Error result.
        /// </summary>
        public static ReturnCode WriteWithoutFail(Interpreter interpreter,
            IClientData clientData, ArgumentList arguments, ref Result result)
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

            // Word 0 is the command name, so two words is the minimum. No upper bound is enforced.
            if (argumentCount < 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} assembly string ?data?\"",
                    "write");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            FileHashes.ForwardMessage(
                interpreter, arguments, 3, ' '); /* throw */

            // WritableStrings takes the buffer by ref, so the builder handed to WriteLicenseStream
            // is whatever it leaves there.
            StringBuilder buffer = StringBuilderFactory.Create();

            FileHashes.WritableStrings(
                arguments, 4, ref buffer); /* throw */

            return FileHashes.WriteLicenseStream(
                interpreter, clientData, buffer, ref result);
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode CleanupForSandbox(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Takes exactly one id and looks up the location registered for it. It checks the end
            // event without blocking, and only if the sandbox has already finished does it
            // unregister the location and delete its output and summary files. A sandbox that is
            // still running makes this return Error with the location left in place, so the
            // command can be retried later.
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
                    "wrong # args: should be \"{0} id\"",
                    "cleanup");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            LicenseIdentifier licenseManager = SandboxLocator.GetAssociated(
                interpreter); /* throw */

            // The manager comes from the interpreter here. The vendor commands below read theirs
            // from clientData instead.
            if (licenseManager == null)
            {
                result = "could not retrieve license manager from interpreter";
                return ReturnCode.Error;
            }

            // The manager's culture is used to parse the id, so the number's format follows that
            // culture.
            CultureInfo cultureInfo = licenseManager.CultureInfo; /* throw */

            long id = 0;

            ///////////////////////////////////////////////////////////////////

            if (Value.GetWideInteger2(
                    arguments[1], ValueFlags.AnyWideInteger,
                    cultureInfo, ref id, ref result) != ReturnCode.Ok)
            {
                // GetWideInteger2 has already written its own message into result, so returning
                // Error keeps that message.
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            Interpreter localInterpreter = null;
            // These locals sit outside the try so the finally block can trace them. If an early
            // return comes first, they keep these defaults.
            string localHost = null;
            long localId = 0;
            EventWaitHandle localWaitHandle = null;
            string localCookie = null;
            bool localResult = false;
            ResultList localErrors = null;

            try
            {
                SandboxHandle location;

                // A missing id and an id mapped to a null handle produce different messages, so
                // the two cases can be told apart.
                if (!licenseManager.TryGetLocation(id, out location))
                {
                    result = String.Format(
                        "no matching licensing location for id {0}", id);

                    return ReturnCode.Error;
                }

                if (location == null)
                {
                    result = String.Format(
                        "licensing location for id {0} is unavailable", id);

                    return ReturnCode.Error;
                }

                // If the manager is not a SandboxInterpreter, the cast throws and the catch below
                // turns that into an Error result.
                localInterpreter = ((SandboxInterpreter)licenseManager).Interpreter;
                localHost = location.Host;
                localId = location.Id;
                localWaitHandle = location.EndWaitHandle;

                // A timeout of 0 polls the event. False means the sandbox has not signaled end
                // yet, and cleanup then stops before RemoveLocation.
                localResult = SandboxOps.WaitForSandboxResult(
                    localWaitHandle, 0,
                    ref localCookie, ref localErrors); /* throw */

                if (!localResult)
                {
                    if (localErrors == null)
                        localErrors = new ResultList();

                    // Inserting at index 0 puts this summary ahead of any errors
                    // WaitForSandboxResult collected, and the whole list becomes the result.
                    localErrors.Insert(0, String.Format(
                        "licensing location for id {0} never signaled end event",
                        localId));

                    result = localErrors;
                    return ReturnCode.Error;
                }

                // Failing to unregister is not fatal. The message is recorded, file removal
                // continues, and the method can still return Ok.
                if (!licenseManager.RemoveLocation(location))
                {
                    if (localErrors == null)
                        localErrors = new ResultList();

                    localErrors.Insert(0, String.Format(
                        "licensing location for id {0} was forcibly removed",
                        id));
                }

                // The wait handle and cookie go by ref, so this call may change what the finally
                // trace later shows.
                bool removeResult = SandboxOps.TryRemoveFinalOutputFile(
                    ref localWaitHandle, ref localCookie,
                    ref localErrors); /* throw */

                // The same retry count of 0 is passed to all three summary-file removals below.
                int retries = 0;

                // The summary, fault and final summary files are removed for this host and
                // localId. Their boolean results do not affect the return code, and problems only
                // collect in localErrors.
                bool haveSummary = SandboxOps.TryRemoveSummaryFile(
                    localInterpreter, FormatOps.LogSummaryFileName,
                    localHost, localId, retries, ref localErrors);

                bool haveFault = SandboxOps.TryRemoveSummaryFile(
                    localInterpreter, FormatOps.LogFaultFileName,
                    localHost, localId, retries, ref localErrors);

                bool haveSummaryFinal = SandboxOps.TryRemoveSummaryFile(
                    localInterpreter, FormatOps.LogSummaryFinalFileName,
                    localHost, localId, retries, ref localErrors);

                // Ok is returned even when errors were gathered. Those errors show up only in the
                // debug trace from the finally block.
                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                // The exception object itself becomes the result, not just its message.
                result = e;
                return ReturnCode.Error;
            }
            finally
            {
                // The trace is written only when something added to localErrors. At that point
                // result holds whatever was last assigned, including a caught exception.
                if (localErrors != null)
                {
                    TraceWriter.DebugTrace(String.Format(
                        "CleanupForSandbox: interpreter = {0}, " +
                        "localHost = {1}, id = {2}, localId = {3}, " +
                        "localCookie = {4}, localResult = {5}, result = {6}, " +
                        "localErrors = {7}", FlagConverter.FormatInterpreter(
                        localInterpreter, true, true),
                        AnchorFirst.WrapOrNull(localHost), id,
                        localId, AnchorFirst.WrapOrNull(localCookie),
                        localResult, AnchorFirst.WrapOrNull(result),
                        AnchorFirst.WrapOrNull(localErrors)),
                        typeof(Callbacks).Name, TracePriority.LicenseDebug);
                }
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Eagle Sandbox Command Callbacks
        public static ReturnCode EvaluateInSandbox(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Takes a script in arguments[1] and an optional cookie, and registers a location
            // keyed by this interpreter's id. It then creates a child interpreter from the script
            // and, if that produced no errors, queues SandboxThreadStart on a background thread.
            // It returns the id, which the wait and cleanup commands expect.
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

            // The command name, the script and at most one cookie.
            if (argumentCount < 2 || argumentCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} arguments " +
                    "?cookie?\"", "evaluate");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            try
            {
                LicenseIdentifier licenseManager = SandboxLocator.GetAssociated(
                    interpreter); /* throw */

                if (licenseManager == null)
                {
                    result = "could not retrieve license manager from " +
                        "interpreter";

                    return ReturnCode.Error;
                }

                string cookie = null;

                // With only two words the cookie stays null.
                if (argumentCount == 3)
                    cookie = arguments[2];

                // The id identifies the location, so only one location per id can be registered at
                // a time. If an earlier evaluate left id 7 registered and cleanup never removed
                // it, a second evaluate fails with "there is already a location using id 7".
                long id = SpindleThird.GetId(interpreter);

                SandboxHandle location = new SandboxHandle(
                    cookie, id, EventHelper.CreateEvent(true));

                if (!licenseManager.AddLocation(location))
                {
                    result = String.Format(
                        "there is already a location using id {0}", id);

                    return ReturnCode.Error;
                }

                // This flag is set only on the path that hands the child interpreter to the
                // background thread. On every other exit, the finally block deletes the child.
                bool skipLocationCleanup = false;
                LicenseIdentifier localInterpreter = null;
                ResultList errors;

                try
                {
                    errors = null;

                    // CreateInterpreter may append problems to errors. Those are checked only
                    // after the location is also added to the child.
                    localInterpreter = LicenseIdentifier.CreateInterpreter(
                        licenseManager, interpreter, arguments[1],
                        ref errors); /* throw */

                    ReturnCode localCode = LicenseIdentifier.RunOnInterpreter(
                        localInterpreter, false);

                    // The same handle is registered with the child interpreter as well as with the
                    // parent's manager.
                    if (!localInterpreter.AddLocation(location))
                    {
                        result = String.Format(
                            "no matching licensing location for id {0}", id);

                        return ReturnCode.Error;
                    }

                    // The id is returned as soon as the work item is queued. The script runs later
                    // on a background thread, so its outcome is learned through the wait command
                    // with this id.
                    if (errors == null)
                    {
                        bool queued = IntervalTree.QueueWorkItem(
                            new WaitCallback(SandboxOps.SandboxThreadStart),
                            SharedHolder096.CreateContext(localInterpreter, id),
                            QueueFlags.BackgroundThreads);

                        skipLocationCleanup = true;
                        result = id;

                        return ReturnCode.Ok;
                    }

                    // Creation errors become the result, and the finally block deletes the child
                    // interpreter.
                    result = errors;
                    return ReturnCode.Error;
                }
                finally
                {
                    // This also runs when an exception escapes, so a half-built child interpreter
                    // is deleted before the outer catch reports the error.
                    if (!skipLocationCleanup &&
                        (localInterpreter != null))
                    {
                        LayerCompositor.DeleteInterpreter(localInterpreter);
                        localInterpreter = null;
                    }
                }
            }
            catch (Exception e)
            {
                // This catches failures from lookup, handle creation and the inner block, after
                // the inner finally has run.
                result = e;
                return ReturnCode.Error;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode WaitForSandbox(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Takes an id and an optional timeout and waits on that location's end event. The
            // result is the boolean from the wait, and Ok is returned whether or not the event was
            // signaled in time. Unlike cleanup, the location stays registered, so the wait can be
            // repeated.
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

            // The command name, the id and at most one timeout.
            if (argumentCount < 2 || argumentCount > 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} id " +
                    "?timeout?\"", "wait");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            LicenseIdentifier licenseManager = SandboxLocator.GetAssociated(
                interpreter); /* throw */

            if (licenseManager == null)
            {
                result = "could not retrieve license manager from interpreter";
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = licenseManager.CultureInfo; /* throw */

            long id = 0;

            ///////////////////////////////////////////////////////////////////

            if (Value.GetWideInteger2(
                    arguments[1], ValueFlags.AnyWideInteger,
                    cultureInfo, ref id, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            int localTimeout = Timeout.Infinite;
            string localText;

            // Without a third word, or with an empty one, the timeout stays Timeout.Infinite (-1)
            // and the wait has no limit. A value such as 500 is parsed with the manager's culture
            // and passed on unchanged.
            if (argumentCount == 3)
            {
                localText = arguments[2];

                if (String.IsNullOrEmpty(localText))
                    localText = null;

                if (localText != null)
                {
                    if (Value.GetInteger2(
                            localText, ValueFlags.AnyInteger, cultureInfo,
                            ref localTimeout, ref result) != ReturnCode.Ok)
                    {
                        // GetInteger2 has already set result, so a bad timeout fails without
                        // waiting.
                        return ReturnCode.Error;
                    }
                }
            }

            ///////////////////////////////////////////////////////////////////

            Interpreter localInterpreter = null;
            string localHost = null;
            long localId = 0;
            EventWaitHandle localWaitHandle = null;
            string localCookie = null;
            bool localResult = false;
            ResultList localErrors = null;

            try
            {
                SandboxHandle location;

                // Lookup works as in CleanupForSandbox: a missing id and a null handle get
                // separate messages.
                if (!licenseManager.TryGetLocation(id, out location))
                {
                    result = String.Format(
                        "no matching licensing location for id {0}", id);

                    return ReturnCode.Error;
                }

                if (location == null)
                {
                    result = String.Format(
                        "licensing location for id {0} is unavailable", id);

                    return ReturnCode.Error;
                }

                // A manager of the wrong type makes this cast throw, which the catch below returns
                // as an Error.
                localInterpreter = ((SandboxInterpreter)licenseManager).Interpreter;
                localHost = location.Host;
                localId = location.Id;
                localWaitHandle = location.EndWaitHandle;

                // Here the caller's timeout is used, so this call may block, unlike the
                // zero-timeout poll in cleanup.
                localResult = SandboxOps.WaitForSandboxResult(
                    localWaitHandle, localTimeout,
                    ref localCookie, ref localErrors); /* throw */

                // The boolean is the command's value. False tells the caller the end event had not
                // been seen within the timeout.
                result = localResult;
                return ReturnCode.Ok;
            }
            catch (Exception e)
            {
                result = e;
                return ReturnCode.Error;
            }
            finally
            {
                // This runs on every exit, including early returns before the location was found.
                // In that case it gets a null interpreter and host and a localId of 0. This
                // overload also receives the wait outcome.
                bool removed = SandboxOps.TryRemoveSummaryFile(
                    localInterpreter, FormatOps.LogSummaryFinalFileName,
                    localHost, localResult, localId, 0, ref localErrors);

                // The trace is written only when errors were collected, by the wait or by the
                // removal just above.
                if (localErrors != null)
                {
                    TraceWriter.DebugTrace(String.Format(
                        "WaitForSandbox: interpreter = {0}, " +
                        "localHost = {1}, id = {2}, localId = {3}, " +
                        "localCookie = {4}, localResult = {5}, result = {6}, " +
                        "localErrors = {7}", FlagConverter.FormatInterpreter(
                        localInterpreter, true, true),
                        AnchorFirst.WrapOrNull(localHost), id,
                        localId, AnchorFirst.WrapOrNull(localCookie),
                        localResult, AnchorFirst.WrapOrNull(result),
                        AnchorFirst.WrapOrNull(localErrors)),
                        typeof(Callbacks).Name, TracePriority.LicenseDebug);
                }
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Eagle Vendor Command Callbacks
        public static ReturnCode DownloadAndInstall(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // This check comes before even the null checks, so the command fails whatever
            // arguments it gets. After the checks it parses the arguments and then downloads the
            // archive, extracts it and installs from the extracted tree.
            if (InstanceHolder352.HelpOnly())
            {
                result = "command not supported, help must be enabled";
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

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

            // The URI is required. Flags, subdirectory and plugin are optional and positional, so
            // giving a plugin needs the two words before it. Those may be empty to keep their
            // defaults.
            if (argumentCount < 2 || argumentCount > 5)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} uri ?flags? " +
                    "?subDirectory? ?plugin?\"", "download");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            LicenseIdentifier vendorData = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            // The manager is read from clientData, and Verify must succeed before any argument is
            // parsed.
            if (vendorData == null)
            {
                result = "could not retrieve license manager from interpreter";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(vendorData,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            CultureInfo cultureInfo = vendorData.CultureInfo; /* throw */

            Uri localUri = UriSchemeHttp.ServiceUri;

            ///////////////////////////////////////////////////////////////////

            if (Value.GetUri(
                    arguments[1], UriKind.Absolute, cultureInfo,
                    ref localUri, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            string baseName = InstanceHolder077.GetNameOnly(
                SharedHandlerTwentySix.GetSafeLicenseUri(localUri));

            // The base name taken from the URI becomes the archive's file name inside the download
            // directory. An empty name stops the command before any directory is created.
            if (String.IsNullOrEmpty(baseName))
            {
                result = "cannot determine base file name";
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            InstallFlags localInstallFlags = InstallFlags.Default;

            string flags;
            object localReturnValue;

            // Parsing starts from the Default value's string, and the parsed value replaces it. An
            // empty third word keeps Default. Anything that does not come back as InstallFlags
            // fails with the message TryParseFlagsEnum left in result.
            if (argumentCount >= 3)
            {
                flags = arguments[2];

                if (String.IsNullOrEmpty(flags))
                    flags = null;

                if (flags != null)
                {
                    localReturnValue = Utility.TryParseFlagsEnum(
                        interpreter, typeof(InstallFlags),
                        localInstallFlags.ToString(), flags,
                        cultureInfo, true, true, true, ref result);

                    if (!(localReturnValue is InstallFlags))
                        return ReturnCode.Error;

                    localInstallFlags = (InstallFlags)localReturnValue;
                }
            }

            ///////////////////////////////////////////////////////////////////

            string subDirectory = null;

            // An empty subdirectory counts as none. It may later be filled from the host plugin.
            if (argumentCount >= 4)
            {
                subDirectory = arguments[3];

                if (String.IsNullOrEmpty(subDirectory))
                    subDirectory = null;
            }

            ///////////////////////////////////////////////////////////////////

            IPlugin hostPlugin = OutlineRenderer.GetPlugin(vendorData);
            string pluginName;

            // By default the plugin comes from the vendor data. A fifth word is matched as a glob
            // against the interpreter's plugins, and no match fails with GetPlugin's message.
            if (argumentCount == 5)
            {
                pluginName = arguments[4];

                if (String.IsNullOrEmpty(pluginName))
                    pluginName = null;

                if (pluginName != null)
                {
                    hostPlugin = SharedHolder010.GetPlugin(
                        interpreter, null, MatchMode.Glob, pluginName,
                        null, null, false, ref result);

                    if (hostPlugin == null)
                        return ReturnCode.Error;
                }
            }

            ///////////////////////////////////////////////////////////////////

            int? millisecondsTimeout = vendorData.Level;

            // The vendor data's Level supplies the timeout when it has a value. Otherwise the
            // interpreter default is used. The same value bounds both the download and
            // SetInterpreterDirectory.
            if (!millisecondsTimeout.HasValue)
            {
                millisecondsTimeout = AppDomainResolver.GetTimeout(
                    interpreter, null);
            }

            ///////////////////////////////////////////////////////////////////

            DateTime dateTime = ZenithFifth.GetUtcNow();
            // These paths start as null so the outer finally deletes only what was actually
            // computed. dateTime is kept for the elapsed time in the closing trace.
            string localInterpreterDirectory = null;
            string localTemporaryDirectory = null;
            string localDownloadDirectory = null;
            string localExtractDirectory = null;
            string localFileName;

            try
            {
                localInterpreterDirectory = LanternFifth.GetInterpreterDirectory(
                    interpreter);

                // Directory checks come before the depth test below. A missing interpreter
                // directory gets its own message.
                if (String.IsNullOrEmpty(localInterpreterDirectory))
                {
                    result = "cannot determine interpreter directory";
                    return ReturnCode.Error;
                }

                if (!Directory.Exists(localInterpreterDirectory))
                {
                    result = "not a valid interpreter directory";
                    return ReturnCode.Error;
                }

                // Only a directory with a depth of at least 1 is accepted as an interpreter base
                // directory. Anything shallower is refused before temporary directories are created
                // under it.
                if ((long)DefaultProviderNine.GetDepth(
                        localInterpreterDirectory) < 1)
                {
                    result = "not an interpreter base directory";
                    return ReturnCode.Error;
                }

                // GetTemporaryDirectory returns null on failure and sets result itself.
                localTemporaryDirectory = UmbraThird.GetTemporaryDirectory(
                    interpreter, localInterpreterDirectory, null, null,
                    ref result);

                if (localTemporaryDirectory == null)
                    return ReturnCode.Error;

                // Download and extraction use two separate subdirectories of the temporary
                // directory. That is why cleanup can delete them with different recursion.
                localDownloadDirectory = Path.Combine(
                    localTemporaryDirectory, FormatOps.NewTemporaryDirectory);

                localExtractDirectory = Path.Combine(
                    localTemporaryDirectory, FormatOps.OldTemporaryDirectory);

                // CreateDirectory does nothing for a directory that already exists, so a leftover
                // temporary directory is reused.
                Directory.CreateDirectory(localTemporaryDirectory);
                Directory.CreateDirectory(localDownloadDirectory);
                Directory.CreateDirectory(localExtractDirectory);

                localFileName = Path.Combine(
                    localDownloadDirectory, baseName);

                try
                {
                    // A failure here returns before any network access, and the inner finally
                    // finds no file to delete.
                    if (LanternNinth.ResetCurrentDirectory(
                            false, ref result) != ReturnCode.Ok)
                    {
                        return ReturnCode.Error;
                    }

                    // The connect timeout comes from DownloadDefaults, while millisecondsTimeout
                    // bounds the transfer. The archive is saved at localFileName.
                    if (SharedHolder157.DownloadFileViaInstaller(
                            interpreter, clientData, localUri, localFileName,
                            DownloadDefaults.GetConnectTimeout(),
                            millisecondsTimeout, null,
                            ref result) != ReturnCode.Ok) /* throw */
                    {
                        return ReturnCode.Error;
                    }

                    // The downloaded archive is unpacked into the extract directory, with the
                    // download directory as the working location.
                    if (Vendor.ExtractZipFileViaInstaller(
                            interpreter, clientData, localDownloadDirectory,
                            localFileName, localExtractDirectory, null, null,
                            ref result) != ReturnCode.Ok) /* throw */
                    {
                        return ReturnCode.Error;
                    }

                    // An explicit subdirectory wins. Only when none was given is the plugin asked
                    // for one.
                    if (subDirectory == null)
                        PluginHelper.TryGetSubDirectory(hostPlugin, ref subDirectory);

                    // The new-install setting on the vendor data is set from the parsed flags just
                    // before installing, so SetInterpreterDirectory sees it.
                    vendorData.SetNewInstall(AppDomainResolver.HasFlags(
                        localInstallFlags, InstallFlags.NewSetFlags, true));

                    // The extracted tree, the subdirectory, the timeout and the flags are handed
                    // to SetInterpreterDirectory, whose result decides the command's outcome.
                    if (FileHashes.SetInterpreterDirectory(
                            interpreter, vendorData, localExtractDirectory,
                            subDirectory, millisecondsTimeout,
                            localInstallFlags, ref result) != ReturnCode.Ok) /* throw */
                    {
                        return ReturnCode.Error;
                    }

                    return ReturnCode.Ok;
                }
                finally
                {
                    // The downloaded archive is deleted on every exit once its path exists. Delete
                    // failures are only traced, so they never replace the result.
                    if (localFileName != null)
                    {
                        if (File.Exists(localFileName))
                        {
                            try
                            {
                                File.Delete(localFileName);
                            }
                            catch (Exception e)
                            {
                                TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                                    TracePriority.CleanupError);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = e;
                return ReturnCode.Error;
            }
            finally
            {
                // The extract directory is deleted non-recursively, which throws if anything is
                // still in it. That exception is traced and the directory is left. The download
                // directory is then deleted recursively.
                if (localExtractDirectory != null)
                {
                    if (Directory.Exists(localExtractDirectory))
                    {
                        try
                        {
                            Directory.Delete(localExtractDirectory, false);
                        }
                        catch (Exception e)
                        {
                            TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                                TracePriority.CleanupError);
                        }
                    }
                }

                if (localDownloadDirectory != null)
                {
                    if (Directory.Exists(localDownloadDirectory))
                    {
                        try
                        {
                            Directory.Delete(
                                localDownloadDirectory,
                                true); /* recursive */
                        }
                        catch (Exception e)
                        {
                            TraceWriter.DebugTrace(e, typeof(Callbacks).Name,
                                TracePriority.CleanupError);
                        }
                    }
                }

                if (localTemporaryDirectory != null && localInterpreterDirectory != null)
                {
                    // Files are deleted only when the temporary directory does not resolve to the
                    // same path as the interpreter directory.
                    if (!PathOps.IsSamePath(
                            interpreter, localTemporaryDirectory,
                            localInterpreterDirectory))
                    {
                        // The "*" pattern targets every file left in the temporary directory. Its
                        // outcome is not checked.
                        string[] array = { "*" };

                        bool noError = QuillNinth.DeleteFiles(
                            localTemporaryDirectory, array, true);
                    }
                }

                // This trace is written on every exit. It reports the time since dateTime and the
                // final result, whether that is a message, an exception or empty.
                TraceWriter.DebugTrace(String.Format(
                    "DownloadAndInstall: dateTime = {0}, result = {1}",
                    ZenithFifth.GetUtcNow().Subtract(dateTime),
                    AnchorFirst.WrapOrNull(result)),
                    typeof(Callbacks).Name, TracePriority.VendorDebug, 0);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode ExtractZipFile(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // Takes exactly a file name and a path and, after the same vendor-data Verify as
            // download, extracts through the installer. The interpreter directory takes the
            // position that DownloadAndInstall fills with its download directory. The file name
            // and path are passed as given.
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

            // The command name, the archive file name and the target path.
            if (argumentCount != 3)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} fileName path\"",
                    "extract");

                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            LicenseIdentifier vendorData = ClientContextFactory.GetLicenseIdentifier(
                clientData);

            if (vendorData == null)
            {
                result = "could not retrieve license manager from interpreter";
                return ReturnCode.Error;
            }

            if (LicenseIdentifier.Verify(vendorData,
                    ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            ///////////////////////////////////////////////////////////////////

            return Vendor.ExtractZipFileViaInstaller(
                interpreter, clientData,
                LanternFifth.GetInterpreterDirectory(interpreter),
                arguments[1], arguments[2], null, null, ref result);
        }
        #endregion
    }
}
