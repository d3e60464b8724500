using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;
using ListControlItem = Aldavo.StdUI.MyDownloadsHandler.ListControlItem;

namespace Aldavo.StdUI
{
    /// <summary>
    /// The three pages of My Downloads, switched by the window's tab buttons: 0 the PC files
    /// for the phone beside the phone's own files, 1 the PC purchases, 2 the purchase history.
    /// Toolbar buttons raise their event with a null target (the handler then reads the
    /// selection); row links raise theirs with the row's ListControlItem.
    /// </summary>
    public class MyDownloadsTabs : UserControl
    {
        #region members
        /// <summary>Import files into the PC list (target: dropped paths or null).</summary>
        public MainForm.ClickEvent EventClickImport;
        /// <summary>Copy PC files to the phone (target: a row or null for the selection).</summary>
        public MainForm.ClickEvent EventClickInstall;
        /// <summary>Delete the selected PC files and phone files.</summary>
        public MainForm.ClickEvent EventClickDelete;
        /// <summary>Redraw the PC lists.</summary>
        public MainForm.ClickEvent EventClickRefresh;
        /// <summary>Copy phone files to the PC (target: dropped file or null for the selection).</summary>
        public MainForm.ClickEvent EventClickToPC;
        /// <summary>List the phone's files again.</summary>
        public MainForm.ClickEvent EventClickRefreshMobile;
        /// <summary>Delete the selected phone files and applications.</summary>
        public MainForm.ClickEvent EventClickDeleteMobile;
        /// <summary>Set the selected phone file as wallpaper, ringtone or theme.</summary>
        public MainForm.ClickEvent EventClickLaunchMobile;
        /// <summary>Show the page where a new purchase lives (row).</summary>
        public MainForm.ClickEvent EventClickManage;
        /// <summary>Download a purchase again (row).</summary>
        public MainForm.ClickEvent EventClickDownloadAgain;
        /// <summary>Dismiss a new-item row (row).</summary>
        public MainForm.ClickEvent EventClickRemoveNotification;
        /// <summary>Install or run a PC purchase (row).</summary>
        public MainForm.ClickEvent EventClickInstallPC;
        /// <summary>Delete a PC purchase (row).</summary>
        public MainForm.ClickEvent EventClickDeletePC;
        /// <summary>Open a PC purchase (row).</summary>
        public MainForm.ClickEvent EventClickLaunchPC;

        /// <summary>The pages; the strip is hidden.</summary>
        public TabControl downloadsTabControl;
        /// <summary>PC files for the phone (page 0).</summary>
        public ListControl PCFileList;
        /// <summary>PC purchases (page 1).</summary>
        public ListControl PCTabFileList;
        /// <summary>Purchase history (page 2).</summary>
        public ListControl HistoryTabFileList;
        /// <summary>The phone's drives, folders, files and applications.</summary>
        public TreeNode PhoneTree;
        /// <summary>Shows PhoneTree (page 0).</summary>
        public TreeControl PhoneTreeControl;

        private IMyDownloadsHandler m_handler;
        private TabPage m_mobilePage;
        private TabPage m_pcPage;
        private TabPage m_historyPage;
        private Panel m_pcPanel;
        private Panel m_phonePanel;
        private FlowLayoutPanel m_pcButtons;
        private FlowLayoutPanel m_phoneButtons;
        private Label m_phoneTitle;
        private Label m_notConnectedLabel;
        private AldavoButton m_importButton;
        private AldavoButton m_copyToPhoneButton;
        private AldavoButton m_deleteButton;
        private AldavoButton m_refreshButton;
        private AldavoButton m_copyToPCButton;
        private AldavoButton m_setAsButton;
        private AldavoButton m_deleteMobileButton;
        private AldavoButton m_refreshMobileButton;
        #endregion

        /// <summary>
        /// Builds the pages, the list columns and the button texts.
        /// </summary>
        public MyDownloadsTabs()
        {
            InitializeComponent();
            PhoneTree = new DefaultTreeNode("");
            PhoneTreeControl.InitializeTree(PhoneTree);
            if (Singletons.LangObj != null)
            {
                m_importButton.SetText(Lang("ContextMenu.ImportFile"));
                m_copyToPhoneButton.SetText(Lang("MyDownloadsPanel.Button.CopyToDevice"));
                m_deleteButton.SetText(Lang("Global.Button.Delete"));
                m_refreshButton.SetText(Lang("Global.Button.Refresh"));
                m_copyToPCButton.SetText(Lang("MyDownloadsPanel.Button.CopyToPC"));
                m_deleteMobileButton.SetText(Lang("Global.Button.Delete"));
                m_refreshMobileButton.SetText(Lang("Global.Button.Refresh"));
                m_phoneTitle.Text = Lang("MyDownloadsPanel.MobileContentTab.OnPhone");
                m_notConnectedLabel.Text = Lang("ErrorMsg.Failed.DeviceNotConnected");
                PCFileList.Title.Text = Lang("MyDownloadsPanel.MobileContentTab.OnPC");
                PCTabFileList.Title.Text = Lang("MyDownloadsPanel.PCContentTab.Header");
                HistoryTabFileList.Title.Text = Lang("MyDownloadsPanel.HistoryTab.Header");
                AddHeaders(PCFileList, 170, 90);
                AddHeaders(PCTabFileList, 260, 130);
                AddHeaders(HistoryTabFileList, 160, 90, 70, 90, 100);
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.downloadsTabControl = new System.Windows.Forms.TabControl();
            this.m_mobilePage = new System.Windows.Forms.TabPage();
            this.m_pcPage = new System.Windows.Forms.TabPage();
            this.m_historyPage = new System.Windows.Forms.TabPage();
            this.m_pcPanel = new System.Windows.Forms.Panel();
            this.m_phonePanel = new System.Windows.Forms.Panel();
            this.PCFileList = new Aldavo.StdUI.ListControl();
            this.PCTabFileList = new Aldavo.StdUI.ListControl();
            this.HistoryTabFileList = new Aldavo.StdUI.ListControl();
            this.PhoneTreeControl = new Aldavo.StdUI.TreeControl();
            this.m_pcButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.m_phoneButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.m_phoneTitle = new System.Windows.Forms.Label();
            this.m_notConnectedLabel = new System.Windows.Forms.Label();
            this.m_importButton = new Aldavo.StdUI.AldavoButton();
            this.m_copyToPhoneButton = new Aldavo.StdUI.AldavoButton();
            this.m_deleteButton = new Aldavo.StdUI.AldavoButton();
            this.m_refreshButton = new Aldavo.StdUI.AldavoButton();
            this.m_copyToPCButton = new Aldavo.StdUI.AldavoButton();
            this.m_setAsButton = new Aldavo.StdUI.AldavoButton();
            this.m_deleteMobileButton = new Aldavo.StdUI.AldavoButton();
            this.m_refreshMobileButton = new Aldavo.StdUI.AldavoButton();
            this.downloadsTabControl.SuspendLayout();
            this.m_mobilePage.SuspendLayout();
            this.m_pcPage.SuspendLayout();
            this.m_historyPage.SuspendLayout();
            this.m_pcPanel.SuspendLayout();
            this.m_phonePanel.SuspendLayout();
            this.m_pcButtons.SuspendLayout();
            this.m_phoneButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // downloadsTabControl: pages switched by index, strip turned off
            // 
            this.downloadsTabControl.Controls.Add(this.m_mobilePage);
            this.downloadsTabControl.Controls.Add(this.m_pcPage);
            this.downloadsTabControl.Controls.Add(this.m_historyPage);
            this.downloadsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadsTabControl.ItemSize = new System.Drawing.Size(0, 1);
            this.downloadsTabControl.Name = "downloadsTabControl";
            this.downloadsTabControl.SelectedIndex = 0;
            this.downloadsTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.downloadsTabControl.TabStop = false;
            // 
            // m_mobilePage
            // 
            this.m_mobilePage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_mobilePage.Controls.Add(this.m_pcPanel);
            this.m_mobilePage.Controls.Add(this.m_phonePanel);
            this.m_mobilePage.Margin = new System.Windows.Forms.Padding(0);
            this.m_mobilePage.Name = "m_mobilePage";
            // 
            // m_pcPage
            // 
            this.m_pcPage.Controls.Add(this.PCTabFileList);
            this.m_pcPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_pcPage.Name = "m_pcPage";
            // 
            // m_historyPage
            // 
            this.m_historyPage.Controls.Add(this.HistoryTabFileList);
            this.m_historyPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_historyPage.Name = "m_historyPage";
            // 
            // m_pcPanel
            // 
            this.m_pcPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_pcPanel.Controls.Add(this.PCFileList);
            this.m_pcPanel.Controls.Add(this.m_pcButtons);
            this.m_pcPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pcPanel.Name = "m_pcPanel";
            // 
            // m_phonePanel
            // 
            this.m_phonePanel.BackColor = System.Drawing.Color.Transparent;
            this.m_phonePanel.Controls.Add(this.PhoneTreeControl);
            this.m_phonePanel.Controls.Add(this.m_notConnectedLabel);
            this.m_phonePanel.Controls.Add(this.m_phoneButtons);
            this.m_phonePanel.Controls.Add(this.m_phoneTitle);
            this.m_phonePanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_phonePanel.Name = "m_phonePanel";
            this.m_phonePanel.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.m_phonePanel.Size = new System.Drawing.Size(280, 480);
            // 
            // PCFileList, PCTabFileList, HistoryTabFileList
            // 
            this.PCFileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PCFileList.Name = "PCFileList";
            this.PCTabFileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PCTabFileList.Name = "PCTabFileList";
            this.HistoryTabFileList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HistoryTabFileList.Name = "HistoryTabFileList";
            // 
            // PhoneTreeControl
            // 
            this.PhoneTreeControl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.PhoneTreeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PhoneTreeControl.Name = "PhoneTreeControl";
            this.PhoneTreeControl.SelectionChanged += new System.EventHandler(this.OnTreeSelectionChanged);
            this.PhoneTreeControl.RowDropped += (row) => Raise(EventClickInstall, row);
            // 
            // m_notConnectedLabel
            // 
            this.m_notConnectedLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_notConnectedLabel.Name = "m_notConnectedLabel";
            this.m_notConnectedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_notConnectedLabel.Visible = false;
            // 
            // m_phoneTitle
            // 
            this.m_phoneTitle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_phoneTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_phoneTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_phoneTitle.Name = "m_phoneTitle";
            this.m_phoneTitle.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.m_phoneTitle.Size = new System.Drawing.Size(276, 25);
            this.m_phoneTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_pcButtons
            // 
            this.m_pcButtons.Controls.Add(this.m_importButton);
            this.m_pcButtons.Controls.Add(this.m_copyToPhoneButton);
            this.m_pcButtons.Controls.Add(this.m_deleteButton);
            this.m_pcButtons.Controls.Add(this.m_refreshButton);
            this.m_pcButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_pcButtons.Name = "m_pcButtons";
            this.m_pcButtons.Size = new System.Drawing.Size(397, 32);
            // 
            // m_phoneButtons
            // 
            this.m_phoneButtons.Controls.Add(this.m_copyToPCButton);
            this.m_phoneButtons.Controls.Add(this.m_setAsButton);
            this.m_phoneButtons.Controls.Add(this.m_deleteMobileButton);
            this.m_phoneButtons.Controls.Add(this.m_refreshMobileButton);
            this.m_phoneButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.m_phoneButtons.Name = "m_phoneButtons";
            this.m_phoneButtons.Size = new System.Drawing.Size(276, 60);
            // 
            // the toolbar buttons
            // 
            foreach (FlowLayoutPanel bar in new FlowLayoutPanel[] { this.m_pcButtons, this.m_phoneButtons })
            {
                foreach (AldavoButton button in bar.Controls)
                {
                    button.AutoSize = true;
                    button.ForeColor = System.Drawing.Color.Black;
                    button.Size = new System.Drawing.Size(80, 24);
                    button.Click += new System.EventHandler(this.OnClickToolbar);
                }
            }
            this.m_setAsButton.Visible = false;
            // 
            // MyDownloadsTabs
            // 
            this.Controls.Add(this.downloadsTabControl);
            this.Name = "MyDownloadsTabs";
            this.Size = new System.Drawing.Size(681, 511);
            this.downloadsTabControl.ResumeLayout(false);
            this.m_mobilePage.ResumeLayout(false);
            this.m_pcPage.ResumeLayout(false);
            this.m_historyPage.ResumeLayout(false);
            this.m_pcPanel.ResumeLayout(false);
            this.m_phonePanel.ResumeLayout(false);
            this.m_pcButtons.ResumeLayout(false);
            this.m_phoneButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region public interface
        /// <summary>Gives the tabs their handler.</summary>
        public void SetHandler(IMyDownloadsHandler handler)
        {
            m_handler = handler;
        }

        /// <summary>The handler given to SetHandler.</summary>
        public IMyDownloadsHandler GetHandler()
        {
            return m_handler;
        }

        /// <summary>Suspends the lists' layout while rows are added.</summary>
        public void StartUpdate()
        {
            PCFileList.StartUpdate();
            PCTabFileList.StartUpdate();
            HistoryTabFileList.StartUpdate();
        }

        /// <summary>Lays the lists out again and re-sorts them.</summary>
        public void EndUpdate()
        {
            PCFileList.EndUpdate();
            PCTabFileList.EndUpdate();
            HistoryTabFileList.EndUpdate();
        }

        /// <summary>
        /// A file on the PC for the phone (page 0). Plain rows can be ticked for the toolbar; a
        /// new-item row offers Copy to phone and Dismiss.
        /// </summary>
        public void AddRowPCFileList(string name, string contentType, string extraText, ListControlItem tag, bool isProtected, bool notification)
        {
            ArrayList cells = MakeCells(name, contentType);
            if (isProtected)
            {
                AddBadge(cells, "PNG9008");
            }
            if (notification)
            {
                AddLink(cells, "MyDownloadsPanel.Button.CopyToDevice").LinkClicked += (sender, e) => Raise(EventClickInstall, tag);
                AddLink(cells, "MyDownloadsPanel.Button.Dismiss").LinkClicked += (sender, e) => Raise(EventClickRemoveNotification, tag);
            }
            PCFileList.addRow(cells, tag, extraText, !notification, notification);
        }

        /// <summary>
        /// A PC purchase (page 1) with Install and, for a plain row, Open and Delete; a new-item
        /// row offers Dismiss instead.
        /// </summary>
        public void AddRowPCTabFileList(string name, string contentType, ListControlItem tag, bool notification)
        {
            ArrayList cells = MakeCells(name, contentType);
            AddLink(cells, "MyDownloadsPanel.Button.Install").LinkClicked += (sender, e) => Raise(EventClickInstallPC, tag);
            if (notification)
            {
                AddLink(cells, "MyDownloadsPanel.Button.Dismiss").LinkClicked += (sender, e) => Raise(EventClickRemoveNotification, tag);
            }
            else
            {
                AddLink(cells, "Global.Button.Open").LinkClicked += (sender, e) => Raise(EventClickLaunchPC, tag);
                AddLink(cells, "Global.Button.Delete").LinkClicked += (sender, e) => Raise(EventClickDeletePC, tag);
            }
            PCTabFileList.addRow(cells, tag, "", false, notification);
        }

        /// <summary>
        /// A purchase in the history (page 2): PC badge when the content is on the PC, Download
        /// again when offered; a new-item row offers Manage and Dismiss.
        /// </summary>
        public void AddRowHistoryFileList(string name, string contentType, string price, string transferredWith, string downloadTime, string extraText, ListControlItem tag, bool contentInPC, bool downloadAgain, bool isProtected, bool notification)
        {
            ArrayList cells = MakeCells(name, contentType, price, transferredWith, downloadTime);
            if (contentInPC)
            {
                AddBadge(cells, "PNG9006");
            }
            if (isProtected)
            {
                AddBadge(cells, "PNG9008");
            }
            if (downloadAgain)
            {
                AddLink(cells, "MyDownloadsPanel.Button.DownloadAgain").LinkClicked += (sender, e) => Raise(EventClickDownloadAgain, tag);
            }
            if (notification)
            {
                AddLink(cells, "MyDownloadsPanel.Button.Manage").LinkClicked += (sender, e) => Raise(EventClickManage, tag);
                AddLink(cells, "MyDownloadsPanel.Button.Dismiss").LinkClicked += (sender, e) => Raise(EventClickRemoveNotification, tag);
            }
            HistoryTabFileList.addRow(cells, tag, extraText, false, notification);
        }

        /// <summary>
        /// Without a phone the phone side shows a notice instead of the tree and Copy to phone
        /// is dimmed.
        /// </summary>
        public void ShowNotConnected(bool notConnected)
        {
            m_notConnectedLabel.Visible = notConnected;
            PhoneTreeControl.Visible = !notConnected;
            m_phoneButtons.Enabled = !notConnected;
            m_copyToPhoneButton.SetDimmed(notConnected);
        }

        /// <summary>
        /// Page and tree backgrounds from the skin (the lists and buttons skin themselves).
        /// </summary>
        public void SkinnifyMe()
        {
            Bitmap background = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            m_mobilePage.BackgroundImage = background;
            PhoneTreeControl.BackgroundImage = background;
            m_phoneTitle.BackgroundImage = SkinGetter.GetBitmap("PNG9051");
        }
        #endregion

        #region private
        private static string Lang(string key)
        {
            return Singletons.LangObj.GetString(key);
        }

        /// <summary>
        /// Name and type columns, the given widths, and an action column for the rest.
        /// </summary>
        private static void AddHeaders(ListControl list, params int[] widths)
        {
            string[] keys = { "Column.Name", "Column.ContentType", "Column.Price", "Column.DownloadedWith", "Column.Date" };
            for (int i = 0; i < widths.Length; i++)
            {
                list.addHeader(Lang(keys[i]), widths[i]);
            }
            list.addHeader("", 200);
        }

        /// <summary>
        /// One text cell per value plus the empty action cell; each cell is a Panel, as
        /// ListControl.addRow needs.
        /// </summary>
        private static ArrayList MakeCells(params string[] texts)
        {
            ArrayList cells = new ArrayList();
            foreach (string text in texts)
            {
                Label label = new Label();
                label.AutoEllipsis = true;
                label.BackColor = Color.Transparent;
                label.Dock = DockStyle.Fill;
                label.Text = text;
                label.TextAlign = ContentAlignment.MiddleLeft;
                Panel cell = new Panel();
                cell.BackColor = Color.Transparent;
                cell.Controls.Add(label);
                cells.Add(cell);
            }
            Panel actions = new Panel();
            actions.BackColor = Color.Transparent;
            cells.Add(actions);
            return cells;
        }

        /// <summary>
        /// An icon at the right of the name cell.
        /// </summary>
        private static void AddBadge(ArrayList cells, string id)
        {
            PictureBox badge = new PictureBox();
            badge.Dock = DockStyle.Right;
            badge.Image = SkinGetter.GetBitmap(id);
            badge.Size = new Size(16, 16);
            badge.SizeMode = PictureBoxSizeMode.CenterImage;
            ((Panel)cells[0]).Controls.Add(badge);
        }

        /// <summary>
        /// A link in the action cell, right of the links before it.
        /// </summary>
        private static LinkLabel AddLink(ArrayList cells, string key)
        {
            LinkLabel link = new LinkLabel();
            link.AutoSize = true;
            link.Dock = DockStyle.Left;
            link.Text = Lang(key);
            link.TextAlign = ContentAlignment.MiddleLeft;
            Panel actions = (Panel)cells[cells.Count - 1];
            actions.Controls.Add(link);
            link.BringToFront();
            return link;
        }

        private void Raise(MainForm.ClickEvent clickEvent, object target)
        {
            if (clickEvent != null)
            {
                clickEvent(target, this);
            }
        }

        private void OnClickToolbar(object sender, EventArgs e)
        {
            Raise(sender == m_importButton ? EventClickImport
                : sender == m_copyToPhoneButton ? EventClickInstall
                : sender == m_deleteButton ? EventClickDelete
                : sender == m_refreshButton ? EventClickRefresh
                : sender == m_copyToPCButton ? EventClickToPC
                : sender == m_setAsButton ? EventClickLaunchMobile
                : sender == m_deleteMobileButton ? EventClickDeleteMobile
                : EventClickRefreshMobile, null);
        }

        /// <summary>
        /// The set-as button is shown with the handler's label for the ticked phone file, and
        /// hidden when nothing settable is ticked.
        /// </summary>
        private void OnTreeSelectionChanged(object sender, EventArgs e)
        {
            string label = PhoneTreeControl.HasSelection ? m_handler.GetSelectedType() : "";
            m_setAsButton.SetText(label);
            m_setAsButton.SetVisible(label != "");
        }
        #endregion
    }
}
