using System;

namespace PRIVEVEX.Noah.CommonUtil
{
    /// <summary>
    /// Defines the command line.
    /// </summary>
    public class CmdLineBusinessAPI
    {
        /// <summary>
        /// Specifies the Type of the application to connect to.
        /// </summary>
        public enum AppToConnectType
        {
            /// <summary>
            /// Values are fixed by position from 0 in declaration order, so inserting a member
            /// shifts every later value.
            /// </summary>
            BusinessSystem = 0,
            PatientManager,
            UserManager,
            NoahConsole,
            /// <summary>
            /// Dummy value for setting when not called by Noah
            /// </summary>
            NotStartedByNoah
        }

        /// <summary>
        /// Command line key
        /// </summary>
        public const string NoahKey = "-NoahBusinessAPI";

        /// <summary>
        /// Command line parameters
        /// </summary>
        public const string ModuleKey = "Module";
        /// <summary>
        /// Parameter names for the business command line; the module command line uses its own keys
        /// that end in "=".
        /// </summary>
        public const string AppToConnectKey = "AppToConnect";
        public const string StartHiddenKey = "StartHidden";
        public const string PlugInToActivate = "PlugIn";

        /// <summary>
        /// Type of the called application
        /// </summary>
        public AppToConnectType AppToConnect;

        /// <summary>
        /// Default constructor when not started by Noah
        /// </summary>
        public CmdLineBusinessAPI()
        {
            // Marks an instance created outside Noah; ModuleID, StartHidden and PlugIn stay null.
            AppToConnect = AppToConnectType.NotStartedByNoah;
        }

        /// <summary>
        /// For the calling context
        /// </summary>
        /// <param name="appToConnect">Type of the application</param>
        public CmdLineBusinessAPI(AppToConnectType appToConnect, int? moduleID, bool? startHidden)
        {
            // A null moduleID or startHidden is kept as null, so readers must test HasValue.
            AppToConnect = appToConnect;
            ModuleID = moduleID;
            StartHidden = startHidden;
        }

        /// <summary>
        /// Same as the three-argument constructor but also sets PlugIn, which stays null in the
        /// other constructors.
        /// </summary>
        public CmdLineBusinessAPI(AppToConnectType appToConnect, int? moduleID, bool? startHidden, string plugIn)
        {
            AppToConnect = appToConnect;
            ModuleID = moduleID;
            StartHidden = startHidden;
            PlugIn = plugIn;
        }

        /// <summary>
        /// Null means the value was not given, not zero or false.
        /// </summary>
        public int? ModuleID;
        public bool? StartHidden;
        /// <summary>
        /// ProgID in windows registry
        /// </summary>
        public string PlugIn;
    }
}
