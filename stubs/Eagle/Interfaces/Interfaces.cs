/*
 * Interfaces.cs --
 *
 * Stand-in for the script engine's interfaces (Eagle._Interfaces.Public), written from the add-on's use of them.
 * Most carry no member because the add-on calls none through them; it only implements, passes or stores them.
 */

using System.Collections.Generic;
using Eagle._Components.Public;
using Eagle._Containers.Public;

namespace Eagle._Interfaces.Public
{
    /// <summary>
    /// What the host hands to every command it runs: the interpreter, the command's client data and the words of
    /// the command.
    /// </summary>
    public interface IExecute
    {
        ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result);
    }

    public interface ICommand : IExecute { }

    /// <summary>
    /// What a command is created with; see Eagle._Commands.Default.
    /// </summary>
    public interface ICommandData
    {
        string Name { get; }
        CommandFlags Flags { get; }
        IPlugin Plugin { get; }
    }

    public interface IStringList : IEnumerable<string> { }

    public interface IClientData { }
    public interface IPluginData { }

    /// <summary>
    /// A plug-in: once the host has created it, it loads itself into an interpreter (its commands).
    /// </summary>
    public interface IPlugin : IPluginData
    {
        ReturnCode Initialize(Interpreter interpreter, IClientData clientData, ref Result result);
    }

    public interface IIdentifierName { }
    public interface IIdentifierBase { }
    public interface IIdentifier { }
    public interface IHaveClientData { }
    public interface IGetClientData { }
    public interface ISetClientData { }
    public interface IMaybeDisposed { }
    public interface IHaveCultureInfo { }
    public interface IHaveInterpreter { }
    public interface IGetInterpreter { }
    public interface ISetInterpreter { }
    public interface IHavePlugin { }
    public interface IHaveFileName { }
    public interface IHaveExecutionPolicy { }
    public interface ICallFrame { }
    public interface IRuleSet { }
    public interface IObject { }
    public interface IPolicyContext { }
    public interface ISubCommand { }
    public interface IHost { }
}
