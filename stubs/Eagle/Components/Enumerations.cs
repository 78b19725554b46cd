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
        None = 0x0,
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
        ListValue = 0x2
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum TracePriority : ulong
    {
        None = 0x0,
        Medium = 0x2,
        High = 0x4
    }

    ///////////////////////////////////////////////////////////////////////////

    [Flags()]
    public enum PolicyType : ulong
    {
        None = 0x0
    }

    ///////////////////////////////////////////////////////////////////////////

    public enum ExecutionPolicy : ulong
    {
        None = 0x0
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
    [Flags()] public enum CreateFlags : ulong { None = 0x0 }
    [Flags()] public enum HostCreateFlags : ulong { None = 0x0 }
    [Flags()] public enum InitializeFlags : ulong { None = 0x0 }
    [Flags()] public enum InterpreterFlags : ulong { None = 0x0 }
    [Flags()] public enum CacheFlags : ulong { None = 0x0 }
    [Flags()] public enum DisableFlags : ulong { None = 0x0 }
    [Flags()] public enum ObjectOptionType : ulong { None = 0x0 }
    [Flags()] public enum ObjectFlags : ulong { None = 0x0 }
    [Flags()] public enum InterpreterType : ulong { None = 0x0 }
}
