/*
 * Displays installation tasks in a selector named Items, with the task list taken from the
 * DataContext when it is a List of InstallationTask. A plain List raises no change events, so
 * callers must call Refresh after changing its contents. Any selection is cleared right after it
 * happens, which leaves the rows display-only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace BRIVAVIK.Setup.Controls {
    /// <summary>
    /// Interaction logic for TaskListCtrl.xaml
    /// </summary>
    public partial class TaskListCtrl : UserControl, INotifyPropertyChanged {
        private List<InstallationTask> _tasks;

        /// <summary>
        /// Checks design mode through a fresh DependencyObject, so it works without an instance of
        /// this control.
        /// </summary>
        public static bool IsDesignMode {
            get {
                return DesignerProperties.GetIsInDesignMode(new DependencyObject());
            }
        }

        public List<InstallationTask> DataSource {
            get { return _tasks; }
            // Changing the reference raises "DataSource" and then redraws the items.
            set { 
                _tasks = value; 
                this.OnPropertyChanged("DataSource");
                Refresh();
            }
        }

        /// <summary>
        /// Rebuilds the item view from the underlying list. Without this, tasks added or changed in
        /// the List stay invisible.
        /// </summary>
        public void Refresh() {
            Items.Items.Refresh();
        }

        public TaskListCtrl() {
            InitializeComponent();

          

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(TaskListCtrl_DataContextChanged);

            Items.SelectionChanged += (obj, e) => {

                // Unselecting is queued at Render priority to run after this selection change
                // finishes, rather than changing the selection from inside its own handler.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => { 
                    Items.UnselectAll();
                }));
            };
        }

        void TaskListCtrl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // A null context, or a context of any other type, leaves the previous DataSource in
            // place.
            if (e.NewValue == null)
                return;

            if (e.NewValue is List<InstallationTask>) {
                this.DataSource = (List<InstallationTask>)e.NewValue;
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
