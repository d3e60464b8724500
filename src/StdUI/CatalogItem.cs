using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    /// <summary>
    /// One line of the catalogue pane (a catalogue, a bundle or a top-level item) with the
    /// folders below it as a tree of sub-items. An open line shows its first level of
    /// sub-items; an open sub-item shows its own children. Clicks raise EventClickCatalogItem
    /// with the line's or sub-item's handle; the pane's SelectItem then opens or closes.
    /// </summary>
    public class CatalogItem : ContentLine
    {
        #region members
        /// <summary>Click on the line or one of its sub-items.</summary>
        public MainForm.ClickEvent EventClickCatalogItem;
        /// <summary>Click on the Download button of a free top-level item.</summary>
        public MainForm.ClickEvent EventClickDownloadDirect;
        /// <summary>The line's name button.</summary>
        public Button itemButton;

        private const int HeaderHeight = 40;
        private const int SubItemHeight = 22;
        private AldavoButton m_downloadButton;
        private List<SubItem> m_subItems;
        private bool m_open;
        private SubItem m_selected;

        /// <summary>A folder under the line: its handle, parent handle, depth and label.</summary>
        private class SubItem
        {
            public object Handle;
            public SubItem Parent;
            public int Depth;
            public bool Open;
            public Label Label;
        }
        #endregion

        /// <summary>
        /// A closed line whose Tag is target.
        /// </summary>
        public CatalogItem(object target)
        {
            m_subItems = new List<SubItem>();
            InitializeComponent();
            Tag = target;
            m_downloadButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Download"));
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.itemButton = new System.Windows.Forms.Button();
            this.m_downloadButton = new Aldavo.StdUI.AldavoButton();
            this.SuspendLayout();
            // 
            // m_newBadge, m_kindBadge, m_iconBox
            // 
            this.m_newBadge.Location = new System.Drawing.Point(26, 2);
            this.m_kindBadge.Location = new System.Drawing.Point(26, 22);
            this.m_iconBox.Location = new System.Drawing.Point(6, 4);
            this.m_iconBox.Size = new System.Drawing.Size(32, 32);
            this.m_iconBox.Click += new System.EventHandler(this.OnClickLine);
            // 
            // itemButton
            // 
            this.itemButton.AutoEllipsis = true;
            this.itemButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.itemButton.FlatAppearance.BorderSize = 0;
            this.itemButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.itemButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.itemButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.itemButton.ForeColor = System.Drawing.Color.Black;
            this.itemButton.Location = new System.Drawing.Point(44, 0);
            this.itemButton.Size = new System.Drawing.Size(180, HeaderHeight);
            this.itemButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.itemButton.Click += new System.EventHandler(this.OnClickLine);
            // 
            // m_downloadButton
            // 
            this.m_downloadButton.AutoSize = true;
            this.m_downloadButton.ForeColor = System.Drawing.Color.Black;
            this.m_downloadButton.Location = new System.Drawing.Point(224, 8);
            this.m_downloadButton.Size = new System.Drawing.Size(72, 24);
            this.m_downloadButton.Visible = false;
            this.m_downloadButton.Click += new System.EventHandler(this.OnClickDownload);
            // 
            // CatalogItem
            // 
            this.Controls.Add(this.itemButton);
            this.Controls.Add(this.m_downloadButton);
            this.Name = "CatalogItem";
            this.Size = new System.Drawing.Size(300, HeaderHeight);
            this.ResumeLayout(false);
        }
        #endregion

        #region public interface
        /// <summary>The line's name.</summary>
        public string ItemText
        {
            set { itemButton.Text = value; }
        }

        /// <summary>Whether the line shows its sub-items.</summary>
        public bool IsOpen()
        {
            return m_open;
        }

        /// <summary>
        /// Opens or closes the line with every sub-item closed and none selected.
        /// </summary>
        public void SelectItem(bool open)
        {
            m_open = open;
            ShowSelection(null, false);
        }

        /// <summary>Closes the line.</summary>
        public void closeItem()
        {
            SelectItem(false);
        }

        /// <summary>Whether a sub-item has this handle.</summary>
        public bool ExistsSubItemWithHandle(object handle)
        {
            return Find(handle) != null;
        }

        /// <summary>
        /// Opens the line and the path to the sub-item with this handle and selects it. Selecting
        /// it again closes it when toggling is allowed. Sub-items off the path close.
        /// </summary>
        public void SelectSubItem(object handle, bool allowToggling)
        {
            SubItem selected = Find(handle);
            m_open = true;
            ShowSelection(selected, !(allowToggling && selected == m_selected && selected.Open));
        }

        /// <summary>
        /// Adds a sub-item under the sub-item whose handle is underTo, or at the first level
        /// when underTo is the line's own target or unknown; a handle already present is kept.
        /// </summary>
        public void addSubItem(string title, object underTo, object handle)
        {
            if (Find(handle) != null)
            {
                return;
            }
            SubItem item = new SubItem();
            item.Handle = handle;
            item.Parent = Find(underTo);
            item.Depth = item.Parent == null ? 0 : item.Parent.Depth + 1;
            item.Label = new Label();
            item.Label.AutoEllipsis = true;
            item.Label.Cursor = Cursors.Hand;
            item.Label.Font = new Font("Nokia Sans", 9F, FontStyle.Regular);
            item.Label.ForeColor = Color.Black;
            item.Label.Text = title;
            item.Label.TextAlign = ContentAlignment.MiddleLeft;
            item.Label.Tag = handle;
            item.Label.Click += new EventHandler(this.OnClickSubItem);
            // After the parent's last descendant, so the list stays in tree order.
            int index = m_subItems.Count;
            if (item.Parent != null)
            {
                index = m_subItems.IndexOf(item.Parent) + 1;
                while (index < m_subItems.Count && m_subItems[index].Depth > item.Parent.Depth)
                {
                    index++;
                }
            }
            m_subItems.Insert(index, item);
            Controls.Add(item.Label);
            PerformLayout();
        }

        /// <summary>Shows the Download button of a free item.</summary>
        public void EnableDownloadButton()
        {
            m_downloadButton.Visible = true;
        }

        #endregion

        #region layout
        /// <summary>
        /// Places the header controls and the visible sub-items, and fits the height to them.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            m_downloadButton.Left = Width - m_downloadButton.Width - 6;
            itemButton.Width = (m_downloadButton.Visible ? m_downloadButton.Left : Width) - itemButton.Left;
            int y = HeaderHeight;
            foreach (SubItem item in m_subItems)
            {
                item.Label.Visible = m_open && IsPathOpen(item.Parent);
                if (item.Label.Visible)
                {
                    int x = 52 + item.Depth * 14;
                    item.Label.SetBounds(x, y, Width - x, SubItemHeight);
                    y += SubItemHeight;
                }
            }
            Height = y;
            base.OnLayout(levent);
        }
        #endregion

        #region private
        private SubItem Find(object handle)
        {
            return m_subItems.Find(item => item.Handle == handle);
        }

        private static bool IsPathOpen(SubItem item)
        {
            return item == null || (item.Open && IsPathOpen(item.Parent));
        }

        /// <summary>
        /// Marks the line bold when open and selected (if any) bold, closes every sub-item but
        /// the path to selected, and opens or closes selected itself.
        /// </summary>
        private void ShowSelection(SubItem selected, bool openSelected)
        {
            m_selected = selected;
            itemButton.Font = new Font(itemButton.Font, m_open ? FontStyle.Bold : FontStyle.Regular);
            foreach (SubItem item in m_subItems)
            {
                item.Open = false;
                item.Label.Font = new Font(item.Label.Font, item == selected ? FontStyle.Bold : FontStyle.Regular);
            }
            for (SubItem item = selected; item != null; item = item.Parent)
            {
                item.Open = true;
            }
            if (selected != null)
            {
                selected.Open = openSelected;
            }
            PerformLayout();
        }

        private void OnClickLine(object sender, EventArgs e)
        {
            if (EventClickCatalogItem != null)
            {
                EventClickCatalogItem(Tag, this);
            }
        }

        private void OnClickSubItem(object sender, EventArgs e)
        {
            if (EventClickCatalogItem != null)
            {
                EventClickCatalogItem(((Control)sender).Tag, this);
            }
        }

        private void OnClickDownload(object sender, EventArgs e)
        {
            if (EventClickDownloadDirect != null)
            {
                EventClickDownloadDirect(Tag, this);
            }
        }
        #endregion
    }
}
