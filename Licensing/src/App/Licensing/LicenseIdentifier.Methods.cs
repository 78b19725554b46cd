using System;
using System.Collections.Generic;
using System.Text;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using _Licensing = Licensing.Components;

namespace App.Licensing
{
    /// <summary>
    /// The method half of LicenseIdentifier.
    /// </summary>
    internal sealed partial class LicenseIdentifier
    {
        #region Licence Gate
        /// <summary>
        /// The licence gate of the commands; their callers name it PrepareEngine, ApproveLicense,
        /// CheckManager, CheckOperations, IsLicensedWithResult, CheckMode,
        /// TestDisabledOrNotExecutable, Validate, CheckLicensingStatus,
        /// SoftDownloadAndInstallCheck, ValidateSteadyState, VerifyLicense and VerifyServerMode. A
        /// command runs only for a licence object that has not expired and whose plug-in holds a
        /// licence that verifies: the check that LicenseCommand.CanExecute makes, with the
        /// settings it reads from the hidden resource store.
        /// </summary>
        public static ReturnCode Verify(
            LicenseIdentifier license, /* in */
            ref Result error           /* out */
            )
        {
            // Checked before IsExpired, so a null licence gives "invalid license" and is never
            // dereferenced.
            if (license == null)
            {
                error = "invalid license";
                return ReturnCode.Error;
            }

            if (license.IsExpired)
            {
                error = "license expired";
                return ReturnCode.Error;
            }

            // Any code but Ok becomes Error, with the text the check left in error. The store is
            // read at 0, 4, 8 and 12: the first value is cast to FlagType, the others count as
            // true when non-zero.
            return AppDomainResolver.dhz(
                AppDomainResolver.lsb(license.GetPlugin()),
                (FlagType)BasicResourceStore.GetInt32(0), InstanceHolder009.GetValue(),
                null, null, BasicResourceStore.GetInt32(4) != 0,
                BasicResourceStore.GetInt32(8) != 0, BasicResourceStore.GetInt32(12) != 0,
                ref error) == ReturnCode.Ok ? ReturnCode.Ok : ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A verified licence must cover the version of the add-on: it must lie within the range
        /// given (a null bound is open).
        /// </summary>
        public static ReturnCode CheckVersion(
            LicenseIdentifier license, /* in */
            Version minimum,           /* in */
            Version maximum,           /* in */
            ref Result error           /* out */
            )
        {
            // Verify's error text passes through unchanged.
            if (Verify(license, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The version checked is the one of the assembly AssemblyLocator returns, not one held
            // by the licence.
            Version version = AssemblyLocator.GetAssembly().GetName().Version;

            if (((minimum != null) && (version < minimum)) ||
                ((maximum != null) && (version > maximum)))
            {
                // A null bound prints as empty text.
                error = String.Format("version {0} is not within {1} to {2}",
                    version, minimum, maximum);

                return ReturnCode.Error;
            }

            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Licence Data
        /// <summary>
        /// The licence data can be used until the object is finished with.
        /// </summary>
        public ReturnCode Lock(
            ref Result error /* out */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // Only reports whether the data is finished; nothing stays locked after the call
                // returns.
                if (finished)
                {
                    error = "license data is finished";
                    return ReturnCode.Error;
                }

                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public void SetNewInstall(
            bool newInstall /* in */
            )
        {
            // Nothing here reads the setting.
            CheckDisposed();
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Replaces the rule set with the one given and returns it.
        /// </summary>
        public IRuleSet GetRuleSet(
            IRuleSet ruleSet /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // The argument is stored even when null; the previous rule set is dropped without
                // Dispose, which only DisposeRules calls.
                rules = ruleSet;
                return rules;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ICallFrame GetGlobalCallFrame()
        {
            CheckDisposed();

            lock (syncRoot)
            {
                return callFrame;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public void CloseStackFrame(
            ICallFrame frame /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // Only the current frame is cleared; closing any other frame changes nothing.
                if (Object.ReferenceEquals(callFrame, frame))
                    callFrame = CallFrameHolder.CallFrame;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Queues a script (its title, bytes and library text) and returns how many are queued.
        /// </summary>
        public Result QueueScript(
            string title,      /* in */
            byte[] bytes,      /* in */
            string libraryText /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // Created lazily, including after TakeScripts has taken the queue.
                if (triplets == null)
                    triplets = new List<AnyTriplet<string, byte[], string>>();

                triplets.Add(new AnyTriplet<string, byte[], string>(title, bytes, libraryText));
                // The count after adding, so the first script queued returns 1.
                return triplets.Count;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Takes the queued scripts, oldest first.
        /// </summary>
        public IList<AnyTriplet<string, byte[], string>> TakeScripts()
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // The list is handed over whole and the field replaced under the lock, so each
                // script is taken once; later scripts go to a new list.
                List<AnyTriplet<string, byte[], string>> list = triplets;

                triplets = TripletListHolder.Triplets;
                // Never null: with nothing queued an empty list is returned.
                return (list != null) ? list : new List<AnyTriplet<string, byte[], string>>();
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Configuration
        public bool HaveConfiguration(
            string key /* in */
            )
        {
            string value;

            // The value is discarded, so a key set to null still counts as present.
            return GetConfiguration(key, out value);
        }

        ///////////////////////////////////////////////////////////////////////

        public bool GetConfiguration(
            string key,      /* in */
            out string value /* out */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                value = null;
                // A null settings table or null key returns false with value null.
                return (settings != null) && (key != null) && settings.TryGetValue(key, out value);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode SetConfiguration(
            string key,      /* in */
            string value,    /* in */
            ref Result error /* out */
            )
        {
            CheckDisposed();

            // A null key is rejected before locking; a null value is stored as given.
            if (key == null)
            {
                error = "invalid configuration key";
                return ReturnCode.Error;
            }

            lock (syncRoot)
            {
                if (settings == null)
                    settings = new StringDictionary();

                // The indexer overwrites an existing key.
                settings[key] = value;
                return ReturnCode.Ok;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Context Variables
        /// <summary>
        /// Sets an interpreter variable and records its name as a context variable of the
        /// licence.
        /// </summary>
        public ReturnCode SetVariable(
            Interpreter interpreter, /* in */
            string name,             /* in */
            string value,            /* in */
            ref Result error         /* out */
            )
        {
            CheckDisposed();

            // The interpreter call runs outside the lock, and the name is recorded only when it
            // succeeds.
            if (interpreter.SetVariableValue(VariableFlags.None, name, value, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            lock (syncRoot)
            {
                if (strings == null)
                    strings = new StringList();

                // Each name is recorded once, however often it is set.
                if (!strings.Contains(name))
                    strings.Add(name);
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode GetVariable(
            Interpreter interpreter, /* in */
            string name,             /* in */
            ref Result value,        /* out */
            ref Result error         /* out */
            )
        {
            CheckDisposed();

            // Not limited to the recorded names; any variable of the interpreter can be read.
            return interpreter.GetVariableValue(VariableFlags.None, name, ref value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode UnsetVariable(
            Interpreter interpreter, /* in */
            string name,             /* in */
            ref Result error         /* out */
            )
        {
            CheckDisposed();

            // When the unset fails the name stays recorded.
            if (interpreter.UnsetVariable(VariableFlags.None, name, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            lock (syncRoot)
            {
                if (strings != null)
                    strings.Remove(name);
            }

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The names of the context variables set through this licence.
        /// </summary>
        public StringList GetVariableNames()
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // A copy, so callers cannot change the recorded names; with none recorded an empty
                // list is returned.
                return (strings != null) ? new StringList(strings) : new StringList();
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Sandbox Locations
        public bool AddLocation(
            SandboxHandle location /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // A null handle or a taken Id returns false, and the handle already stored is
                // kept.
                if ((location == null) || handles.ContainsKey(location.Id))
                    return false;

                handles.Add(location.Id, location);
                return true;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool RemoveLocation(
            SandboxHandle location /* in */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // Removed by Id alone, so another handle with the same Id removes the stored one.
                return (location != null) && handles.Remove(location.Id);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool TryGetLocation(
            long id,                    /* in */
            out SandboxHandle location  /* out */
            )
        {
            CheckDisposed();

            lock (syncRoot)
            {
                // An unknown Id returns false with location null.
                return handles.TryGetValue(id, out location);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Creates the licence object of a sandbox: a new interpreter with the licence's culture
        /// and plug-in, and the text given queued as its script. The plug-in is loaded into the
        /// new interpreter, so the script has the add-on's commands.
        /// </summary>
        public static LicenseIdentifier CreateInterpreter(
            LicenseIdentifier license, /* in */
            Interpreter interpreter,   /* in */
            string text,               /* in */
            ref ResultList errors      /* in, out */
            )
        {
            // license and interpreter are dereferenced without checks, so both must be non-null.
            Interpreter child = new Interpreter();
            IPlugin plugin = license.GetPlugin();
            Result error = null;

            child.CultureInfo = interpreter.CultureInfo;

            // A plug-in that fails to initialise does not stop creation: its error is added to
            // errors, created if null.
            if ((plugin != null) && (plugin.Initialize(child, null, ref error) != ReturnCode.Ok))
            {
                if (errors == null)
                    errors = new ResultList();

                errors.Add(error);
            }

            // An object already registered for the child is reused; otherwise one is created with
            // the plug-in.
            LicenseIdentifier result = ClientContextFactory.Find(child) ??
                ClientContextFactory.Create(child, plugin);

            // Null text queues an empty script, titled "sandbox" and with no library text.
            result.QueueScript("sandbox", Encoding.UTF8.GetBytes(text ?? String.Empty), null);
            return result;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A licence object can run scripts while it has an interpreter.
        /// </summary>
        public static ReturnCode RunOnInterpreter(
            LicenseIdentifier license, /* in */
            bool unused                /* in */
            )
        {
            // The second parameter is not read.
            return ((license != null) && (license.GetInterpreter() != null)) ?
                ReturnCode.Ok : ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Parsing
        public static ReturnCode TryParse(
            string text,                 /* in */
            System.Globalization.CultureInfo cultureInfo, /* in */
            ref Guid id,                 /* out */
            ref Result error             /* out */
            )
        {
            Guid? value = StringOps.ParseGuid(cultureInfo, text, ref error);

            // On failure ParseGuid's error is returned and id keeps its value.
            if (value == null)
                return ReturnCode.Error;

            id = (Guid)value;
            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Methods
        /// <summary>
        /// Replaces the shared wait handle; with dispose set, a different old handle is disposed.
        /// </summary>
        private void SetSharedEventWaitHandle(
            _Licensing.Private.SharedEventWaitHandle waitHandle, /* in */
            bool dispose                                         /* in */
            )
        {
            lock (syncRoot)
            {
                // Passing the current handle again does not dispose it, so it stays usable.
                if (dispose && (this.waitHandle != null) &&
                    !Object.ReferenceEquals(this.waitHandle, waitHandle))
                {
                    this.waitHandle.Dispose();
                }

                this.waitHandle = waitHandle;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Releases the rule set, when it holds anything to release, and then drops it.
        /// </summary>
        private void DisposeRules()
        {
            lock (syncRoot)
            {
                // Only a rule set that implements IDisposable is released.
                IDisposable disposable = rules as IDisposable;

                if (disposable != null)
                    disposable.Dispose();

                // Replaced by RuleSetHolder's value whether or not anything was released.
                rules = RuleSetHolder.RuleSetProvider;
            }
        }
        #endregion
    }
}
