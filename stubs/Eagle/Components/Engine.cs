/*
 * Engine.cs --
 *
 * Stand-in for the script engine's evaluation helpers and error messages (Eagle._Components.Public.Engine),
 * written from the add-on's calls. Not the engine itself.
 */

using System;
using Eagle._Containers.Public;
using Eagle._Interfaces.Public;

namespace Eagle._Components.Public
{
    public static class Engine
    {
        #region Evaluation
        public static ReturnCode EvaluateScript(Interpreter interpreter, string text, ref Result result)
        {
            return interpreter.EvaluateScript(text, ref result);
        }

        ///////////////////////////////////////////////////////////////////////

        public static EngineFlags GetEngineFlags(Interpreter interpreter, bool unused)
        {
            // A fixed value that ignores the interpreter, unlike the engine, where these flags
            // come from the interpreter's own state.
            return EngineFlags.None;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode GetIExecute(Interpreter interpreter, object unused, EngineFlags engineFlags, string name,
            ArgumentList arguments, LookupFlags lookupFlags, ref IExecute execute, ref Result error)
        {
            long token = 0;
            ICommand command = null;

            if (interpreter.GetCommand(name, lookupFlags, ref token, ref command, ref error) != ReturnCode.Ok)
                return ReturnCode.Error;

            execute = command;
            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode Execute(string name, IExecute execute, Interpreter interpreter, IClientData clientData,
            ArgumentList arguments, object unused1, object unused2, object unused3, object unused4, bool unused5,
            ref Result result)
        {
            if (execute == null)
            {
                result = String.Format("invalid command \"{0}\"", name);
                return ReturnCode.Error;
            }

            return execute.Execute(interpreter, clientData, arguments, ref result);
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode IsPresentVariable(Interpreter interpreter, VariableFlags flags, string name)
        {
            Result value = null;
            Result error = null;

            return interpreter.GetVariableValue(flags, name, ref value, ref error);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The object of the given type that the client data is, if it is one.
        /// </summary>
        public static T GetInverseClientData<T>(object clientData) where T : class
        {
            return clientData as T;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Error Messages
        public static readonly string NullInterpreterError = "invalid interpreter";
        public static readonly string NullArgumentsError = "invalid argument list";

        public static string GetNullInterpreterError() { return NullInterpreterError; }
        public static string GetNullArgumentListError() { return NullArgumentsError; }
        public static string GetClientDataNotFoundError() { return "invalid client data"; }
        public static string GetNullVariableNamesError() { return "invalid variable names"; }

        public static string NoObjectFromClientDataError(object clientData, string typeName)
        {
            return String.Format("client data does not hold an object of type {0}", typeName);
        }

        public static string ExpectedCommandWithOptionsInvalidError(string name, string syntax)
        {
            return String.Format("wrong # args: should be \"{0} {1}\"", name, syntax);
        }

        public static string GetOperatorExpectedErrorMessage(string syntax, string subCommand, string command)
        {
            return String.Format("wrong # args: should be \"{0} {1} {2}\"", command, subCommand, syntax);
        }

        public static string GetOperatorNotSupportedErrorMessage(string value, string what)
        {
            return String.Format("unsupported {0} \"{1}\"", what, value);
        }

        public static string GetInvalidArgumentTypeError(string what, string reason)
        {
            return String.Format("invalid {0}: {1}", what, reason);
        }

        public static string GetInvalidArgumentValueErrorMessage(string what, string value, string name)
        {
            return String.Format("invalid {0} \"{1}\"", what ?? "value", name ?? value);
        }

        public static string GetUnrecognizedVersionErrorMessage(string value, string what)
        {
            return String.Format("unrecognized {0} \"{1}\"", what, value);
        }

        public static string GetCannotBeConvertedErrorMessage(string what, string value, object unused1, object unused2)
        {
            return String.Format("{0} \"{1}\" cannot be converted", what, value);
        }

        public static string GetCannotBeObtainedErrorMessage(string what, string name)
        {
            return String.Format("{0} \"{1}\" cannot be obtained", what ?? "value", name);
        }

        public static string GetCannotBePerformedErrorMessage(string reason, string operation)
        {
            return String.Format("{0} cannot be performed: {1}", operation, reason);
        }

        public static string GetCannotBeSetErrorMessage(string what, string value, string name)
        {
            return String.Format("{0} \"{1}\" cannot be set", what ?? "value", name);
        }

        public static string GetWouldBlockErrorMessage(string what, string name, string operation)
        {
            return String.Format("{0} \"{1}\" would block {2}", what, name, operation);
        }
        #endregion
    }
}
