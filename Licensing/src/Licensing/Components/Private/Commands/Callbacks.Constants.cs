/*
 * Holds the constants and helpers shared by the other parts of Callbacks: argument counts and
 * indexes used when checking command arguments, variable and command names, defaults, and small
 * wrappers for flag parsing, debug tracing and ticket issuing. Argument counts include the command
 * name itself at index 0, so a minimum of one means the bare command with nothing after it.
 * Nothing here keeps state; every member is a constant or a static method.
 */
namespace Licensing.Components.Private.Commands
{
    using System;
    using System.Globalization;
    using App.Licensing;
    using Eagle._Components.Public;
    using Eagle._Containers.Public;
    using Eagle._Interfaces.Public;

    /// <summary>
    /// The part of Callbacks that the other parts share: argument counts and indexes (from the
    /// usage text beside each use), variable and command names, defaults and small helpers.
    /// </summary>
    internal static partial class Callbacks
    {
        #region Argument Counts and Indexes
        // skipLicense ?enabled? ?licenseType?
        private const int SkipLicenseMinimumArgumentCount = 1;
        /// <summary>
        /// With skipLicense at index 0, "skipLicense true" has two arguments, so enabled sits at
        /// index 1 and a licence type, when given, at index 2, for a total of three.
        /// </summary>
        private const int SkipLicenseMaximumArgumentCount = 3;
        private const int SkipLicenseEnabledArgumentCount = 2;
        private const int SkipLicenseEnabledArgumentIndex = 1;
        private const int SkipLicenseTypeArgumentIndex = 2;

        // snippet subCommand ?arg ...?: evaluate text ?returnVariable?, execute, parse text,
        // subst text.
        private const int SnippetMinimumArgumentCount = 2;
        /// <summary>
        /// Sub-command arguments start after the command and its sub-command name: in "snippet
        /// evaluate text var", text is index 2 and var is index 3, four arguments in all, which is
        /// the evaluate maximum.
        /// </summary>
        private const int SnippetBaseArgumentIndex = 2;
        private const int SnippetEvaluateMinimumArgumentCount = 3;
        private const int SnippetEvaluateMaximumArgumentCount = 4;
        private const int SnippetEvaluateTextArgumentIndex = 2;
        private const int SnippetEvaluateReturnVariableIndex = 3;
        /// <summary>
        /// Execute takes nothing after its sub-command name, so both of its bounds are two.
        /// </summary>
        private const int SnippetExecuteMinimumArgumentCount = 2;
        private const int SnippetExecuteMaximumArgumentCount = 2;
        private const int SnippetParseMinimumArgumentCount = 3;
        private const int SnippetParseMaximumArgumentCount = 3;
        private const int SnippetParseTextArgumentIndex = 2;
        private const int SnippetSubstMinimumArgumentCount = 3;
        private const int SnippetSubstMaximumArgumentCount = 3;
        private const int SnippetSubstTextArgumentIndex = 2;

        // storageType ?value?
        private const int StorageTypeMinimumArgumentCount = 1;
        /// <summary>
        /// The value, when given, is at index 1, so the count is either one or two.
        /// </summary>
        private const int StorageTypeMaximumArgumentCount = 2;
        private const int StorageTypeEnableArgumentIndex = 1;

        // swapCommands flags commandName (the flags may be empty)
        private const int SwapCommandsMinimumArgumentCount = 3;
        /// <summary>
        /// Exactly three arguments: the command, the flags at index 1 and the name at index 2; an
        /// empty flags string still counts as one argument.
        /// </summary>
        private const int SwapCommandsMaximumArgumentCount = 3;
        private const int SwapCommandsFlagsArgumentCount = 3;
        private const int SwapCommandsFlagsArgumentIndex = 1;
        private const int SwapCommandsNameArgumentIndex = 2;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Names
        private const string DemoModeCommandName = "demoMode";
        private const string DemoModeVariableName = "demoMode";
        private const string TestModeCommandName = "testMode";
        private const string TestModeVariableName = "testMode";
        private const string FailSafeModeCommandName = "failSafeMode";
        private const string FailSafeModeVariableName = "failSafeMode";
        private const string UnsetVariableCommandName = "unsetVariable";
        private const string LicenseKeyContextVariable = "licenseKey";
        private const string PatternSeparator = " ";
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Defaults
        private const TicketScope DefaultTicketScope = TicketScope.None;
        private const PolicyType DefaultPolicyType = PolicyType.None;
        private const MatchMode DefaultMatchMode = MatchMode.Exact;
        private const bool DefaultValidate = true;
        private const bool DefaultWithdrawn = false;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Helpers
        /// <summary>
        /// The name of a sub-command of the licensing ensemble: the ensemble and the sub-command.
        /// </summary>
        private static string GetOperationName(ArgumentList arguments)
        {
            // Joins the first two arguments with a single space, so the arguments "lic" and
            // "snippet" give "lic snippet"; callers need at least two arguments.
            return String.Format("{0} {1}", arguments.GetString(0), arguments.GetString(1));
        }

        private static object InternalExtractFlags(Interpreter interpreter, Type enumType, string oldValue,
            string text, CultureInfo cultureInfo, bool allowInteger, bool strict, bool noCase, ref Result error)
        {
            // Passes every parameter straight through; the parsed value comes back as an object,
            // and any failure text comes back through error.
            return EnumOps.TryParseFlags(interpreter, enumType, oldValue, text, cultureInfo, allowInteger, strict,
                noCase, ref error);
        }

        private static bool Debug(string message)
        {
            // A null value formats as empty text, so the trace reads the message followed by a
            // single space.
            return Debug(message, null);
        }

        private static bool Debug(string message, string value)
        {
            // Traces under the class name at the licence-debug priority.
            Utility.DebugTrace(String.Format("{0} {1}", message, value), typeof(Callbacks).Name,
                TracePriority.LicenseDebug);

            // Always true, so a call can sit inside a boolean condition without changing its
            // outcome.
            return true;
        }

        /// <summary>
        /// The stand-in host has no runtime option commands.
        /// </summary>
        private static bool IsTargetRuntimeOption(ICommand command)
        {
            // The command is never inspected, so no command is treated as a runtime option.
            return false;
        }

        /// <summary>
        /// Issues a ticket: the licence server does that, and it is not in this build; this
        /// stand-in always refuses.
        /// </summary>
        private static ReturnCode IssueTicket(Interpreter interpreter, IHost host, PolicyType policyType,
            TicketScope ticketScope, byte[] data, Guid? signatureId, ref Result error)
        {
            // Every call fails in the same way; none of the policy, scope, data or signature
            // arguments are read.
            error = "ticket refused: no license server in this build";
            return ReturnCode.Error;
        }
        #endregion
    }
}
