using System;

namespace App.Licensing
{
    /// <summary>
    /// Which policy decisions the trace writer reports; the setting is in the hidden resource
    /// store.
    /// </summary>
    [Flags()]
    internal enum PolicyTraceFlags
    {
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// What the writeStatus command reports. The policy types share these bits: a policy type
    /// that is set reports the commands of that type.
    /// </summary>
    [Flags()]
    internal enum StatusFlags : ulong
    {
        None = 0x0,
        Current = 0x100,
        Commands = 0x200,
        PluginName = 0x400,
        CallbackName = 0x800,
        ExecutionPolicy = 0x1000,
        ScriptFlags = 0x2000,
        PathFlags = 0x4000,
        NetworkFlags = 0x8000,
        CallbackNames = 0x10000,
        Policies = 0x20000,
        NoHeader = 0x40000,
        Default = Current | Commands | Policies
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// How evaluateFile and evaluateStream read and run a script.
    /// </summary>
    [Flags()]
    internal enum EvaluateCommandFlags : ulong
    {
        None = 0x0,
        Trace = 0x1,
        NoLicense = 0x2,
        Decrypt = 0x4,
        Trusted = 0x8,
        Text = 0x10,
        CodeAndResult = 0x20,
        AllowNonDefault = 0x40,
        Light = 0x80,
        Paths = 0x100,
        Close = 0x200,
        Safe = 0x400,
        WrapReturn = 0x800
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum EnableSecurityFlags : ulong
    {
        None = 0x0,
        Trusted = 0x1,
        NoDefault = 0x2,
        AlreadySecured = 0x4,
        Members = 0x8
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// What maybeRecordResult runs: a command, a script, or (Automatic) the one its values
    /// describe.
    /// </summary>
    [Flags()]
    internal enum RecordResultType : ulong
    {
        None = 0x0,
        Command = 0x1,
        Script = 0x2,
        Automatic = 0x4,
        Default = Automatic
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum SnippetFlags : ulong
    {
        None = 0x0,
        AddNames = 0x1
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum SwapFlags : ulong
    {
        None = 0x0,
        Persist = 0x1,
        Default = None
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum InstallFlags : ulong
    {
        None = 0x0,
        NewSetFlags = 0x1,
        Default = None
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum PackageIfNeededFlags : ulong
    {
        None = 0x0,
        PolicyCache = 0x1,
        Default = None
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    internal enum PackageFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// What the rules of configureRuleSet apply to.
    /// </summary>
    [Flags()]
    internal enum RuleSetType : ulong
    {
        None = 0x0,
        PerEntity = 0x1,
        ClientData = 0x2,
        PluginData = 0x4
    }

    ///////////////////////////////////////////////////////////////////////////

    // Kinds whose values are not named by the add-on's code: only None.
    internal enum TimeoutType { }
    internal enum TicketScope { None = 0 }
    [Flags()] internal enum QueryStatusFlags : ulong { None = 0x0 }
    [Flags()] internal enum LicenseType : ulong { None = 0x0 }
    internal enum FlagType { None = 0 }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The sub-commands of the snippet command.
    /// </summary>
    internal static class SnippetSubCommand
    {
        internal const string Evaluate = "evaluate";
        internal const string Execute = "execute";
        internal const string Parse = "parse";
        internal const string Subst = "subst";
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The properties of a policy that changePolicyProperty reads and sets.
    /// </summary>
    internal static class PolicyItem
    {
        internal const string FlagsMember = "Flags";
        internal const string FlagMember = "Flag";
        internal const string ValueMember = "Value";
        internal const string PackageFlagsMember = "PackageFlags";
        internal const string PathFlagsMember = "PathFlags";
        internal const string NetworkFlagsMember = "NetworkFlags";
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Names of the per-policy variables, as changeNetworkFlags names its own: the property, an
    /// underscore and the policy type.
    /// </summary>
    internal static class VariableNameFormat
    {
        internal const string Duration = "duration_{0}";
        internal const string Version = "version_{0}";
    }
}
