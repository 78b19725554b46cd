/*
 * Holds the key names and values of the module command line. The constants give each parameter
 * name with its trailing "=", and the public nullable fields carry the parsed or to-be-written
 * values, where null means the parameter is absent. The first parameterized constructor insists on
 * a module ID. The second constructor requires an action group date and leaves ModuleID null. The
 * parameterless constructor leaves every field at its default, so all of them are null.
 */
using System;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Defines the command line.
    /// </summary>
    public class CmdLineModuleAPI
    {
        /// <summary>
        /// Command line key
        /// </summary>
        public const string NoahKey = "-NoahModuleAPI";

        /// <summary>
        /// Command line parameters keynames
        /// </summary>
        public const string ActionKey = "Action=";

        /// <summary>
        /// Command line parameters keynames
        /// </summary>
        public const string UnboundActionKey = "UnboundAction=";

        /// <summary>
        /// Command line parameters keynames
        /// </summary>
        public const string ArchivedActionKey = "AchivedAction=";

        /// <summary>
        /// Parameter key for the module ID, stored in ModuleID.
        /// </summary>
        public const string ModuleKey = "Module=";

        public const string PrintKey = "Print=";

        public const string ActionGroupKey = "ActionGroup=";

        /// <summary>
        /// Leaves every field null, so an instance can be filled field by field.
        /// </summary>
        public CmdLineModuleAPI()
        {
        }

        /// <summary>
        /// for the calling context
        /// </summary>
        public CmdLineModuleAPI(int? moduleID, int? actionID, int? unboundActionID, int? archivedActionID, DateTime? actionGroup, bool? print, String customCmdLineArg = null)
        {
            // A null module ID is rejected before any field is set, so on that failure no partly
            // built object is left behind.
            if (moduleID == null) throw new ArgumentException("CmdLineModuleAPI: ModuleId is Null");
            this.ActionID = actionID;
            this.UnboundActionID = unboundActionID;
            this.ArchivedActionID = archivedActionID;
            this.ModuleID = moduleID;
            this.ActionGroup = actionGroup;
            this.Print = print;
            this.CustomCmdLineArg = customCmdLineArg;
        }

        /// <summary>
        /// for the calling context
        /// </summary>
        public CmdLineModuleAPI(int? actionID, int? unboundActionID, int? archivedActionID, DateTime actionGroup, bool? print, String customCmdLineArg = null)
        {
            // There is no module parameter here: ModuleID stays null, and ActionGroup always gets
            // a value because the argument is a non-nullable DateTime.
            this.ActionID = actionID;
            this.UnboundActionID = unboundActionID;
            this.ArchivedActionID = archivedActionID;
            this.ActionGroup = actionGroup;
            this.Print = print;
            this.CustomCmdLineArg = customCmdLineArg;
        }
        public int? ActionID;

        public int? UnboundActionID;

        public int? ArchivedActionID;

        public int? ModuleID;
        /// <summary>
        /// Nullable here even though the second constructor always sets it; only the first
        /// constructor and the parameterless one can leave it null.
        /// </summary>
        public DateTime? ActionGroup;
        public bool? Print;
        /// <summary>
        /// Optional extra argument that defaults to null in both constructors.
        /// </summary>
        public string CustomCmdLineArg;
    }

}
