/*
 * Objects.cs --
 *
 * Stand-in for small script engine types (Eagle._Components.Public and .Delegates) that the add-on and its host
 * use: the data a command is created with, the base of remotable script objects, a module, and the command
 * signature as a delegate. Not the engine itself.
 */

using System;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public sealed class CommandData : ICommandData
    {
        public CommandData(string name, CommandFlags flags, IPlugin plugin)
        {
            Name = name;
            Flags = flags;
            Plugin = plugin;
        }

        public string Name { get; private set; }
        public CommandFlags Flags { get; private set; }
        public IPlugin Plugin { get; private set; }
    }

    ///////////////////////////////////////////////////////////////////////////

    public class ScriptMarshalByRefObject : MarshalByRefObject
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Only named by a type alias in the add-on.
    /// </summary>
    public sealed class Plugin
    {
        // do nothing.
    }

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Only named by a type alias in the add-on.
    /// </summary>
    public sealed class Module
    {
        // do nothing.
    }
}

namespace Eagle._Components.Public.Delegates
{
    public delegate ReturnCode ExecuteCallback(
        Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
}
