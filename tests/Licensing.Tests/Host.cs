using System;
using System.Reflection;
using App.Licensing;
using Eagle._Components.Public;
using Eagle._Components.Public.Delegates;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;
using Licensing.Components.Private.Commands;

namespace Licensing.Tests
{
    /// <summary>
    /// The host's part for the tests: an interpreter with the add-on's licence object, the named
    /// handlers as commands (given the licence object as client data), and a "licensing" ensemble
    /// for the handlers written as its sub-commands (their operands start after the sub-command).
    /// </summary>
    public sealed class Host
    {
        public readonly Interpreter Interpreter = new Interpreter();
        internal readonly LicenseIdentifier License;

        public Host(params string[] handlers)
        {
            License = ClientContextFactory.Create(Interpreter, null);

            foreach (string handler in handlers)
                Add(handler.Substring(0, 1).ToLowerInvariant() + handler.Substring(1), GetHandler(handler));

            Add("licensing", delegate(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
            {
                return GetHandler(arguments[1])(interpreter, clientData, arguments, ref result);
            });
        }

        private static ExecuteCallback GetHandler(string name)
        {
            MethodInfo method = typeof(Callbacks).GetMethod(name.Substring(0, 1).ToUpperInvariant() + name.Substring(1),
                BindingFlags.Public | BindingFlags.Static);

            return (ExecuteCallback)Delegate.CreateDelegate(typeof(ExecuteCallback), method);
        }

        public void Add(string name, ExecuteCallback callback)
        {
            Result error = null;

            Assert(Interpreter.AddCommand(name, callback, License, ref error), error);
        }

        internal void Add(string name, Type commandType)
        {
            Result error = null;
            IExecute command = (IExecute)Activator.CreateInstance(commandType,
                new CommandData(name, null, CommandFlags.None, null, null));

            Assert(Interpreter.AddCommand(name, command, License, ref error), error);
        }

        private static void Assert(ReturnCode code, Result error)
        {
            if (code != ReturnCode.Ok)
                throw new InvalidOperationException(error);
        }

        /// <summary>
        /// Evaluates a command line: the code and the result text.
        /// </summary>
        public string Eval(string text)
        {
            Result result = null;
            ReturnCode code = Interpreter.EvaluateScript(text, ref result);

            return code + " " + result;
        }
    }
}
