/*
 * Default.cs --
 *
 * Stand-in for the script engine's plug-in base class (Eagle._Plugins.Default), written from the add-on's plug-in
 * classes, which derive from it, and the host's loading (Interpreter.LoadPlugin). Not the engine itself.
 */

using Eagle._Components.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Plugins
{
    public class Default : IPlugin
    {
        public Default()
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A plug-in that adds nothing to the interpreter loads as it is.
        /// </summary>
        public virtual ReturnCode Initialize(Interpreter interpreter, IClientData clientData, ref Result result)
        {
            return ReturnCode.Ok;
        }
    }
}
