using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aldavo.StdUI
{
    /// <summary>
    /// One line of the browse pane: icon with "new" and content-kind badges, name, prices and
    /// the buttons the line's item allows. Every event is raised with the line's node and the
    /// line itself, which is the price container of a purchase or preview.
    /// </summary>
    public class BrowseItem : ContentLine, IPriceContainer
    {
        #region members
        /// <summary>Click on the icon or the name.</summary>
        public MainForm.ClickEvent EventClickBrowseItem;
        /// <summary>Open button (folders).</summary>
        public MainForm.ClickEvent EventClickOpen;
        /// <summary>Preview button.</summary>
        public MainForm.ClickEvent EventClickPreview;
        /// <summary>Buy button.</summary>
        public MainForm.ClickEvent EventClickPurchase;
        /// <summary>Download button (free items).</summary>
        public MainForm.ClickEvent EventClickDownload;
        /// <summary>Add-to-favourites button (folders).</summary>
        public MainForm.ClickEvent EventClickAddFavorite;

        private Panel m_textPanel;
        private Label m_titleLabel;
        private FlowLayoutPanel m_pricePanel;
        private FlowLayoutPanel m_buttonPanel;
        private AldavoButton m_openButton;
        private AldavoButton m_previewButton;
        private AldavoButton m_buyButton;
        private AldavoButton m_downloadButton;
        private AldavoButton m_favouriteButton;
        #endregion

        /// <summary>
        /// A line for node with the given name and no buttons yet.
        /// </summary>
        public BrowseItem(string title, object node)
        {
            // m_newBadge, m_kindBadge and m_iconBox come from ContentLine. The base constructor
            // runs first, so they exist when InitializeComponent places them.
            InitializeComponent();
            // Tag holds the node that every click event is raised with.
            Tag = node;
            m_titleLabel.Text = title;
            m_openButton.SetText(Singletons.LangObj.GetString("Global.Button.Open"));
            m_previewButton.SetText(Singletons.LangObj.GetString("Global.Button.Preview"));
            m_buyButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Buy"));
            m_downloadButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Download"));
            m_favouriteButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.AddToFavourites"));
        }

        #region Component Designer generated code
        /// <summary>
        /// The loop casts every control of m_buttonPanel to AldavoButton, so only those may be
        /// added there. All buttons start hidden until a Set method shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_textPanel = new System.Windows.Forms.Panel();
            this.m_titleLabel = new System.Windows.Forms.Label();
            this.m_pricePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_openButton = new Aldavo.StdUI.AldavoButton();
            this.m_previewButton = new Aldavo.StdUI.AldavoButton();
            this.m_buyButton = new Aldavo.StdUI.AldavoButton();
            this.m_downloadButton = new Aldavo.StdUI.AldavoButton();
            this.m_favouriteButton = new Aldavo.StdUI.AldavoButton();
            this.m_textPanel.SuspendLayout();
            this.m_buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_newBadge, m_kindBadge, m_iconBox
            // 
            this.m_newBadge.Location = new System.Drawing.Point(44, 4);
            this.m_kindBadge.Location = new System.Drawing.Point(44, 44);
            this.m_iconBox.Location = new System.Drawing.Point(8, 8);
            this.m_iconBox.Size = new System.Drawing.Size(48, 48);
            this.m_iconBox.Click += new System.EventHandler(this.OnClickItem);
            // 
            // m_textPanel
            // 
            this.m_textPanel.Controls.Add(this.m_pricePanel);
            this.m_textPanel.Controls.Add(this.m_titleLabel);
            this.m_textPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_textPanel.Padding = new System.Windows.Forms.Padding(64, 6, 0, 0);
            // 
            // m_titleLabel
            // 
            this.m_titleLabel.AutoEllipsis = true;
            this.m_titleLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_titleLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_titleLabel.Font = new System.Drawing.Font("Nokia Sans", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_titleLabel.ForeColor = System.Drawing.Color.Black;
            this.m_titleLabel.Size = new System.Drawing.Size(200, 22);
            this.m_titleLabel.Click += new System.EventHandler(this.OnClickItem);
            // 
            // m_pricePanel
            // 
            this.m_pricePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pricePanel.WrapContents = false;
            // 
            // m_buttonPanel
            // 
            this.m_buttonPanel.AutoSize = true;
            this.m_buttonPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.m_buttonPanel.Controls.Add(this.m_openButton);
            this.m_buttonPanel.Controls.Add(this.m_previewButton);
            this.m_buttonPanel.Controls.Add(this.m_buyButton);
            this.m_buttonPanel.Controls.Add(this.m_downloadButton);
            this.m_buttonPanel.Controls.Add(this.m_favouriteButton);
            this.m_buttonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_buttonPanel.Padding = new System.Windows.Forms.Padding(0, 18, 4, 0);
            this.m_buttonPanel.WrapContents = false;
            foreach (AldavoButton button in this.m_buttonPanel.Controls)
            {
                button.AutoSize = true;
                button.Font = new System.Drawing.Font("Nokia Sans", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                button.ForeColor = System.Drawing.Color.Black;
                button.Size = new System.Drawing.Size(75, 24);
                button.Visible = false;
                button.Click += new System.EventHandler(this.OnClickButton);
            }
            // 
            // BrowseItem
            // 
            this.Controls.Add(this.m_textPanel);
            this.Controls.Add(this.m_buttonPanel);
            this.Name = "BrowseItem";
            this.Size = new System.Drawing.Size(480, 64);
            this.m_textPanel.ResumeLayout(false);
            this.m_buttonPanel.ResumeLayout(false);
            this.m_buttonPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region public interface
        /// <summary>Shows the Download button.</summary>
        public void SetDownloadable(bool downloadable)
        {
            m_downloadButton.Visible = downloadable;
        }

        /// <summary>Shows the Buy button.</summary>
        public void SetBuyable(bool buyable)
        {
            m_buyButton.Visible = buyable;
        }

        /// <summary>Shows the Open button.</summary>
        public void SetOpenable(bool openable)
        {
            m_openButton.Visible = openable;
        }

        /// <summary>Shows the Preview button.</summary>
        public void SetPreviewable(bool previewable)
        {
            m_previewButton.Visible = previewable;
        }

        /// <summary>Shows the add-to-favourites button.</summary>
        public void SetFavorites()
        {
            // Nothing hides this button again once it is shown.
            m_favouriteButton.Visible = true;
        }

        /// <summary>
        /// Adds a price choice; the newest one is selected. With one price the radio mark is
        /// hidden, from two on every choice shows it.
        /// </summary>
        public void AddPrice(string name, object handle)
        {
            AldavoRadioButton radio = new AldavoRadioButton();
            radio.Text = name;
            radio.Tag = handle;
            m_pricePanel.Controls.Add(radio);
            radio.Checked = true;
            // The panel must hold only AldavoRadioButton controls, because the loop casts each
            // one.
            foreach (AldavoRadioButton item in m_pricePanel.Controls)
            {
                // The second AddPrice shows the mark on the first price too: Count goes from 1 to
                // 2.
                item.RadioVisible = m_pricePanel.Controls.Count > 1;
            }
        }

        /// <summary>
        /// The handle of the selected price, or null without prices.
        /// </summary>
        public object GetSelectedPrice()
        {
            // If several choices are checked, the first one in adding order wins.
            foreach (AldavoRadioButton radio in m_pricePanel.Controls)
            {
                if (radio.Checked)
                {
                    return radio.Tag;
                }
            }
            return null;
        }
        #endregion

        #region private
        private void OnClickItem(object sender, EventArgs e)
        {
            Raise(EventClickBrowseItem);
        }

        private void OnClickButton(object sender, EventArgs e)
        {
            // Any other sender counts as the add-to-favourites button.
            Raise(sender == m_openButton ? EventClickOpen
                : sender == m_previewButton ? EventClickPreview
                : sender == m_buyButton ? EventClickPurchase
                : sender == m_downloadButton ? EventClickDownload
                : EventClickAddFavorite);
        }

        /// <summary>
        /// Raised after the click has finished: opening a folder disposes this line.
        /// </summary>
        private void Raise(MainForm.ClickEvent clickEvent)
        {
            // A click with no subscriber does nothing.
            if (clickEvent != null)
            {
                // The event is read at the time of the click, so changing the field afterwards
                // does not alter the queued call.
                BeginInvoke(new MethodInvoker(() => clickEvent(Tag, this)));
            }
        }
        #endregion
    }
}
