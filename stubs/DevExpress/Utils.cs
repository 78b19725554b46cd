// Stand-in for DevExpress.Utils, DevExpress.Utils.Menu and DevExpress.Data (DevExpress is not served by any
// registry): the appearance objects, enums and menu items the code calls, applied to plain WinForms controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Only False is defined here. DevExpress DefaultBoolean also has True and Default.
    /// </summary>
    public enum DefaultBoolean { False }

    /// <summary>
    /// DevExpress also defines HorzAlignment.Near, which this stub lacks.
    /// </summary>
    public enum HorzAlignment { Default, Center, Far }

    public class AppearanceObject
    {
        private Font _font;
        private Color _foreColor = Color.Empty;
        private Color _backColor = Color.Empty;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions();
        }

        internal event EventHandler Changed;

        public AppearanceOptions Options { get; }
        public TextOptions TextOptions { get; }
        public Font Font { get { return _font; } set { _font = value; OnChanged(); } }
        public Color ForeColor { get { return _foreColor; } set { _foreColor = value; OnChanged(); } }
        public Color BackColor { get { return _backColor; } set { _backColor = value; OnChanged(); } }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Copies the values whose Use flag is set onto the control.</summary>
        internal void ApplyTo(Control control)
        {
            if (Options.UseFont && _font != null) control.Font = _font;
            if (Options.UseForeColor && !_foreColor.IsEmpty) control.ForeColor = _foreColor;
            if (Options.UseBackColor && !_backColor.IsEmpty) control.BackColor = _backColor;
        }

        internal void Bind(Control control)
        {
            Changed += (s, e) => ApplyTo(control);
        }

        internal static DataGridViewContentAlignment ToAlignment(HorzAlignment alignment)
        {
            switch (alignment)
            {
                case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                default: return DataGridViewContentAlignment.MiddleLeft;
            }
        }
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        private bool _useFont, _useForeColor, _useBackColor;

        internal AppearanceOptions(AppearanceObject owner)
        {
            _owner = owner;
        }

        public bool UseFont { get { return _useFont; } set { _useFont = value; _owner.OnChanged(); } }
        public bool UseForeColor { get { return _useForeColor; } set { _useForeColor = value; _owner.OnChanged(); } }
        public bool UseBackColor { get { return _useBackColor; } set { _useBackColor = value; _owner.OnChanged(); } }
        public bool UseTextOptions { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }
}

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem(string caption, EventHandler click)
        {
            Caption = caption;
            Click += click;
        }

        public string Caption { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DXPopupMenu
    {
        public List<DXMenuItem> Items { get; } = new List<DXMenuItem>();
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { Ascending, Descending }
}
