/*
 * Holds static state for the licensing layer and defines a set of script commands for the Eagle
 * interpreter. Two counter classes and two per-PolicyType caches each keep private static data,
 * and the caches each have their own lock object. TraceWriter's static constructor reads every
 * trace setting from BasicResourceIndex and BasicResourceStore before the type is first used.
 * Every command class derives from _Commands.Default, carries the SafeCore and Safe command flags
 * plus an ObjectGroup, and has only a constructor and Execute. The constructor lets the base
 * consume the ICommandData first and then merges further flags into the instance. Execute hands
 * the interpreter, client data, arguments and result straight to the Callbacks method of the same
 * name, so all command behaviour and any state shared between commands live there.
 */
using System;
using System.Collections.Generic;
using App.Licensing;
using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Private;
using Licensing.Components.Private.Commands;
using _Attributes = Eagle._Attributes;
using _Commands = Eagle._Commands;

namespace App.Licensing
{
    /// <summary>
    /// Static holder for one integer counter and its zero starting constant; both are private, so
    /// only members of this class can read or change them.
    /// </summary>
    [_Attributes.ObjectId("e33328f4-cda1-4c95-a7b3-6e98227cc855")]
    internal static class LicenseCounters
    {
        #region Private Constants
        /// <summary>
        /// Equal to the default value of a static int, so count and InitialCount already agree
        /// before anything assigns count.
        /// </summary>
        private const int InitialCount = 0;
        #endregion








        #region Private Data
        /// <summary>
        /// Starts at 0 because it has no initializer and the static constructor sets nothing; ++ on
        /// an int is a read, add and write sequence, so changes from several threads need
        /// Interlocked or a lock to avoid lost updates.
        /// </summary>
        private static int count;
        #endregion








        #region Static Constructor
        /// <summary>
        /// An explicit static constructor, even an empty one, stops the compiler from marking the
        /// type beforefieldinit, so type initialization happens at the first access to a static
        /// member rather than at a time the runtime picks.
        /// </summary>
        static LicenseCounters()
        {
        }
        #endregion
    }
}

namespace App.Licensing
{
    /// <summary>
    /// Same layout as LicenseCounters: a private zero constant and a private integer counter,
    /// reachable only from inside this class.
    /// </summary>
    [_Attributes.ObjectId("57db336f-827c-41c2-8e41-da64c3e55799")]
    internal static class PolicyCounters
    {
        #region Private Constants
        /// <summary>
        /// Matches the value count holds before any assignment, since a static int defaults to 0.
        /// </summary>
        private const int InitialCount = 0;
        #endregion








        #region Private Data
        /// <summary>
        /// Begins at 0 on first access to the type; unsynchronized increments from racing threads
        /// can lose counts, the same rule as for LicenseCounters.count.
        /// </summary>
        private static int count;
        #endregion








        #region Static Constructor
        /// <summary>
        /// Empty, but its presence alone fixes when the type is initialized: at the first static
        /// member access, not earlier.
        /// </summary>
        static PolicyCounters()
        {
        }
        #endregion
    }
}

namespace App.Licensing
{
    /// <summary>
    /// Per-PolicyType cache of optional timeouts. timeouts maps each policy type to a TimeSpan?, so
    /// a stored null is a different state from a missing key; timeouts itself starts null because
    /// nothing here creates it, while initialized starts false and defaultTimeout null. syncRoot is
    /// readonly and built once during type initialization by InstanceHolder136.CreateObject, so
    /// every lock taken on it refers to the same object for the life of the AppDomain. Dictionary
    /// allows no writer alongside other readers or writers, so access to timeouts from several
    /// threads has to go through that lock.
    /// </summary>
    [_Attributes.ObjectId("bd834be4-a656-4733-ba33-2c141ae0cc99")]
    internal static class PolicyTimeoutCache
    {
        #region Private Data
        /////////////////////////////////////////////////////////////////////////

        private static Dictionary<PolicyType, TimeSpan?> timeouts;

        /////////////////////////////////////////////////////////////////////////

        private static bool initialized;

        /////////////////////////////////////////////////////////////////////////

        private static TimeSpan? defaultTimeout;

        /////////////////////////////////////////////////////////////////////////

        #region "System.Object"-Derived Private Data
        private static readonly object syncRoot = InstanceHolder136.CreateObject();
        #endregion
        #endregion






    }
}

namespace App.Licensing
{
    [_Attributes.ObjectId("34282b4c-0774-42bb-9dad-b0ec661c3d69")]
    internal static partial class TraceWriter
    {
        #region Private Constants
        /////////////////////////////////////////////////////////////////////////

        private static string traceCategory;

        /////////////////////////////////////////////////////////////////////////

        private static string traceFormat;

        /////////////////////////////////////////////////////////////////////////

        private static TracePriority debugPriority;

        /////////////////////////////////////////////////////////////////////////

        private static TracePriority infoPriority;

        /////////////////////////////////////////////////////////////////////////

        private static TracePriority warningPriority;

        /////////////////////////////////////////////////////////////////////////

        private static TracePriority errorPriority;

        /////////////////////////////////////////////////////////////////////////

        private static bool defaultEnabled;

        #endregion








        #region Private Constructors
        /// <summary>
        /// Loads every trace setting once, before the first use of TraceWriter, from
        /// BasicResourceIndex (strings) and BasicResourceStore (integers) by numeric key. A change
        /// to a stored value therefore only shows up in a new AppDomain, and an exception thrown by
        /// either store here surfaces as TypeInitializationException and leaves the type unusable
        /// for the rest of that AppDomain.
        /// </summary>
        static TraceWriter()
        {
            {
                // The category and format strings come from the index by key rather than from
                // literals; whatever those entries hold is used unchanged.
                traceCategory = BasicResourceIndex.GetString(82976);
                traceFormat = BasicResourceIndex.GetString(83011);
                // Each priority is read as an int, widened to long, then converted to
                // TracePriority; the widening sign-extends, so a stored -1 stays -1L rather than
                // becoming a large positive value before the enum conversion.
                debugPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33876);
                infoPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33880);
                warningPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33884);
                errorPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33888);
                // Any nonzero stored value counts as true: 0 gives false, while 1, 2 or -1 all
                // give true. Every boolean below uses the same test.
                defaultEnabled = BasicResourceStore.GetInt32(33892) != 0;
                // The lock object is created here, among the resource reads, rather than by a
                // field initializer; being a fresh Object, no other code can already hold a lock
                // on it.
                syncRoot = new Object();
                // The lower and upper priority bounds take the same int-to-long-to-enum path as
                // the four level priorities; they are read independently, so their relative order
                // depends only on the stored values.
                minimumPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33896);
                maximumPriority = (TracePriority)(long)BasicResourceStore.GetInt32(33900);
                // enabled has its own key, separate from defaultEnabled, so the two can start with
                // different values.
                enabled = BasicResourceStore.GetInt32(33904) != 0;
                // quiet and verbose are read from separate keys with no link between them, so both
                // can start true at the same time.
                quiet = BasicResourceStore.GetInt32(33908) != 0;
                verbose = BasicResourceStore.GetInt32(33912) != 0;
                // Flags are converted straight from int, without the long step used for
                // priorities; each bit set in the stored value becomes the PolicyTraceFlags bit of
                // the same position.
                policyTraceFlags = (PolicyTraceFlags)BasicResourceStore.GetInt32(33916);
                // The three include switches follow the same nonzero rule; stored values 1, 0 and
                // 0, for example, leave only includeThreadId true.
                includeThreadId = BasicResourceStore.GetInt32(33920) != 0;
                includeTimestamp = BasicResourceStore.GetInt32(33924) != 0;
                includeStackTrace = BasicResourceStore.GetInt32(33928) != 0;
            }
        }
        #endregion








        #region "System.Object"-Derived Private Data
        /// <summary>
        /// Declared without readonly and assigned in the static constructor; since that constructor
        /// runs once per AppDomain before any other static access, every thread sees the same
        /// object here.
        /// </summary>
        private static object syncRoot;
        #endregion








        #region Private Enumerator Data
        /// <summary>
        /// Neither its declaration nor the static constructor sets it, so it holds 0, the default
        /// for a static int, when the type is first used.
        /// </summary>
        private static int nextIndex;
        #endregion








        #region Private Data
        /////////////////////////////////////////////////////////////////////////

        private static TracePriority minimumPriority;

        /////////////////////////////////////////////////////////////////////////

        private static TracePriority maximumPriority;

        /////////////////////////////////////////////////////////////////////////

        private static bool enabled;

        /////////////////////////////////////////////////////////////////////////

        private static bool quiet;

        /////////////////////////////////////////////////////////////////////////

        private static bool verbose;

        /////////////////////////////////////////////////////////////////////////

        private static PolicyTraceFlags policyTraceFlags;

        /////////////////////////////////////////////////////////////////////////

        private static bool includeThreadId;

        /////////////////////////////////////////////////////////////////////////

        private static bool includeTimestamp;

        /////////////////////////////////////////////////////////////////////////

        private static bool includeStackTrace;

        #endregion






    }
}

namespace App.Licensing
{
    /// <summary>
    /// Maps each PolicyType to a Pair&lt;Version&gt;. versions starts null because nothing here
    /// creates it, while syncRoot is readonly and built once at type initialization by
    /// InstanceHolder136.CreateObject, giving one lock object shared by every thread. Dictionary
    /// permits no concurrent writer, so any code reading or changing versions from several threads
    /// has to hold that lock.
    /// </summary>
    [_Attributes.ObjectId("70b8b3e1-3139-46a0-985b-2bff8d3824ba")]
    internal static class PolicyVersionCache
    {
        #region Private Data
        /////////////////////////////////////////////////////////////////////////

        private static Dictionary<PolicyType, Pair<Version>> versions;

        /////////////////////////////////////////////////////////////////////////

        #region "System.Object"-Derived Private Data
        private static readonly object syncRoot = InstanceHolder136.CreateObject();
        #endregion
        #endregion






    }
}


namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Script command whose whole behaviour lives in Callbacks.AddCertificates; the attributes give
    /// it a fixed object id, mark it SafeCore and Safe, and put it in the scriptEnvironment group.
    /// </summary>
    [_Attributes.ObjectId("c445f1e4-cebf-4044-93d0-2b5e738eab6a")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class AddCertificates : _Commands.Default
    {
        #region Public Constructors
        /// <summary>
        /// The base constructor runs first with commandData, so whatever _Commands.Default sets up
        /// from it is already in place when the flag merge below reads this instance.
        /// </summary>
        public AddCertificates(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            // Three flag values are combined with bitwise OR: the flags ZenithNinth reports for
            // this instance, the command flags EmberThird gives for the base type of this object's
            // type, and the command flags YokeFourth reports for this instance. OR can only add
            // bits, so every bit of the first value is still present in what
            // InstanceHolder363.SetFlags receives; 0x1 merged with 0x4 and 0x0 yields 0x5.
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        /// <summary>
        /// Called by the interpreter for each invocation; the ReturnCode reports the outcome and
        /// result carries the value or message back through the ref parameter.
        /// </summary>
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Forwards all four arguments unchanged, including result by reference, so whatever
            // Callbacks.AddCertificates assigns to result is what the caller sees, and its return
            // code is returned as is.
            return Callbacks.AddCertificates(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Same shape as the other commands: SafeCore and Safe in the scriptEnvironment group, with
    /// Callbacks.AddPublicKey doing the work.
    /// </summary>
    [_Attributes.ObjectId("749c3be3-8ecd-4000-b215-0c153c4a89c5")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class AddPublicKey : _Commands.Default
    {
        #region Public Constructors
        public AddPublicKey(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            // Merges the same three flag values with OR after the base constructor has run; a flag
            // already set on the instance cannot be lost by this step.
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Passes the arguments through without looking at their count, so any argument
            // validation and its error text come from Callbacks.AddPublicKey.
            return Callbacks.AddPublicKey(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// A scriptEnvironment command whose behaviour is entirely in Callbacks.AddRingPublicKey.
    /// </summary>
    [_Attributes.ObjectId("06e8e2da-3dcd-4396-9e48-80a18180def8")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class AddRingPublicKey : _Commands.Default
    {
        #region Public Constructors
        public AddRingPublicKey(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            // EmberThird's input is InstanceHolder418.GetObjectType(this) passed through
            // IndexSecond.GetBaseType, so that term depends on the type hierarchy rather than on
            // commandData.
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // The class keeps no fields, so repeated executions share only what Callbacks and the
            // interpreter keep.
            return Callbacks.AddRingPublicKey(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Put in the managedEnvironment group, unlike the neighbouring commands; flags and structure
    /// are otherwise the same.
    /// </summary>
    [_Attributes.ObjectId("11b65f89-982a-4c8f-907d-8f849b4b2e39")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("managedEnvironment")]
    internal sealed class ApplyContextVariables : _Commands.Default
    {
        #region Public Constructors
        public ApplyContextVariables(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Adds no checks before or after the call, so Callbacks.ApplyContextVariables alone
            // decides both the return code and result.
            return Callbacks.ApplyContextVariables(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// A control-group command; its outcome comes entirely from Callbacks.BreakOutNow.
    /// </summary>
    [_Attributes.ObjectId("ac9de1ed-3aa6-4ff0-88cf-d4faed760a2b")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("control")]
    internal sealed class BreakOutNow : _Commands.Default
    {
        #region Public Constructors
        public BreakOutNow(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // The return code reaches the interpreter unchanged, so a non-Ok code such as Break is
            // not turned into Ok or Error here.
            return Callbacks.BreakOutNow(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// A variable-group command backed by Callbacks.ChangeDuration.
    /// </summary>
    [_Attributes.ObjectId("bf377a6b-e22d-4459-bf40-0cc3fb0f6fd9")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangeDuration : _Commands.Default
    {
        #region Public Constructors
        public ChangeDuration(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            // Same OR merge as every command here, done once per instance at construction rather
            // than on each Execute.
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // result is passed by reference, so a value Callbacks.ChangeDuration assigns survives
            // even when it returns an error code.
            return Callbacks.ChangeDuration(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command; all logic sits in Callbacks.ChangeFeatures.
    /// </summary>
    [_Attributes.ObjectId("5479346d-3ddb-4042-94c2-c624300747dd")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangeFeatures : _Commands.Default
    {
        #region Public Constructors
        public ChangeFeatures(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Returns whatever Callbacks.ChangeFeatures returns, with no mapping of codes.
            return Callbacks.ChangeFeatures(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command; Callbacks.ChangeLicensePolicy supplies its behaviour.
    /// </summary>
    [_Attributes.ObjectId("843e121d-01e5-40ef-a9b6-d41be05b6fc0")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangeLicensePolicy : _Commands.Default
    {
        #region Public Constructors
        public ChangeLicensePolicy(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            // Runs after base(commandData), so the merge sees the instance as the base constructor
            // left it.
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // A direct pass-through to Callbacks.ChangeLicensePolicy with the same four arguments
            // in the same order.
            return Callbacks.ChangeLicensePolicy(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.ChangeNetworkFlags.
    /// </summary>
    [_Attributes.ObjectId("4f9e2ef1-1a20-4007-8f51-bf1c61e89f25")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangeNetworkFlags : _Commands.Default
    {
        #region Public Constructors
        public ChangeNetworkFlags(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // No work happens here beyond the call, so any change to this command's behaviour
            // belongs in Callbacks.ChangeNetworkFlags.
            return Callbacks.ChangeNetworkFlags(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.ChangePathFlags.
    /// </summary>
    [_Attributes.ObjectId("4f9e2ef1-1a20-4007-8f51-bf1c61e89f25")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangePathFlags : _Commands.Default
    {
        #region Public Constructors
        public ChangePathFlags(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Forwards to Callbacks.ChangePathFlags; clientData goes through as given, null
            // included.
            return Callbacks.ChangePathFlags(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command with its logic in Callbacks.ChangePolicyProperty.
    /// </summary>
    [_Attributes.ObjectId("3a485afc-77c1-4916-b959-c040db75db11")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangePolicyProperty : _Commands.Default
    {
        #region Public Constructors
        public ChangePolicyProperty(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // The interpreter argument is passed along untouched; this override never dereferences
            // it itself.
            return Callbacks.ChangePolicyProperty(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.ChangeVersionRange.
    /// </summary>
    [_Attributes.ObjectId("924b83ab-ae5f-4ed3-b1da-94fc3e47b830")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class ChangeVersionRange : _Commands.Default
    {
        #region Public Constructors
        public ChangeVersionRange(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Result and return code both come from Callbacks.ChangeVersionRange.
            return Callbacks.ChangeVersionRange(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// An engine-group command, the first of several here; Callbacks.CleanupForSandbox carries its
    /// behaviour.
    /// </summary>
    [_Attributes.ObjectId("5c3d2e0f-58e9-4bb5-b529-aa1a1c599d19")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class CleanupForSandbox : _Commands.Default
    {
        #region Public Constructors
        public CleanupForSandbox(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Forwards unchanged; exceptions from Callbacks.CleanupForSandbox are not caught here
            // and go to the caller.
            return Callbacks.CleanupForSandbox(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// scriptEnvironment command whose work is done by Callbacks.ConfigurePackages.
    /// </summary>
    [_Attributes.ObjectId("2678e968-a936-45d3-9330-3f44ab319a7a")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class ConfigurePackages : _Commands.Default
    {
        #region Public Constructors
        public ConfigurePackages(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // A direct pass-through, so argument parsing for this command lives in
            // Callbacks.ConfigurePackages.
            return Callbacks.ConfigurePackages(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// scriptEnvironment command whose work is done by Callbacks.ConfigureRuleSet.
    /// </summary>
    [_Attributes.ObjectId("64228725-0a69-4065-a782-d540ae7644aa")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class ConfigureRuleSet : _Commands.Default
    {
        #region Public Constructors
        public ConfigureRuleSet(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Returns Callbacks.ConfigureRuleSet's code as is.
            return Callbacks.ConfigureRuleSet(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Second command in the control group; Callbacks.ContinueWithNow decides what it returns.
    /// </summary>
    [_Attributes.ObjectId("401e12aa-6811-4c7d-89fe-94d103c02b7f")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("control")]
    internal sealed class ContinueWithNow : _Commands.Default
    {
        #region Public Constructors
        public ContinueWithNow(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // A code such as Continue from Callbacks.ContinueWithNow passes to the interpreter
            // unchanged.
            return Callbacks.ContinueWithNow(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.DemoMode.
    /// </summary>
    [_Attributes.ObjectId("3f150d9d-9778-44f8-82d4-92897d224b7a")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class DemoMode : _Commands.Default
    {
        #region Public Constructors
        public DemoMode(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Pass-through; this class itself holds no mode or other state.
            return Callbacks.DemoMode(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.DisableInterpreterCreation.
    /// </summary>
    [_Attributes.ObjectId("d5c4133b-fc9a-4fe7-a2e9-9ed013b5c36c")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class DisableInterpreterCreation : _Commands.Default
    {
        #region Public Constructors
        public DisableInterpreterCreation(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Forwards the call unchanged; its counterpart EnableInterpreterCreation forwards to
            // its own Callbacks method in the same way.
            return Callbacks.DisableInterpreterCreation(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// The only command in the network group; its behaviour is entirely in
    /// Callbacks.DownloadAndInstall.
    /// </summary>
    [_Attributes.ObjectId("048517c8-f5d8-4c3d-b173-d6a581857c9e")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("network")]
    internal sealed class DownloadAndInstall : _Commands.Default
    {
        #region Public Constructors
        public DownloadAndInstall(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Any exception or error code from Callbacks.DownloadAndInstall reaches the caller
            // without handling here.
            return Callbacks.DownloadAndInstall(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// scriptEnvironment command backed by Callbacks.EnableExtractAndApply.
    /// </summary>
    [_Attributes.ObjectId("d030b7f0-6f70-4451-96a6-f5ab83427174")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class EnableExtractAndApply : _Commands.Default
    {
        #region Public Constructors
        public EnableExtractAndApply(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Straight forward call; result receives whatever Callbacks.EnableExtractAndApply
            // writes.
            return Callbacks.EnableExtractAndApply(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Variable-group command backed by Callbacks.EnableInterpreterCreation.
    /// </summary>
    [_Attributes.ObjectId("c8a3dfca-3c74-47f9-acc5-1178d16ef4ee")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("variable")]
    internal sealed class EnableInterpreterCreation : _Commands.Default
    {
        #region Public Constructors
        public EnableInterpreterCreation(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Returns the callback's code unchanged, with no state kept here.
            return Callbacks.EnableInterpreterCreation(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// scriptEnvironment command backed by Callbacks.EnableLocalPolicy.
    /// </summary>
    [_Attributes.ObjectId("91b4afda-0d19-4a6b-b8e8-8cd1d30d7693")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class EnableLocalPolicy : _Commands.Default
    {
        #region Public Constructors
        public EnableLocalPolicy(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // All four arguments go through in order to Callbacks.EnableLocalPolicy.
            return Callbacks.EnableLocalPolicy(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// scriptEnvironment command backed by Callbacks.EnableSecurity.
    /// </summary>
    [_Attributes.ObjectId("924bdca5-519b-4d66-8267-a644efd0685a")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("scriptEnvironment")]
    internal sealed class EnableSecurity : _Commands.Default
    {
        #region Public Constructors
        public EnableSecurity(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Pass-through; the flags merged in the constructor are set on the instance, not used
            // by this method.
            return Callbacks.EnableSecurity(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Engine-group command backed by Callbacks.EvaluateFile.
    /// </summary>
    [_Attributes.ObjectId("49ba43de-d03f-4599-a0b9-6a8b6550e8b1")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class EvaluateFile : _Commands.Default
    {
        #region Public Constructors
        public EvaluateFile(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Forwards unchanged; any checks on the arguments happen inside
            // Callbacks.EvaluateFile.
            return Callbacks.EvaluateFile(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Engine-group command backed by Callbacks.EvaluateStream.
    /// </summary>
    [_Attributes.ObjectId("2be7f316-0c02-4687-9619-048ecfbfc151")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class EvaluateStream : _Commands.Default
    {
        #region Public Constructors
        public EvaluateStream(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Returns Callbacks.EvaluateStream's code and leaves result as the callback set it.
            return Callbacks.EvaluateStream(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Engine-group command backed by Callbacks.EvaluateInSandbox.
    /// </summary>
    [_Attributes.ObjectId("d02125da-4efd-4fde-b1af-4d7a6df6877a")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class EvaluateInSandbox : _Commands.Default
    {
        #region Public Constructors
        public EvaluateInSandbox(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // Pass-through to Callbacks.EvaluateInSandbox with the caller's interpreter,
            // unchanged.
            return Callbacks.EvaluateInSandbox(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Engine-group command backed by Callbacks.EvaluateWithCleanup.
    /// </summary>
    [_Attributes.ObjectId("e9f6f314-5312-4e23-992f-dc3aa3b04091")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class EvaluateWithCleanup : _Commands.Default
    {
        #region Public Constructors
        public EvaluateWithCleanup(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // No try or finally here, so any cleanup around the call is up to
            // Callbacks.EvaluateWithCleanup.
            return Callbacks.EvaluateWithCleanup(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}

namespace Licensing.Transient.Commands
{
    /// <summary>
    /// Last of the engine-group commands; Callbacks.EvaluateWithoutError carries its behaviour.
    /// </summary>
    [_Attributes.ObjectId("71cd1a81-ccf3-441d-a503-a9ea402f67ad")]
    [_Attributes.CommandFlags(CommandFlags.SafeCore | CommandFlags.Safe)]
    [_Attributes.ObjectGroup("engine")]
    internal sealed class EvaluateWithoutError : _Commands.Default
    {
        #region Public Constructors
        public EvaluateWithoutError(
            ICommandData commandData /* in */
            )
            : base(commandData)
        {
            InstanceHolder363.SetFlags(this, ZenithNinth.GetFlags(this) |
                (EmberThird.GetCommandFlags(IndexSecond.GetBaseType(
                InstanceHolder418.GetObjectType(this))) | YokeFourth.GetCommandFlags(this)));
        }
        #endregion








        #region Public Methods
        public override ReturnCode Execute(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ArgumentList arguments,  /* in */
            ref Result result        /* out */
            )
        {
            // The return code is not rewritten here, so whether an error code reaches the caller
            // depends only on Callbacks.EvaluateWithoutError.
            return Callbacks.EvaluateWithoutError(interpreter, clientData, arguments, ref result);
        }
        #endregion
    }
}
