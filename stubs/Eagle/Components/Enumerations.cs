/*
 * Enumerations.cs --
 *
 * Stand-in for the script engine's enumerations (Eagle._Components.Public): the values the add-on names. Flag
 * sets are ulong, as the add-on casts 64-bit constants to them. The numbers are this stand-in's own.
 */

using System;

namespace Eagle._Components.Public
{
    public enum ReturnCode
    {
        Ok = 0,
        Error = 1,
        Return = 2,
        Break = 3,
        Continue = 4
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum CommandFlags : ulong
    {
        None = 0x0,
        Safe = 0x1,
        Unsafe = 0x2,
        SafeCore = 0x4
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum MethodFlags : ulong
    {
        PluginPolicy = 0x1
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum IdentifierKind
    {
        None = 0,
        Interpreter = 1,
        Execute = 2,
        KeyRing = 3,
        TextValue = 4
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum VariableFlags : ulong
    {
        None = 0x0,
        AppendValue = 0x1,
        ListValue = 0x2,
        NoError = 0x4,              /* a missing variable reads as empty */
        GlobalOnly = 0x8,
        NoNamespace = 0x10,
        NoArrayName = 0x20,
        NoElement = 0x40,
        NoConvert = 0x80,
        GlobalOnlyMask = GlobalOnly,
        GlobalNamespaceMask = GlobalOnly | NoNamespace,
        DefinedOnlyNoErrorMask = NoError,
        UnsetNoErrorMask = NoError,
        ApplicationMask = NoError | GlobalOnly,
        AppDomainMask = GlobalOnly,
        ErrorMask = NoError,
        NoConvertMask = NoConvert
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum TracePriority : ulong
    {
        Medium = 0x2,
        High = 0x4,
        CommandDebug3 = 0x10,
        CommandDebug4 = 0x20,
        LicenseDebug = 0x40,
        VendorDebug = 0x80,
        LicenseError = 0x100,
        CleanupError = 0x200,
        DatabaseError = 0x400,
        SelfSecurityWarning = 0x800
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum PolicyType : ulong
    {
        None = 0x0,
        Identity = 0x1
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum ExecutionPolicy : ulong
    {
        None = 0x0,
        Denied = 0x1,
        Interactive = 0x2,
        Mask = 0xFF
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum TrustFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum ScriptFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum PathFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum NetworkFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum PluginFlags : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    // The interpreter creation settings that the add-on's SDK names as raw numbers.
    [Flags()] public enum CreateFlags : ulong { }
    /// <summary>
    /// These, like CreateFlags, name no values here, so the SDK's raw numbers pass through
    /// unchecked; the engine's enumerations name each of these bits.
    /// </summary>
    [Flags()] public enum HostCreateFlags : ulong { }
    [Flags()] public enum InitializeFlags : ulong { }
    [Flags()] public enum InterpreterFlags : ulong { }
    [Flags()] public enum CacheFlags : ulong { }
    [Flags()] public enum DisableFlags : ulong { }
    [Flags()] public enum ObjectOptionType : ulong { }
    [Flags()] public enum ObjectFlags : ulong { }
    [Flags()] public enum InterpreterType : ulong { }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum ValueFlags : ulong
    {
        None = 0x0,
        Boolean = 0x1,
        Integer = 0x2,
        WideInteger = 0x4,
        TimeSpan = 0x8,
        AllowAdjustFlags = 0x10,
        AnyBoolean = Boolean,
        AnyInteger = Integer,
        AnyWideInteger = WideInteger,
        AnyTimeSpanNoVariables = TimeSpan
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum LookupFlags : ulong
    {
        None = 0x0,
        Default = 0x1,
        UnsafeUnimportable = 0x2
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum MatchMode
    {
        None = 0,
        Exact = 1,
        Glob = 2,
        RegExp = 3,
        FullName = 4
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()] public enum EngineFlags : ulong { None = 0x0 }
    [Flags()] public enum QueueFlags : ulong { BackgroundThreads = 0x1 }
    [Flags()] public enum UriFlags : ulong { PartExistFail = 0x1 }
}
