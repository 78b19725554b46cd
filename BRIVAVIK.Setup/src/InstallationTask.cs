using EVDERIA.Common.Models;

namespace BRIVAVIK.Setup {
    /// <summary>
    /// One row of the task list: the last status the Worker reported for a component.
    /// </summary>
    public class InstallationTask {
        public string Component { get; set; }
        public string Description { get; set; }
        public InstallationTaskStatus Status { get; set; }
        public string Error { get; set; }

        /// <summary>
        /// One line of the report that the install screen copies to the clipboard.
        /// </summary>
        public override string ToString() {
            return string.Format("{0} | {1} | {2} | {3}", Component, Status, Description, Error);
        }
    }
}
