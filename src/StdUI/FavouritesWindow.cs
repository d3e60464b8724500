/*
 * Shows a scrolling list of favourites inside a skinned sub-window. AddFavourite builds one
 * FavouriteItem control per entry, records its name, icon and tag in three parallel lists and adds
 * the control to the flow panel. Clicking an item raises FavoriteClickEvent with that item's tag.
 * Clear disposes the controls and empties the lists, and the getters hand out the live lists.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// sub-window for sub-menu for Favourites (right pane of main window).
    /// is subclass of sub-window
    /// </summary>
    public class FavouritesWindow : SubWindow
    {
        #region members
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Panel starPanel;
        private FlowLayoutPanel LayoutPanel; // holds all the favourite items

        /// <summary>
        /// Public delegate field that stays null until a caller assigns it; OnClick invokes it with
        /// the clicked item's tag and control.
        /// </summary>
        public MainForm.ClickEvent FavoriteClickEvent;

        /// <summary>
        /// m_names, m_icons and m_tags are parallel: AddFavourite appends to all three together and
        /// Clear empties all three, so index i in each list describes the same favourite.
        /// </summary>
        private List<string> m_names;
        private List<Bitmap> m_icons;
        private List<object> m_tags;

        #endregion

        /// <summary>
        /// clean up resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.starPanel = new System.Windows.Forms.Panel();
            this.LayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.mainPanel.SuspendLayout();
            this.titlePanelMiddle.SuspendLayout();
            this.bgPanel.SuspendLayout();
            this.starPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = false;
            this.mainPanel.Controls.Add(this.starPanel);
            this.mainPanel.Size = new System.Drawing.Size(521, 337);
            // 
            // titlePanelMiddle
            // 
            this.titlePanelMiddle.Size = new System.Drawing.Size(479, 56);
            // 
            // titlePanelEnd
            // 
            this.titlePanelEnd.Location = new System.Drawing.Point(477, 0);
            // 
            // windowText
            // 
            this.windowText.Size = new System.Drawing.Size(473, 56);
            // 
            // bgPanel
            // 
            this.bgPanel.Size = new System.Drawing.Size(521, 337);
            // 
            // starPanel
            // 
            this.starPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.starPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.starPanel.Controls.Add(this.LayoutPanel);
            this.starPanel.Location = new System.Drawing.Point(-1, -1);
            this.starPanel.Margin = new System.Windows.Forms.Padding(0);
            this.starPanel.Name = "starPanel";
            this.starPanel.Size = new System.Drawing.Size(868, 337);
            this.starPanel.TabIndex = 2;
            // 
            // LayoutPanel
            // 
            this.LayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right))); 
            this.LayoutPanel.AutoScroll = true;
            this.LayoutPanel.CausesValidation = false;
            this.LayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.LayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.LayoutPanel.Name = "LayoutPanel";
            this.LayoutPanel.Size = new System.Drawing.Size(521, 337);
            this.LayoutPanel.TabIndex = 0;
            this.LayoutPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.LayoutPanel.Scroll += new System.Windows.Forms.ScrollEventHandler(this.OnScroll);
            // 
            // FavouritesWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FavouritesWindow";
            this.Size = new System.Drawing.Size(521, 393);
            this.mainPanel.ResumeLayout(false);
            this.titlePanelMiddle.ResumeLayout(false);
            this.bgPanel.ResumeLayout(false);
            this.starPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public FavouritesWindow()
        {
            // required for Windows Form Designer support
            InitializeComponent();

            // The lists must exist before any AddFavourite or Clear call, which read them without
            // null checks.
            m_names = new List<string>();
            m_icons = new List<Bitmap>();
            m_tags = new List<object>();
        }

        #region methods

        /// <summary>
        /// removes & disposes all favourite items
        /// </summary>
        public void Clear()
        {
            int numControls = LayoutPanel.Controls.Count;
            // Walks from the last index down to the first, so with 3 items it disposes indexes 2,
            // 1, 0 and the unvisited positions stay valid if disposing a control drops it from the
            // collection.
            for (int i = numControls; i > 0; i--)
            {
                LayoutPanel.Controls[i - 1].Dispose();
            }
            // Empties whatever is still left in the collection after the disposals.
            LayoutPanel.Controls.Clear();
            m_names.Clear();
            m_icons.Clear();
            m_tags.Clear();
        }

        /// <summary>
        /// Adds another favourite item to the panel with specified name, icon and tag.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="icon"></param>
        /// <param name="tag"></param>
        public void AddFavourite(string name, Bitmap icon, object tag)
        {
            FavouriteItem newFavItem = new FavouriteItem();
            newFavItem.Label.Text = name;
            newFavItem.Picture.Image = icon;
            newFavItem.Click += new EventHandler(this.OnClick);
            // OnClick later reads this Tag back and passes it to FavoriteClickEvent.
            newFavItem.Tag = tag;
            newFavItem.Dock = DockStyle.Top;
            // Items cover the panel surface, so they need their own MouseMove hook to trigger the
            // same repaint as the bare panel.
            newFavItem.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);

            m_tags.Add(tag);
            m_names.Add(name);
            m_icons.Add(icon);

            LayoutPanel.Controls.Add(newFavItem);
        }

        private void OnClick(object sender, EventArgs e)
        {
            // Tag is read from Control, so the sender must be one, and a handler must be assigned;
            // an item added with tag T raises FavoriteClickEvent(T, item).
            if (FavoriteClickEvent != null && sender is Control)
            {
                Control c = (Control)sender;
                FavoriteClickEvent(c.Tag, c);
            }
        }

        /// <summary>
        /// fetches image for background panel from the skin
        /// </summary>
        public override void SkinnifyMe()
        {
            // The skin bitmap goes onto starPanel before the base class applies its own skinning.
            starPanel.BackgroundImage = SkinGetter.GetBitmap("PNG5000");
            base.SkinnifyMe();
        }

        /// <summary>
        /// Get names of favourites
        /// </summary>
        /// <returns></returns>
        public List<string> GetFavoriteNames()
        {
            // Returns the stored list itself rather than a copy, so caller edits change it and
            // later AddFavourite or Clear calls show through.
            return m_names;
        }

        /// <summary>
        /// Get icons of favourites
        /// </summary>
        /// <returns></returns>
        public List<Bitmap> GetFavoriteIcons()
        {
            return m_icons;
        }

        /// <summary>
        /// Get tags of favourites
        /// </summary>
        /// <returns></returns>
        public List<object> GetFavoriteTags()
        {
            return m_tags;
        }
        #endregion // methods

        private void OnScroll(object sender, ScrollEventArgs e)
        {
            // Repaints the whole flow panel on every scroll step.
            LayoutPanel.Refresh();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            LayoutPanel.Refresh();
        }

    }
}
