// Stand-in for DevExpress.XtraBars and DevExpress.XtraBars.Ribbon (DevExpress is not served by any registry):
// the ribbon is a ToolStrip with a button for each item linked into its page groups.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// Carries nothing here. The DevExpress arguments give the clicked Item and Link.
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
    }

    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
    }

    /// <summary>A command; each link to it is a ToolStripButton that follows its Caption, Hint and Enabled.</summary>
    public class BarItem : Component
    {
        private readonly List<ToolStripItem> _links = new List<ToolStripItem>();
        private string _caption;
        private string _hint;
        private bool _enabled = true;

        public string Caption { get { return _caption; } set { _caption = value; _links.ForEach(x => x.Text = value); } }
        public string Hint { get { return _hint; } set { _hint = value; _links.ForEach(x => x.ToolTipText = value); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; _links.ForEach(x => x.Enabled = value); } }
        public int Id { get; set; }
        public string Name { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();

        public event ItemClickEventHandler ItemClick;

        internal ToolStripItem CreateLink()
        {
            var button = new ToolStripButton(_caption, ImageOptions.LargeImage ?? ImageOptions.Image)
            {
                Name = Name,
                ToolTipText = _hint,
                Enabled = _enabled,
                TextImageRelation = TextImageRelation.ImageAboveText
            };
            button.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs());
            _links.Add(button);
            return button;
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarStaticItem : BarItem
    {
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu(IContainer container)
        {
            container?.Add(this);
        }

        public List<BarItem> ItemLinks { get; } = new List<BarItem>();
        public string Name { get; set; }
        public Ribbon.RibbonControl Ribbon { get; set; }

        public void BeginInit() { }

        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonPageGroupItemsLayout { Flow }

    public enum RibbonQuickAccessToolbarLocation { Below }

    public enum ShowPageHeadersMode { Default, Show }

    public class RibbonPage
    {
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonPageGroup
    {
        public List<BarItem> ItemLinks { get; } = new List<BarItem>();
        public RibbonPageGroupItemsLayout ItemsLayout { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Shows, at EndInit, each page's header (when asked) and its groups' linked items as buttons,
    /// groups parted by separators. Items only added to Items, and linked nowhere, are not shown.
    /// </summary>
    public class RibbonControl : ToolStrip, ISupportInitialize
    {
        public RibbonControl()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            LayoutStyle = ToolStripLayoutStyle.Flow;
        }

        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public new List<BarItem> Items { get; } = new List<BarItem>();
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public int MaxItemId { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public ShowPageHeadersMode ShowPageHeadersMode { get; set; }
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit()
        {
            base.Items.Clear();
            // Every page's items show at once in one strip, unlike the DevExpress ribbon, which
            // shows one selected page at a time under tabs.
            foreach (var page in Pages)
            {
                if (ShowPageHeadersMode == ShowPageHeadersMode.Show)
                {
                    base.Items.Add(new ToolStripLabel(page.Text) { Font = new Font(Font, FontStyle.Bold) });
                }
                foreach (var group in page.Groups)
                {
                    if (base.Items.Count > 0)
                    {
                        base.Items.Add(new ToolStripSeparator());
                    }
                    foreach (var item in group.ItemLinks)
                    {
                        base.Items.Add(item.CreateLink());
                    }
                }
            }
        }
    }
}
