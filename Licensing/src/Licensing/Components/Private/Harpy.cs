namespace Licensing.Components.Private
{
    /// <summary>
    /// The add-on's plug-in: here its constants, the names and messages of the harpy command
    /// (Licensing.Commands.Harpy). The plug-in half that registers the commands is another part.
    /// </summary>
    internal sealed partial class Harpy
    {
        #region Sub-Command Names
        /// <summary>
        /// Several words come in on/off pairs, such as monitor and noMonitor, mustCheck and
        /// noMustCheck, exclude and noExclude, lock and unlock. Renaming one side of a pair should
        /// keep the other in step.
        /// </summary>
        internal const string ActivateName = "activate";
        internal const string DeactivateName = "deactivate";
        internal const string EnableName = "enable";
        internal const string DisableName = "disable";
        internal const string InspectName = "inspect";
        internal const string IgnoreErrorsName = "ignoreErrors";
        internal const string MonitorName = "monitor";
        internal const string NoMonitorName = "noMonitor";
        internal const string GetName = "get";
        internal const string SetName = "set";
        internal const string SetProperty = "setProperty";
        internal const string CheckName = "check";
        internal const string FullCheckName = "fullCheck";
        internal const string FailNoReadName = "failNoRead";
        internal const string FailNoExistName = "failNoExist";
        internal const string NoFailName = "noFail";
        internal const string SecureName = "secure";
        internal const string NoIgnoreName = "noIgnore";
        internal const string MustCheckName = "mustCheck";
        internal const string NoMustCheckName = "noMustCheck";
        internal const string LockName = "lock";
        internal const string UnlockName = "unlock";
        internal const string ShowName = "show";
        internal const string ClearName = "clear";
        internal const string ExcludeName = "exclude";
        internal const string NoExcludeName = "noExclude";
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Policy Section Names
        internal const string APIsName = "APIs";
        /// <summary>
        /// These name sections of a policy rather than sub-commands. They all start with a capital
        /// letter, while every sub-command word above starts lower-case.
        /// </summary>
        internal const string URIsName = "URIs";
        internal const string PathsName = "Paths";
        internal const string AssembliesName = "Assemblies";
        internal const string DirectoryName = "Directory";
        internal const string NamespacesName = "Namespaces";
        internal const string MethodsName = "Methods";
        internal const string IndexName = "Index";
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Messages
        internal const string WrongArgumentsFormat = "wrong # args: should be \"{0} option ?arg ...?\"";
        /// <summary>
        /// Each of these takes two format arguments: the command, then the sub-command word. Giving
        /// string.Format fewer than two throws a FormatException.
        /// </summary>
        internal const string SubCommandSyntaxFormat = "wrong # args: should be \"{0} {1}\"";
        internal const string EnableSyntaxFormat = "wrong # args: should be \"{0} {1} ?intent? ?overwrite?\"";
        internal const string FlagsSyntaxFormat = "wrong # args: should be \"{0} {1} ?flags?\"";
        internal const string BooleanSyntaxFormat = "wrong # args: should be \"{0} {1} ?boolean?\"";
        internal const string ForceSyntaxFormat = "wrong # args: should be \"{0} {1} ?force?\"";
        internal const string UriSyntaxFormat = "wrong # args: should be \"{0} {1} ?uriType?\"";
        /// <summary>
        /// These have no placeholders and no braces, so they read the same with or without
        /// formatting.
        /// </summary>
        internal const string NoRegistryError = "no registry";
        internal const string NoActivationRegistryError = "no activation registry";
        internal const string NoHandlesError = "no handles";
        internal const string AssemblyMismatchError = "assembly mismatch";
        #endregion
    }
}
