/*
 * Interpreter.cs --
 *
 * Stand-in for the script engine's interpreter (Eagle._Components.Public), written from the add-on's use of it:
 * a culture, a table of variables, a table of commands, the loading of a plug-in that adds commands, and
 * evaluation of a script into the Execute calls of its commands. It has no built-in commands and only the plain
 * script syntax (Eagle._Components.Private.Parser). Not the engine itself.
 */

using System;
using System.Collections.Generic;
using System.Globalization;
using Eagle._Components.Private;
using Eagle._Components.Public.Delegates;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public sealed class Interpreter
    {
        #region Private Data
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, string> variables = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, CommandEntry> commands = new Dictionary<string, CommandEntry>(StringComparer.Ordinal);
        private CultureInfo cultureInfo = CultureInfo.InvariantCulture;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public CultureInfo CultureInfo
        {
            get { lock (syncRoot) { return cultureInfo; } }
            set { lock (syncRoot) { cultureInfo = value; } }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Variables
        /// <summary>
        /// Variables are global; a leading "::" names the same variable.
        /// </summary>
        private static string GetVariableName(string name)
        {
            return ((name != null) && name.StartsWith("::", StringComparison.Ordinal)) ? name.Substring(2) : name;
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode SetVariableValue(VariableFlags flags, string name, string value, ref Result error)
        {
            name = GetVariableName(name);

            if (String.IsNullOrEmpty(name))
            {
                error = "invalid variable name";
                return ReturnCode.Error;
            }

            lock (syncRoot)
            {
                string oldValue;

                if (((flags & VariableFlags.AppendValue) == VariableFlags.AppendValue) &&
                    variables.TryGetValue(name, out oldValue) && !String.IsNullOrEmpty(oldValue))
                {
                    if ((flags & VariableFlags.ListValue) == VariableFlags.ListValue)
                        value = oldValue + " " + StringList.FormatElement(value);
                    else
                        value = oldValue + value;
                }
                else if ((flags & VariableFlags.ListValue) == VariableFlags.ListValue)
                {
                    value = StringList.FormatElement(value);
                }

                variables[name] = value;
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode GetVariableValue(VariableFlags flags, string name, ref Result value, ref Result error)
        {
            string localValue;

            lock (syncRoot)
            {
                if ((name != null) && variables.TryGetValue(GetVariableName(name), out localValue))
                {
                    value = localValue;
                    return ReturnCode.Ok;
                }
            }

            if ((flags & VariableFlags.NoError) == VariableFlags.NoError)
            {
                value = null;
                return ReturnCode.Ok;
            }

            error = String.Format("can't read \"{0}\": no such variable", name);
            return ReturnCode.Error;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// As GetVariableValue, where a missing variable reads as empty.
        /// </summary>
        public ReturnCode GetVariableValue2(VariableFlags flags, string name, ref Result value, ref Result error)
        {
            return GetVariableValue(flags | VariableFlags.NoError, name, ref value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode SetVariableValue(VariableFlags flags, string name, string value, object traces, ref Result error)
        {
            return SetVariableValue(flags, name, value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode SetVariableValue(string name, string value, ref Result error)
        {
            return SetVariableValue(VariableFlags.None, name, value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        public bool PreviousFramesAreUsable { get { return true; } }
        public bool GlobalFrameIsUsable { get { return true; } }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode UnsetVariable(VariableFlags flags, string name, ref Result error)
        {
            lock (syncRoot)
            {
                if ((name != null) && variables.Remove(GetVariableName(name)))
                    return ReturnCode.Ok;
            }

            error = String.Format("can't unset \"{0}\": no such variable", name);
            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Commands
        private sealed class CommandEntry
        {
            public IExecute Execute;
            public ExecuteCallback Callback;
            public IClientData ClientData;
        }

        ///////////////////////////////////////////////////////////////////////

        private ReturnCode AddCommand(string name, IExecute execute, ExecuteCallback callback, IClientData clientData,
            ref Result error)
        {
            if (String.IsNullOrEmpty(name))
            {
                error = "invalid command name";
                return ReturnCode.Error;
            }

            if ((execute == null) && (callback == null))
            {
                error = "invalid command";
                return ReturnCode.Error;
            }

            CommandEntry entry = new CommandEntry();

            entry.Execute = execute;
            entry.Callback = callback;
            entry.ClientData = clientData;

            lock (syncRoot)
            {
                if (commands.ContainsKey(name))
                {
                    error = String.Format("can't add \"{0}\": command already exists", name);
                    return ReturnCode.Error;
                }

                commands.Add(name, entry);
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds a command object, such as a subclass of Eagle._Commands.Default; it is called with the client data
        /// given here.
        /// </summary>
        public ReturnCode AddCommand(string name, IExecute execute, IClientData clientData, ref Result error)
        {
            return AddCommand(name, execute, null, clientData, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds a method with the command signature as a command.
        /// </summary>
        public ReturnCode AddCommand(string name, ExecuteCallback callback, IClientData clientData, ref Result error)
        {
            return AddCommand(name, null, callback, clientData, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Finds a command by name; a method added as a command is handed out as an IExecute that calls it.
        /// </summary>
        public ReturnCode GetCommand(string name, LookupFlags flags, ref long token, ref ICommand command, ref Result error)
        {
            CommandEntry entry;

            lock (syncRoot)
            {
                if ((name == null) || !commands.TryGetValue(name, out entry))
                {
                    error = String.Format("invalid command name \"{0}\"", name);
                    return ReturnCode.Error;
                }
            }

            command = (entry.Execute as ICommand) ?? new CallbackCommand(entry.Execute, entry.Callback);
            token = entry.GetHashCode();
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        private sealed class CallbackCommand : ICommand
        {
            private readonly IExecute execute;
            private readonly ExecuteCallback callback;

            public CallbackCommand(IExecute execute, ExecuteCallback callback)
            {
                this.execute = execute;
                this.callback = callback;
            }

            public ReturnCode Execute(Interpreter interpreter, IClientData clientData, ArgumentList arguments, ref Result result)
            {
                return (callback != null) ? callback(interpreter, clientData, arguments, ref result) :
                    execute.Execute(interpreter, clientData, arguments, ref result);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Completes a unique prefix of a sub-command name from the names of an ensemble.
        /// </summary>
        public ReturnCode GetEnsembleMappingOrError(EnsembleDictionary subCommands, object unused1, bool strict,
            object unused2, ref string subCommand, ref Result error)
        {
            return ArgumentOps.GetEnsembleDictionarySubCommandAndValidate(
                this, subCommands, unused1, strict, unused2, ref subCommand, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The interactive host; this stand-in has none.
        /// </summary>
        public IHost GetHost()
        {
            return null;
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode RemoveCommand(string name, ref Result error)
        {
            lock (syncRoot)
            {
                if ((name != null) && commands.Remove(name))
                    return ReturnCode.Ok;
            }

            error = String.Format("can't remove \"{0}\": command doesn't exist", name);
            return ReturnCode.Error;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Plug-ins
        /// <summary>
        /// Loads a plug-in as a host does: creates the named plug-in class of the assembly file (it
        /// may be internal) and lets it load itself into this interpreter.
        /// </summary>
        public ReturnCode LoadPlugin(string fileName, string typeName, IClientData clientData, ref IPlugin plugin,
            ref Result error)
        {
            IPlugin localPlugin;

            try
            {
                Type type = System.Reflection.Assembly.LoadFrom(fileName).GetType(typeName, true);

                localPlugin = (IPlugin)Activator.CreateInstance(type, true);
            }
            catch (Exception e)
            {
                error = e;
                return ReturnCode.Error;
            }

            if (localPlugin.Initialize(this, clientData, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            plugin = localPlugin;
            return ReturnCode.Ok;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Evaluation
        /// <summary>
        /// Runs one command: the first word names it, and all the words go to its Execute.
        /// </summary>
        internal ReturnCode Execute(ArgumentList arguments, ref Result result)
        {
            string name = arguments[0];
            CommandEntry entry;

            lock (syncRoot)
            {
                if (!commands.TryGetValue(name, out entry))
                {
                    result = String.Format("invalid command name \"{0}\"", name);
                    return ReturnCode.Error;
                }
            }

            Result localResult = null;
            ReturnCode code;

            try
            {
                code = new CallbackCommand(entry.Execute, entry.Callback).Execute(
                    this, entry.ClientData, arguments, ref localResult);
            }
            catch (Exception e)
            {
                localResult = e;
                code = ReturnCode.Error;
            }

            result = (localResult != null) ? localResult : (Result)String.Empty;
            return code;
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Evaluates the commands of a script in order; the result is that of the last one, or of the first that
        /// does not return Ok.
        /// </summary>
        public ReturnCode EvaluateScript(string text, ref Result result)
        {
            int index = 0;

            return Parser.Evaluate(this, text ?? String.Empty, ref index, false, ref result);
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode EvaluateFile(string fileName, ref Result result)
        {
            string text;

            try
            {
                text = System.IO.File.ReadAllText(fileName);
            }
            catch (Exception e)
            {
                result = e;
                return ReturnCode.Error;
            }

            return EvaluateScript(text, ref result);
        }
        #endregion
    }
}
