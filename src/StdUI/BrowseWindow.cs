using System;
using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// The browse pane: a folder's or bundle's lines under a title bar with the clickable path
    /// to the folder, a Back link and a busy animation. Path parts and Back raise
    /// EventClickTitleNavi with their target (Back at the top of the path: null).
    /// </summary>
    public class BrowseWindow : SubWindow
    {
        #region members
        /// <summary>Click on a path part or on Back.</summary>
        public MainForm.ClickEvent EventClickTitleNavi;

        private FlowLayoutPanel m_pathPanel;
        private BusyIndicator m_busyIndicator;
        private Label m_backLabel;
        private object m_backTarget;
        #endregion

        /// <summary>
        /// An empty pane.
        /// </summary>
        public BrowseWindow()
        {
            InitializeComponent();
            if (Singletons.LangObj != null)
            {
                m_backLabel.Text = Singletons.LangObj.GetString("CatalogsPanel.Button.Back");
            }
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.m_pathPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_busyIndicator = new Aldavo.StdUI.BusyIndicator();
            this.m_backLabel = new System.Windows.Forms.Label();
            this.titlePanelMiddle.SuspendLayout();
            this.SuspendLayout();
            // 
            // titlePanelMiddle
            // 
            this.titlePanelMiddle.Controls.Add(this.m_busyIndicator);
            this.titlePanelMiddle.Controls.Add(this.m_backLabel);
            this.titlePanelMiddle.Controls.Add(this.m_pathPanel);
            this.titlePanelMiddle.Controls.SetChildIndex(this.m_pathPanel, 0);
            // 
            // windowText
            // 
            this.windowText.AutoSize = true;
            this.windowText.Padding = new System.Windows.Forms.Padding(0, 17, 0, 0);
            // 
            // m_pathPanel
            // 
            this.m_pathPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_pathPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_pathPanel.Padding = new System.Windows.Forms.Padding(6, 19, 0, 0);
            this.m_pathPanel.WrapContents = false;
            // 
            // m_busyIndicator
            // 
            this.m_busyIndicator.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_busyIndicator.Size = new System.Drawing.Size(32, 56);
            this.m_busyIndicator.Visible = false;
            // 
            // m_backLabel
            // 
            this.m_backLabel.AutoSize = true;
            this.m_backLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_backLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_backLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.m_backLabel.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_backLabel.Padding = new System.Windows.Forms.Padding(0, 17, 0, 0);
            this.m_backLabel.Click += new System.EventHandler(this.OnClickBack);
            // 
            // BrowseWindow
            // 
            this.Name = "BrowseWindow";
            this.titlePanelMiddle.ResumeLayout(false);
            this.titlePanelMiddle.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        #region public interface
        /// <summary>
        /// Empties the pane and brings it to the front; every listing starts here.
        /// </summary>
        public override void ShowOnTop()
        {
            removeAll();
            base.ShowOnTop();
        }

        /// <summary>
        /// Starts or stops the busy animation in the title bar.
        /// </summary>
        public void SetBusy(bool busy)
        {
            m_busyIndicator.Animate(busy);
        }

        /// <summary>
        /// Removes the path from the title bar.
        /// </summary>
        public void ResetTitle()
        {
            while (m_pathPanel.Controls.Count > 0)
            {
                m_pathPanel.Controls[0].Dispose();
            }
        }

        /// <summary>
        /// Sets what Back opens; null closes the pane.
        /// </summary>
        public void SetBackTarget(object target)
        {
            m_backTarget = target;
        }

        /// <summary>
        /// Appends a clickable part to the path; a click raises EventClickTitleNavi with handle.
        /// </summary>
        public void AddToTitle(string text, object handle)
        {
            string separator = m_pathPanel.Controls.Count > 0 ? "> " : "";
            LinkLabel part = new LinkLabel();
            part.AutoSize = true;
            part.BackColor = Color.Transparent;
            part.Font = new Font("Nokia Sans", 9.75F, FontStyle.Bold);
            part.LinkBehavior = LinkBehavior.HoverUnderline;
            part.LinkColor = SkinGetter.GetColor("COLOR6000");
            part.Margin = new Padding(0);
            part.Text = separator + text;
            part.LinkArea = new LinkArea(separator.Length, text.Length);
            part.Tag = handle;
            part.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnClickPathPart);
            m_pathPanel.Controls.Add(part);
        }

        /// <summary>
        /// Adds a line for node, striped like the catalogue pane.
        /// </summary>
        public BrowseItem addLine(string title, object node)
        {
            BrowseItem item = new BrowseItem(title, node);
            item.BackColor = mainPanel.Controls.Count % 2 == 0 ? Color.FromArgb(235, 235, 235) : Color.FromArgb(255, 255, 255);
            addControl(item);
            return item;
        }

        /// <summary>
        /// Frame art plus the Back link colour.
        /// </summary>
        public override void SkinnifyMe()
        {
            base.SkinnifyMe();
            m_backLabel.ForeColor = SkinGetter.GetColor("COLOR6000");
        }
        #endregion

        #region private
        /// <summary>
        /// Raised after the click has finished: the listing it starts disposes the part.
        /// </summary>
        private void OnClickPathPart(object sender, LinkLabelLinkClickedEventArgs e)
        {
            object target = ((Control)sender).Tag;
            BeginInvoke(new MethodInvoker(() => Navigate(target)));
        }

        private void OnClickBack(object sender, EventArgs e)
        {
            Navigate(m_backTarget);
        }

        private void Navigate(object target)
        {
            if (EventClickTitleNavi != null)
            {
                EventClickTitleNavi(target, this);
            }
        }
        #endregion
    }
}
