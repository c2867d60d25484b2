// Stand-in for the ribbon library (DevExpress.Utils, DevExpress.XtraBars, DevExpress.XtraBars.Ribbon):
// plain objects that hold what is set on them and draw nothing; a click raises the item's ItemClick.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True }

    public class ToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem { }

    public class ToolTipSeparatorItem : ToolTipItem { }

    public class ToolTipItemCollection : List<ToolTipItem>
    {
        public void Add(string text) => base.Add(new ToolTipItem { Text = text });
        public void AddTitle(string text) => base.Add(new ToolTipTitleItem { Text = text });
        public void AddSeparator() => base.Add(new ToolTipSeparatorItem());
    }

    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();
    }
}

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItem
    {
        public string Caption { get; set; }
        public string Name { get; set; }
        public Image Glyph { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public object Tag { get; set; }
        public BarItemVisibility Visibility { get; set; }
        public event ItemClickEventHandler ItemClick;
        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }

    public class BarButtonItem : BarItem { }

    public class BarManager { }

    /// <summary>A submenu: its items are shown as links under its caption.</summary>
    public class BarSubItem : BarItem
    {
        /// <summary>
        /// The manager argument is ignored in this stub. In DevExpress, a bar item built with a
        /// manager is added to that manager's Items.
        /// </summary>
        public BarSubItem(BarManager manager, string caption, BarItem[] items)
        {
            Caption = caption;
            ItemLinks.AddRange(items.Select(item => new BarItemLink(item)));
        }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItemLinkCollection : List<BarItemLink>
    {
        public BarItemLink Add(BarItem item) => Insert(Count, item);
        public BarItemLink Insert(int index, BarItem item)
        {
            var link = new BarItemLink(item);
            base.Insert(index, link);
            return link;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonControl
    {
        public BarManager Manager { get; } = new BarManager();
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
    }

    public class RibbonPageCollection : List<RibbonPage>
    {
        public RibbonPage this[string text] => Find(page => page.Text == text);
    }

    public class RibbonPage
    {
        public RibbonPage(string text) { Text = text; }
        public string Text { get; }
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
    }

    public class RibbonPageGroup
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}
