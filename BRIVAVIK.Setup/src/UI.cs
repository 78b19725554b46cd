using BRIVAVIK.Setup.Controls;

namespace BRIVAVIK.Setup {
    public static class UI {
        /// <summary>
        /// True inside the XAML designer, as TaskListCtrl reads it.
        /// </summary>
        public static bool IsDesignMode {
            get { return TaskListCtrl.IsDesignMode; }
        }
    }
}
