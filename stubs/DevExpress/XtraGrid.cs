// Stand-in for DevExpress.XtraGrid (DevExpress is not served by any registry): GridControl is a DataGridView
// whose GridView fills one row per item of the bound list, in the view's columns and sort order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private object _dataSource;
        private BaseView _mainView;

        public GridControl()
        {
            AutoGenerateColumns = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
        }

        /// <summary>The list shown; its items stay the row objects (GetFocusedRow returns them).</summary>
        public new object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; RefreshDataSource(); }
        }

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (value is GridView view) view.GridControl = this;
            }
        }

        public object MenuManager { get; set; }
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        /// <summary>Re-reads the bound list; a plain List raises no change events.</summary>
        public void RefreshDataSource()
        {
            (_mainView as GridView)?.Populate();
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowSize { get; set; } = true;
    }

    public class GridColumn
    {
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public string Caption { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public string ToolTip { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
    }

    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn ColumnByFieldName(string fieldName)
        {
            return this.FirstOrDefault(x => x.FieldName == fieldName);
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    /// <summary>
    /// Carries no row handles here. The DevExpress arguments give the previous and the new focused
    /// row handle.
    /// </summary>
    public class FocusedRowChangedEventArgs : EventArgs
    {
    }

    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public virtual void BeginInit() { }

        public virtual void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, Row }

    public class GridHitInfo
    {
        public GridHitTest HitTest { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(GridHitInfo hitInfo, DXPopupMenu menu)
        {
            HitInfo = hitInfo;
            Menu = menu;
        }

        public GridHitInfo HitInfo { get; }
        public DXPopupMenu Menu { get; }
    }

    public class GridViewAppearances
    {
        public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior
    {
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public DefaultBoolean AllowFixedGroups { get; set; }
        /// <summary>
        /// Only stored here. Columns come from Columns alone, whereas DevExpress creates columns
        /// from the data source when this is true.
        /// </summary>
        public bool AutoPopulateColumns { get; set; }
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowGroup { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; }
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; }
        public bool ShowIndicator { get; set; } = true;
    }

    /// <summary>
    /// Row handles are row indexes of the GridControl. The columns are laid out at EndInit; the rows are
    /// filled from the GridControl's DataSource by Populate, in SortInfo order, keeping the focused handle.
    /// </summary>
    public class GridView : BaseView
    {
        public const int InvalidRowHandle = int.MinValue;

        private GridControl _gridControl;
        private int _focusedRowHandle = InvalidRowHandle;
        private bool _populating;

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public event EventHandler DoubleClick;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public GridControl GridControl
        {
            get { return _gridControl; }
            set
            {
                if (_gridControl == value) return;
                _gridControl = value;
                value.CurrentCellChanged += (s, e) => OnCurrentRowChanged();
                value.CellFormatting += OnCellFormatting;
                value.DoubleClick += (s, e) => DoubleClick?.Invoke(this, e);
                value.MouseDown += OnMouseDown;
            }
        }

        public int FocusedRowHandle
        {
            get { return _focusedRowHandle; }
            set
            {
                var grid = _gridControl;
                if (grid == null || value < 0 || value >= grid.Rows.Count || grid.Columns.Count == 0) return;
                grid.CurrentCell = grid.Rows[value].Cells[grid.Columns.Cast<DataGridViewColumn>().First(x => x.Visible).Index];
                OnCurrentRowChanged();
            }
        }

        public object GetFocusedRow()
        {
            return _focusedRowHandle >= 0 && _focusedRowHandle < _gridControl.Rows.Count ? _gridControl.Rows[_focusedRowHandle].Tag : null;
        }

        /// <summary>The handle of the first row from startRowHandle whose column value equals value, or InvalidRowHandle.</summary>
        public int LocateByValue(int startRowHandle, GridColumn column, object value)
        {
            for (int i = Math.Max(0, startRowHandle); i < _gridControl.Rows.Count; i++)
            {
                if (Equals(GetValue(_gridControl.Rows[i].Tag, column.FieldName), value)) return i;
            }
            return InvalidRowHandle;
        }

        public override void EndInit()
        {
            var grid = _gridControl;
            if (grid == null) return;
            grid.Columns.Clear();
            foreach (var column in Columns.Where(x => x.Visible).OrderBy(x => x.VisibleIndex))
            {
                var gridColumn = new DataGridViewTextBoxColumn
                {
                    Name = column.Name,
                    HeaderText = column.Caption,
                    Width = column.Width,
                    ToolTipText = column.ToolTip,
                    Resizable = column.OptionsColumn.AllowSize ? DataGridViewTriState.True : DataGridViewTriState.False,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Tag = column
                };
                if (column.AppearanceCell.Options.UseTextOptions)
                {
                    gridColumn.DefaultCellStyle.Alignment = AppearanceObject.ToAlignment(column.AppearanceCell.TextOptions.HAlignment);
                }
                grid.Columns.Add(gridColumn);
            }
            if (Appearance.HeaderPanel.Options.UseTextOptions)
            {
                grid.ColumnHeadersDefaultCellStyle.Alignment = AppearanceObject.ToAlignment(Appearance.HeaderPanel.TextOptions.HAlignment);
            }
            grid.ReadOnly = !OptionsBehavior.Editable;
            grid.AllowUserToOrderColumns = OptionsCustomization.AllowColumnMoving;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            Populate();
        }

        internal void Populate()
        {
            var grid = _gridControl;
            if (grid == null || grid.Columns.Count == 0) return;
            IEnumerable<object> items = (grid.DataSource as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>();
            IOrderedEnumerable<object> sorted = null;
            foreach (var sort in SortInfo)
            {
                Func<object, object> key = x => GetValue(x, sort.Column.FieldName);
                bool descending = sort.SortOrder == ColumnSortOrder.Descending;
                sorted = sorted == null
                    ? (descending ? items.OrderByDescending(key) : items.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }
            int focused = _focusedRowHandle;
            _populating = true;
            try
            {
                grid.Rows.Clear();
                foreach (var item in (IEnumerable<object>)sorted ?? items)
                {
                    var row = new DataGridViewRow { Tag = item };
                    row.CreateCells(grid, grid.Columns.Cast<DataGridViewColumn>().Select(x => GetValue(item, ((GridColumn)x.Tag).FieldName)).ToArray());
                    grid.Rows.Add(row);
                }
            }
            finally
            {
                _populating = false;
            }
            _focusedRowHandle = InvalidRowHandle;
            if (grid.Rows.Count > 0)
            {
                FocusedRowHandle = Math.Min(Math.Max(focused, 0), grid.Rows.Count - 1);
            }
            else
            {
                OnCurrentRowChanged();
            }
        }

        private void OnCurrentRowChanged()
        {
            if (_populating) return;
            _focusedRowHandle = _gridControl.CurrentRow?.Index ?? InvalidRowHandle;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
        }

        /// <summary>
        /// Image combo box columns show the description of the item whose value the cell holds; an item with no
        /// description shows the name of its image (the art is blank).
        /// </summary>
        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var column = _gridControl.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column?.ColumnEdit is RepositoryItemImageComboBox imageComboBox)
            {
                var item = imageComboBox.Items.FirstOrDefault(x => Equals(x.Value, e.Value));
                bool showsImageName = item != null && item.Description.Length == 0 && item.ImageIndex >= 0 && item.ImageIndex < (imageComboBox.SmallImages?.Images.Count ?? 0);
                e.Value = showsImageName ? imageComboBox.SmallImages.Images.Keys[item.ImageIndex] : item?.Description ?? e.Value;
                e.FormattingApplied = true;
            }
            else if (e.Value is DateTime date)
            {
                e.Value = date.ToShortDateString();
                e.FormattingApplied = true;
            }
        }

        /// <summary>A right click focuses the row under the mouse and shows the items PopupMenuShowing adds.</summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            var hit = _gridControl.HitTest(e.X, e.Y);
            var hitInfo = new GridHitInfo { HitTest = hit.RowIndex >= 0 ? GridHitTest.Row : GridHitTest.None };
            if (hit.RowIndex >= 0)
            {
                FocusedRowHandle = hit.RowIndex;
            }
            var args = new PopupMenuShowingEventArgs(hitInfo, new DXPopupMenu());
            PopupMenuShowing?.Invoke(this, args);
            if (args.Menu.Items.Count == 0) return;
            var menu = new ContextMenuStrip();
            foreach (var item in args.Menu.Items)
            {
                menu.Items.Add(item.Caption, null, (s, ev) => item.OnClick());
            }
            menu.Show(_gridControl, e.Location);
        }

        private static object GetValue(object item, string fieldName)
        {
            return item == null ? null : TypeDescriptor.GetProperties(item)[fieldName]?.GetValue(item);
        }
    }
}
