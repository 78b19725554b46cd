/*
 * Attributes.cs --
 *
 * Stand-in for the script engine's attributes (Eagle._Attributes), written from the add-on's use of them: the
 * host reads the command flags when it registers a command class; the others only mark. Not the engine itself.
 */

using System;
using Eagle._Components.Public;

namespace Eagle._Attributes
{
    /// <summary>
    /// Fixed identity of a type. The add-on repeats it on the pieces of one partial class, so it may occur more than
    /// once.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    public sealed class ObjectIdAttribute : Attribute
    {
        public ObjectIdAttribute(string value)
        {
            // do nothing.
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Method, Inherited = false)]
    public sealed class ObjectGroupAttribute : Attribute
    {
        public ObjectGroupAttribute(string value)
        {
            // do nothing.
        }
    }

    ///////////////////////////////////////////////////////////////////////////

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Method, Inherited = false)]
    public sealed class CommandFlagsAttribute : Attribute
    {
        public CommandFlagsAttribute(CommandFlags flags)
        {
            Flags = flags;
        }

        public CommandFlags Flags { get; private set; }
    }

    ///////////////////////////////////////////////////////////////////////////

    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class MethodFlagsAttribute : Attribute
    {
        public MethodFlagsAttribute(MethodFlags flags)
        {
            // do nothing.
        }
    }
}
