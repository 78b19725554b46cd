namespace Licensing.Components.Private
{
    #region Dependencies
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using App.Licensing;
    using Eagle._Components.Public;
    using Eagle._Components.Public.Delegates;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;
    using Licensing.Components.Private.Commands;
    #endregion

    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// The add-on's plug-in: loaded into an interpreter, it creates the interpreter's licence
    /// object and registers, with that object as their client data, the command classes (harpy,
    /// security, ksource and the transient commands), the Callbacks handlers that no class
    /// forwards to, and the "licensing" ensemble of the handlers written as its sub-commands.
    /// </summary>
    internal sealed partial class Harpy : Eagle._Plugins.Default
    {
        #region Private Constants
        /// <summary>
        /// The ensemble that the usage texts of its sub-commands name (Callbacks.ContextAndSettings). Its
        /// sub-commands read their name at index 1 and their operands from index 2.
        /// </summary>
        private const string EnsembleName = "licensing";

        /// <summary>
        /// The handlers (and command classes) of the ensemble: those of Callbacks.EvaluateAndHave,
        /// .Requirements, .ContextAndSettings and .LicenseRequests.
        /// </summary>
        private static readonly string[] EnsembleHandlerNames = {
            "ContinueWithNow", "EnableExtractAndApply", "EvaluateWithCleanup",
            "EvaluateWithoutError", "EvaluateWithScope", "FailOnError", "FatalError",
            "ForEachFile", "HaveComponent", "HaveConfiguration", "HaveEnvironment",
            "HaveIdentifier", "HaveVariable", "IsDebuggerPresentOrAttached",
            "RequireAdministrator", "RequireComponent", "RequireData", "RequireEnvironment",
            "RequireIdentifier", "RequireLicense", "RequireNetwork", "RequireProcess",
            "RequireTracing", "RequireTrusted", "RequireVariable", "RequireVerified",
            "RequireVersion", "RestoreContextVariables", "ReturnBackNow",
            "SaveContextVariables", "SetConfiguration", "SetData", "SetEnvironment",
            "SetVariable", "MakeUriRequest", "RemoveLicense", "RequestLicense", "JoinUriParts"
        };

        /// <summary>
        /// The names that the usage texts give where they differ from the handler's name with its
        /// first letter in lower case.
        /// </summary>
        private static readonly Dictionary<string, string> UsageNames =
            new Dictionary<string, string>() {
            { "AddPublicKey", "addpublickey" }, { "AddRingPublicKey", "addringpublickey" },
            { "RemovePublicKey", "removepublickey" },
            { "RemoveRingPublicKey", "removeringpublickey" },
            { "RequireMachine", "requiremachine" }, { "RequirePublicKey", "requirepublickey" },
            { "ChangeLicensePolicy", "changelicensepolicy" }, { "WriteWithoutFail", "write" },
            { "CleanupForSandbox", "cleanup" }, { "EvaluateInSandbox", "evaluate" },
            { "WaitForSandbox", "wait" }, { "DownloadAndInstall", "download" },
            { "ExtractZipFile", "extract" }, { "RequireTrusted", "requiretrusted" },
            { "RequireVariable", "requirevariable" }, { "RequireVerified", "requireverified" },
            { "RequireVersion", "requireversion" },
            { "RestoreContextVariables", "restrorecontextvariables" },
            { "ReturnBackNow", "returnbacknow" },
            { "SaveContextVariables", "savecontextvariables" },
            { "SetConfiguration", "setconfiguration" }, { "SetData", "setdata" },
            { "SetEnvironment", "setenvironment" }, { "SetVariable", "setvariable" }
        };
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Plug-in Loading
        public override ReturnCode Initialize(
            Interpreter interpreter, /* in */
            IClientData clientData,  /* in */
            ref Result result        /* out */
            )
        {
            if (interpreter == null)
            {
                result = "invalid interpreter";
                return ReturnCode.Error;
            }

            LicenseIdentifier license = ClientContextFactory.Create(interpreter, this);
            Dictionary<string, ExecuteCallback> subCommands = new Dictionary<string, ExecuteCallback>();
            List<string> classNames = new List<string>();

            foreach (Type type in GetType().Assembly.GetTypes())
            {
                if (!type.IsSealed || !type.IsSubclassOf(typeof(Eagle._Commands.Default)))
                    continue;

                string name = GetCommandName(type.Name);

                ICommand command = (ICommand)Activator.CreateInstance(type, new object[] {
                    new CommandData(name, CommandFlags.None, this) });

                classNames.Add(type.Name);

                if (Add(interpreter, license, subCommands, type.Name, name, command,
                        command.Execute, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            foreach (MethodInfo method in typeof(Callbacks).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                ExecuteCallback callback = (ExecuteCallback)Delegate.CreateDelegate(
                    typeof(ExecuteCallback), method, false);

                if ((callback == null) || classNames.Contains(method.Name))
                    continue;

                if (Add(interpreter, license, subCommands, method.Name,
                        GetCommandName(method.Name), null, callback, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }
            }

            return interpreter.AddCommand(
                EnsembleName, new Ensemble(subCommands), license, ref result);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Methods
        private static string GetCommandName(
            string name /* in */
            )
        {
            string usageName;

            if (UsageNames.TryGetValue(name, out usageName))
                return usageName;

            return Char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds a command to the interpreter, or to the ensemble when it is one of its
        /// sub-commands; a command object is added as it is, a handler as its callback.
        /// </summary>
        private static ReturnCode Add(
            Interpreter interpreter,                         /* in */
            LicenseIdentifier license,                       /* in */
            Dictionary<string, ExecuteCallback> subCommands, /* in, out */
            string handlerName,                              /* in */
            string name,                                     /* in */
            IExecute execute,                                /* in */
            ExecuteCallback callback,                        /* in */
            ref Result result                                /* out */
            )
        {
            if (Array.IndexOf(EnsembleHandlerNames, handlerName) >= 0)
            {
                subCommands.Add(name, callback);
                return ReturnCode.Ok;
            }

            return (execute != null) ?
                interpreter.AddCommand(name, execute, license, ref result) :
                interpreter.AddCommand(name, callback, license, ref result);
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Ensemble Class
        /// <summary>
        /// The "licensing" command: runs the sub-command that its second word names (a unique
        /// prefix will do), with the words as they are.
        /// </summary>
        private sealed class Ensemble : IExecute
        {
            private readonly Dictionary<string, ExecuteCallback> subCommands;
            private readonly EnsembleDictionary names;

            public Ensemble(
                Dictionary<string, ExecuteCallback> subCommands /* in */
                )
            {
                this.subCommands = subCommands;
                this.names = new EnsembleDictionary(subCommands.Keys);
            }

            public ReturnCode Execute(
                Interpreter interpreter, /* in */
                IClientData clientData,  /* in */
                ArgumentList arguments,  /* in */
                ref Result result        /* out */
                )
            {
                if ((arguments == null) || (arguments.Count < 2))
                {
                    result = String.Format(WrongArgumentsFormat, EnsembleName);
                    return ReturnCode.Error;
                }

                string subCommand = arguments[1];

                if (interpreter.GetEnsembleMappingOrError(
                        names, null, true, null, ref subCommand, ref result) != ReturnCode.Ok)
                {
                    return ReturnCode.Error;
                }

                return subCommands[subCommand](interpreter, clientData, arguments, ref result);
            }
        }
        #endregion
    }
}
