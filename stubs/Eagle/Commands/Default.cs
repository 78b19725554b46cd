/*
 * Default.cs --
 *
 * Stand-in for the script engine's command base class (Eagle._Commands.Default), written from the add-on's
 * commands: each is created with an ICommandData, reads its name, plug-in and flags from the base, and overrides
 * Execute. Not the engine itself.
 */

using Eagle._Components.Public;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Commands
{
    public class Default : ICommand
    {
        public Default(ICommandData commandData)
        {
            if (commandData != null)
            {
                Name = commandData.Name;
                Flags = commandData.Flags;
                Plugin = commandData.Plugin;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Name { get; private set; }
        public CommandFlags Flags { get; set; }
        public IPlugin Plugin { get; private set; }

        /// <summary>
        /// For an ensemble command: its sub-commands, and those allowed where the command is restricted.
        /// </summary>
        public virtual EnsembleDictionary SubCommands { get; set; }
        public virtual EnsembleDictionary AllowedSubCommands { get; set; }

        ///////////////////////////////////////////////////////////////////////

        public virtual ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
        {
            result = string.Format("command \"{0}\" has no body", Name);
            return ReturnCode.Error;
        }
    }
}
