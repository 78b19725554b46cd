/*
 * Implements script commands for three on/off modes and for removing a variable. Each callback
 * follows the same path: it checks the interpreter and argument list, checks the argument count,
 * gets a LicenseIdentifier from the client data, and takes that identifier's lock before touching
 * any interpreter variable. The three mode commands read their named variable and parse it as a
 * boolean using the identifier's culture. Given an extra argument, they parse and store it, then
 * call ClientDataChecker.Check with the variable name. UnsetVariable passes the named variable to
 * the identifier's own unset method. On any failure the message is left in result and Error is
 * returned.
 */
namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Globalization;
    using App.Licensing;
    using Eagle._Attributes;
    using Eagle._Components.Private;
    using Eagle._Components.Public;
    using Eagle._Constants;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    using _Attributes = Eagle._Attributes;
    using _Interfaces = Eagle._Interfaces;

    [ObjectId("263539a1-992b-4cfc-97bc-f05538d10d69")]
    internal static partial class Callbacks
    {
        #region Harpy Custom Command Callbacks
        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode DemoMode(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            // The interpreter is checked first because every later step reads or writes one of its
            // variables.
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            // The count includes the command name itself, so 1 means a query and 2 means a set;
            // for example "cmd yes" has a count of 2.
            int argumentCount = arguments.Count;

            if ((argumentCount < 1) || (argumentCount > 2))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} [option]\"",
                    DemoModeCommandName
                    );

                return ReturnCode.Error;
            }

            // The culture and the lock both come from this identifier, so the command cannot go on
            // without one.
            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = "invalid license data";
                return ReturnCode.Error;
            }

            ReturnCode code;

            // The lock must be taken before the variable is read or written; if it fails, result
            // keeps whatever message Lock put there.
            if (pluginData.Lock(ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // localResult starts from ResultHolder.Result and is filled by the read below; it is
            // used only if the read returns Ok.
            Result localResult = ResultHolder.Result;

            // The same flags are passed to this read and to the write below, so both name the
            // variable the same way.
            code = interpreter.GetVariableValue2(
                VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                DemoModeVariableName, ref localResult, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = pluginData.CultureInfo;
            bool? oldValue = null;

            // An empty or null stored value is not parsed and leaves oldValue null, so such a
            // query returns a null result instead of an error.
            if (!String.IsNullOrEmpty(localResult))
            {
                // A stored value that does not parse as a boolean makes even a plain query fail,
                // with the parser's message in result.
                if (Value.GetBoolean2(
                        localResult, ValueFlags.AnyBoolean,
                        cultureInfo, ref oldValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            bool? newValue = null;

            if (argumentCount == 2)
            {
                // The option is parsed with the same flags and culture as the stored value, so the
                // two are read by the same rules.
                if (Value.GetBoolean2(
                        arguments[1].String, ValueFlags.AnyBoolean,
                        cultureInfo, ref newValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // A parsed value is stored as a boolean Result, not as the option's original text;
                // if the parse leaves it null, ResultHolder.Result is stored instead.
                localResult = (newValue != null) ?
                    (Result)(bool)newValue :
                    ResultHolder.Result;

                code = interpreter.SetVariableValue(
                    VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                    DemoModeVariableName, localResult, null, ref result);

                if (code != ReturnCode.Ok)
                    return ReturnCode.Error;

                // The check runs only on the set path and only after the write has succeeded;
                // queries never reach it.
                ClientDataChecker.Check(clientData, DemoModeVariableName);

                // A set returns the value just stored, not the one it replaced.
                result = (newValue != null) ? (Result)(bool)newValue : null;
            }
            else
            {
                // A query returns the parsed stored value, or null when the variable was empty.
                result = (oldValue != null) ? (Result)(bool)oldValue : null;
            }

            /////////////////////////////////////////////

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode TestMode(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            // With only the command name, the set block is skipped and the current value is
            // returned. With three or more words, the usage message names TestModeCommandName.
            int argumentCount = arguments.Count;

            if ((argumentCount < 1) || (argumentCount > 2))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} [option]\"",
                    TestModeCommandName
                    );

                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = "invalid license data";
                return ReturnCode.Error;
            }

            ReturnCode code;

            // No variable access happens until this lock succeeds, the same order as in the other
            // mode commands.
            if (pluginData.Lock(ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            Result localResult = ResultHolder.Result;

            code = interpreter.GetVariableValue2(
                VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                TestModeVariableName, ref localResult, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = pluginData.CultureInfo;
            bool? oldValue = null;

            // Because empty is skipped rather than parsed, an unset mode reads as null rather than
            // false.
            if (!String.IsNullOrEmpty(localResult))
            {
                if (Value.GetBoolean2(
                        localResult, ValueFlags.AnyBoolean,
                        cultureInfo, ref oldValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            bool? newValue = null;

            if (argumentCount == 2)
            {
                if (Value.GetBoolean2(
                        arguments[1].String, ValueFlags.AnyBoolean,
                        cultureInfo, ref newValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                // For example, an option that parses to false is written back as the boolean
                // Result of false.
                localResult = (newValue != null) ?
                    (Result)(bool)newValue :
                    ResultHolder.Result;

                code = interpreter.SetVariableValue(
                    VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                    TestModeVariableName, localResult, null, ref result);

                if (code != ReturnCode.Ok)
                    return ReturnCode.Error;

                // The check is reached only after both the parse and the write have succeeded.
                ClientDataChecker.Check(clientData, TestModeVariableName);

                result = (newValue != null) ? (Result)(bool)newValue : null;
            }
            else
            {
                result = (oldValue != null) ? (Result)(bool)oldValue : null;
            }

            /////////////////////////////////////////////

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode FailSafeMode(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Zero arguments and more than two both produce the usage message with
            // FailSafeModeCommandName.
            if ((argumentCount < 1) || (argumentCount > 2))
            {
                result = String.Format(
                    "wrong # args: should be \"{0} [option]\"",
                    FailSafeModeCommandName
                    );

                return ReturnCode.Error;
            }

            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = "invalid license data";
                return ReturnCode.Error;
            }

            ReturnCode code;

            // A failed lock returns Error before the variable is read, so nothing is changed.
            if (pluginData.Lock(ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            Result localResult = ResultHolder.Result;

            code = interpreter.GetVariableValue2(
                VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                FailSafeModeVariableName, ref localResult, ref result);

            if (code != ReturnCode.Ok)
                return ReturnCode.Error;

            CultureInfo cultureInfo = pluginData.CultureInfo;
            bool? oldValue = null;

            // Parsing the old value happens even on the set path, so a corrupt stored value blocks
            // setting a new one.
            if (!String.IsNullOrEmpty(localResult))
            {
                if (Value.GetBoolean2(
                        localResult, ValueFlags.AnyBoolean,
                        cultureInfo, ref oldValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            bool? newValue = null;

            if (argumentCount == 2)
            {
                if (Value.GetBoolean2(
                        arguments[1].String, ValueFlags.AnyBoolean,
                        cultureInfo, ref newValue,
                        ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                localResult = (newValue != null) ?
                    (Result)(bool)newValue :
                    ResultHolder.Result;

                // If this write fails, the variable is not updated and ClientDataChecker.Check is
                // skipped.
                code = interpreter.SetVariableValue(
                    VariableFlags.NoNamespace | VariableFlags.NoArrayName,
                    FailSafeModeVariableName, localResult, null, ref result);

                if (code != ReturnCode.Ok)
                    return ReturnCode.Error;

                // The variable name is passed so the check applies to this mode's variable.
                ClientDataChecker.Check(clientData, FailSafeModeVariableName);

                result = (newValue != null) ? (Result)(bool)newValue : null;
            }
            else
            {
                // With no option, this command changes nothing and returns the current value.
                result = (oldValue != null) ? (Result)(bool)oldValue : null;
            }

            /////////////////////////////////////////////

            return ReturnCode.Ok;
        }

        ///////////////////////////////////////////////////////////////////////

        public static ReturnCode UnsetVariable(
            Interpreter interpreter,
            IClientData clientData,
            ArgumentList arguments,
            ref Result result
            )
        {
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            if (arguments == null)
            {
                result = "invalid argument list";
                return ReturnCode.Error;
            }

            int argumentCount = arguments.Count;

            // Exactly one variable name must follow the command name; any other count returns the
            // usage message.
            if (argumentCount != 2)
            {
                result = String.Format(
                    "wrong # args: should be \"{0} varName\"",
                    UnsetVariableCommandName);

                return ReturnCode.Error;
            }

            // As with the mode commands, the identifier supplies the lock taken next.
            LicenseIdentifier pluginData = ClientContextFactory.GetLicenseIdentifier(clientData);

            if (pluginData == null)
            {
                result = "invalid license data";
                return ReturnCode.Error;
            }

            // The lock is taken before the identifier's own unset method is called, in the same
            // order as the other commands.
            if (pluginData.Lock(ref result) != ReturnCode.Ok)
                return ReturnCode.Error;

            // The removal itself is done by the identifier's UnsetVariable; on failure its message
            // is left in result.
            if (pluginData.UnsetVariable(
                    interpreter, arguments[1].String, ref result) != ReturnCode.Ok)
            {
                return ReturnCode.Error;
            }

            // On success the result is the variable name that was given, so a call with "foo"
            // returns foo.
            result = arguments[1];
            return ReturnCode.Ok;
        }
        #endregion
    }
}
