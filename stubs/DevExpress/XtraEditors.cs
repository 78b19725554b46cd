// Stand-in for DevExpress.XtraEditors (DevExpress is not served by any registry): the editors, panels and
// forms the code calls, each built on the WinForms control it resembles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, Vertical }

    public enum SplitCollapsePanel { Panel2 }

    public enum SplitFixedPanel { None, Panel1, Panel2 }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            IconOptions = new FormIconOptions(this);
            Appearance = new AppearanceObject();
            Appearance.Bind(this);
        }

        public FormIconOptions IconOptions { get; }
        public AppearanceObject Appearance { get; }
    }

    public class FormIconOptions
    {
        private readonly Form _owner;

        internal FormIconOptions(Form owner)
        {
            _owner = owner;
        }

        public Icon Icon { get { return _owner.Icon; } set { _owner.Icon = value; } }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Bind(this);
            ImageOptions = new SimpleButtonImageOptions(this);
        }

        public AppearanceObject Appearance { get; }
        public SimpleButtonImageOptions ImageOptions { get; }
    }

    public class SimpleButtonImageOptions
    {
        private readonly ButtonBase _owner;

        internal SimpleButtonImageOptions(ButtonBase owner)
        {
            _owner = owner;
        }

        public Image Image { get { return _owner.Image; } set { _owner.Image = value; } }
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject();
            Appearance.Bind(this);
        }

        public AppearanceObject Appearance { get; }

        /// <summary>Vertical keeps the width the designer gave; Default sizes to the text.</summary>
        public LabelAutoSizeMode AutoSizeMode
        {
            get { return _autoSizeMode; }
            set
            {
                _autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default;
            }
        }
    }

    public class TextEdit : TextBox
    {
        public TextEdit()
        {
            Properties = new RepositoryItemTextEdit(this);
        }

        public RepositoryItemTextEdit Properties { get; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox(this);
        }

        public RepositoryItemComboBox Properties { get; }
        public object MenuManager { get; set; }
    }

    /// <summary>Two SplitGroupPanels inside a SplitContainer; Horizontal=false stacks them top and bottom.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        public SplitContainerControl()
        {
            Panel1 = new SplitGroupPanel();
            Panel2 = new SplitGroupPanel();
            base.Panel1.Controls.Add(Panel1);
            base.Panel2.Controls.Add(Panel2);
        }

        public new SplitGroupPanel Panel1 { get; }
        public new SplitGroupPanel Panel2 { get; }
        /// <summary>
        /// Only stored here. DevExpress uses it to choose the panel the splitter collapses.
        /// </summary>
        public SplitCollapsePanel CollapsePanel { get; set; }

        public bool Horizontal
        {
            get { return Orientation == Orientation.Vertical; }
            set { Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
        }

        public new SplitFixedPanel FixedPanel
        {
            get { return (SplitFixedPanel)base.FixedPanel; }
            set { base.FixedPanel = (System.Windows.Forms.FixedPanel)value; }
        }

        void ISupportInitialize.BeginInit() { }

        /// <summary>The fixed panel starts at its minimum size (at least 100 pixels).</summary>
        void ISupportInitialize.EndInit()
        {
            int length = Horizontal ? Width : Height;
            Panel1MinSize = Panel1.MinSize;
            Panel2MinSize = Panel2.MinSize;
            if (FixedPanel == SplitFixedPanel.Panel2 && length > Math.Max(100, Panel2.MinSize) + Panel1.MinSize + SplitterWidth)
            {
                SplitterDistance = length - SplitterWidth - Math.Max(100, Panel2.MinSize);
            }
        }
    }

    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public SplitGroupPanel()
        {
            Dock = DockStyle.Fill;
        }

        public int MinSize { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class StyleController : Component, ISupportInitialize
    {
        public StyleController(IContainer container)
        {
            container?.Add(this);
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class BreadCrumbNode
    {
        public string Caption { get; set; }
        public object Value { get; set; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo }

    public enum BorderStyles { Default, NoBorder }

    public enum TextEditStyles { Standard, DisableTextEditor }

    public class EditorButton
    {
        /// <summary>
        /// The kind is ignored in this stub, whereas the DevExpress EditorButton keeps it in its
        /// Kind property.
        /// </summary>
        public EditorButton(ButtonPredefines kind)
        {
        }
    }

    /// <summary>One value of an image combo box, shown by its description (the image is not drawn).</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        public string Description { get; }
        public object Value { get; }
        public int ImageIndex { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public bool AutoHeight { get; set; }
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();

        public void BeginInit() { }

        public void EndInit() { }
    }

    /// <summary>The editor settings of a TextEdit, passed straight on to its TextBox.</summary>
    public class RepositoryItemTextEdit : RepositoryItem
    {
        private readonly TextBox _owner;

        internal RepositoryItemTextEdit(TextBox owner)
        {
            _owner = owner;
            Appearance = new AppearanceObject();
            Appearance.Bind(owner);
        }

        public AppearanceObject Appearance { get; }
        public int MaxLength { get { return _owner.MaxLength; } set { _owner.MaxLength = value; } }
        public char PasswordChar { get { return _owner.PasswordChar; } set { _owner.PasswordChar = value; } }
        public bool UseSystemPasswordChar { get { return _owner.UseSystemPasswordChar; } set { _owner.UseSystemPasswordChar = value; } }
    }

    /// <summary>The items and text style of a ComboBoxEdit; Items are the items the combo box shows.</summary>
    public class RepositoryItemComboBox : RepositoryItem
    {
        private readonly ComboBox _owner;
        private TextEditStyles _textEditStyle;

        public RepositoryItemComboBox() : this(new ComboBox()) { }

        internal RepositoryItemComboBox(ComboBox owner)
        {
            _owner = owner;
        }

        public ComboBox.ObjectCollection Items { get { return _owner.Items; } }

        public TextEditStyles TextEditStyle
        {
            get { return _textEditStyle; }
            set
            {
                _textEditStyle = value;
                _owner.DropDownStyle = value == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            }
        }
    }

    public class RepositoryItemImageComboBox : RepositoryItem
    {
        public HorzAlignment GlyphAlignment { get; set; }
        public List<ImageComboBoxItem> Items { get; } = new List<ImageComboBoxItem>();
        public ImageList SmallImages { get; set; }
    }

    public class RepositoryItemBreadCrumbEdit : RepositoryItem
    {
        public List<BreadCrumbNode> Nodes { get; } = new List<BreadCrumbNode>();
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
    }

    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        public string DisplayMember { get; set; }
        public string KeyMember { get; set; }
    }
}
