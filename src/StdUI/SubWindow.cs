using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Base of the panes of the main window: a skinned title bar (begin, middle and end panels,
    /// the title text inside the middle one) over a background panel that holds the pane's
    /// content panel. The title bar height is the height of titlePanelBegin, so a subclass
    /// designer that makes it taller also moves the content down.
    /// </summary>
    public class SubWindow : UserControl, ISkinImplementer
    {
        #region members
        /// <summary>Holds the pane's own controls; scrolls by default.</summary>
        protected Panel mainPanel;
        /// <summary>Left part of the title bar.</summary>
        protected Panel titlePanelBegin;
        /// <summary>Stretched middle part of the title bar; holds windowText.</summary>
        protected Panel titlePanelMiddle;
        /// <summary>Right part of the title bar.</summary>
        protected Panel titlePanelEnd;
        /// <summary>Background under the title bar; mainPanel fills it.</summary>
        protected Panel bgPanel;
        /// <summary>The title text, docked left in titlePanelMiddle.</summary>
        protected Label windowText;
        #endregion

        /// <summary>
        /// Builds the frame and subscribes to skin changes. SkinnifyMe is not called here:
        /// overrides use fields their own constructors have not made yet.
        /// </summary>
        public SubWindow()
        {
            InitializeComponent();
            AddMeToSkinningListener();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.titlePanelBegin = new System.Windows.Forms.Panel();
            this.titlePanelMiddle = new System.Windows.Forms.Panel();
            this.titlePanelEnd = new System.Windows.Forms.Panel();
            this.windowText = new System.Windows.Forms.Label();
            this.bgPanel = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.titlePanelMiddle.SuspendLayout();
            this.bgPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // titlePanelBegin
            // 
            this.titlePanelBegin.BackColor = System.Drawing.Color.Transparent;
            this.titlePanelBegin.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.titlePanelBegin.Location = new System.Drawing.Point(0, 0);
            this.titlePanelBegin.Margin = new System.Windows.Forms.Padding(0);
            this.titlePanelBegin.Name = "titlePanelBegin";
            this.titlePanelBegin.Size = new System.Drawing.Size(44, 56);
            // 
            // titlePanelMiddle
            // 
            this.titlePanelMiddle.BackColor = System.Drawing.Color.Transparent;
            this.titlePanelMiddle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.titlePanelMiddle.Controls.Add(this.windowText);
            this.titlePanelMiddle.Location = new System.Drawing.Point(44, 0);
            this.titlePanelMiddle.Margin = new System.Windows.Forms.Padding(0);
            this.titlePanelMiddle.Name = "titlePanelMiddle";
            this.titlePanelMiddle.Size = new System.Drawing.Size(312, 56);
            // 
            // titlePanelEnd
            // 
            this.titlePanelEnd.BackColor = System.Drawing.Color.Transparent;
            this.titlePanelEnd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.titlePanelEnd.Location = new System.Drawing.Point(356, 0);
            this.titlePanelEnd.Margin = new System.Windows.Forms.Padding(0);
            this.titlePanelEnd.Name = "titlePanelEnd";
            this.titlePanelEnd.Size = new System.Drawing.Size(44, 56);
            // 
            // windowText
            // 
            this.windowText.AutoEllipsis = true;
            this.windowText.BackColor = System.Drawing.Color.Transparent;
            this.windowText.Dock = System.Windows.Forms.DockStyle.Left;
            this.windowText.Font = new System.Drawing.Font("Nokia Sans", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.windowText.Name = "windowText";
            this.windowText.Size = new System.Drawing.Size(300, 56);
            this.windowText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bgPanel
            // 
            this.bgPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.bgPanel.Controls.Add(this.mainPanel);
            this.bgPanel.Location = new System.Drawing.Point(0, 56);
            this.bgPanel.Margin = new System.Windows.Forms.Padding(0);
            this.bgPanel.Name = "bgPanel";
            this.bgPanel.Size = new System.Drawing.Size(400, 244);
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.BackColor = System.Drawing.Color.Transparent;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(400, 244);
            // 
            // SubWindow
            // 
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            this.Controls.Add(this.bgPanel);
            this.Controls.Add(this.titlePanelMiddle);
            this.Controls.Add(this.titlePanelBegin);
            this.Controls.Add(this.titlePanelEnd);
            this.Name = "SubWindow";
            this.Size = new System.Drawing.Size(400, 300);
            this.titlePanelMiddle.ResumeLayout(false);
            this.bgPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region public interface
        /// <summary>
        /// The text shown in the title bar.
        /// </summary>
        public string WindowTitle
        {
            get { return windowText.Text; }
            set { windowText.Text = value; }
        }

        /// <summary>
        /// Brings this pane to the front through MainForm.ShowMe, which hides the other panes
        /// of the catalogue page except the catalogue list.
        /// </summary>
        public virtual void ShowOnTop()
        {
            MainForm.mainForm.ShowMe(this);
        }

        /// <summary>
        /// Hides this pane through MainForm.HideMe, which brings back the mini browser and the
        /// favourites when the browse pane goes.
        /// </summary>
        public void HideWindow()
        {
            MainForm.mainForm.HideMe(this);
        }

        /// <summary>
        /// Switches between the normal title bar and a low one with a smaller title font.
        /// </summary>
        public void SetSmallTitleBar(bool small)
        {
            int height = small ? 32 : 56;
            titlePanelBegin.Height = height;
            titlePanelMiddle.Height = height;
            titlePanelEnd.Height = height;
            windowText.Font = new Font("Nokia Sans", small ? 9.75F : 12F, FontStyle.Bold);
            PerformLayout();
        }

        /// <summary>
        /// Removes and disposes every control of the content panel.
        /// </summary>
        public void removeAll()
        {
            // Disposing a control takes it out of its parent's collection.
            while (mainPanel.Controls.Count > 0)
            {
                mainPanel.Controls[0].Dispose();
            }
        }

        /// <summary>
        /// Adds a line to the content panel, docked below the lines added before.
        /// </summary>
        public void addControl(Control control)
        {
            control.Dock = DockStyle.Top;
            mainPanel.Controls.Add(control);
            control.BringToFront();
        }

        /// <summary>
        /// Title bar art and the background gradient from the current skin.
        /// </summary>
        public virtual void SkinnifyMe()
        {
            titlePanelBegin.BackgroundImage = SkinGetter.GetBitmap("PNG4010");
            titlePanelMiddle.BackgroundImage = SkinGetter.GetBitmap("PNG4011");
            titlePanelEnd.BackgroundImage = SkinGetter.GetBitmap("PNG4012");
            bgPanel.BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
        }

        /// <summary>
        /// Subscribes SkinnifyMe to the main window's skin changes; nothing happens when the main
        /// window does not exist yet.
        /// </summary>
        public void AddMeToSkinningListener()
        {
            if (MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners += this.SkinnifyMe;
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Lays the frame out: title bar across the top at the height of titlePanelBegin, the
        /// middle part stretched between the ends, the background filling the rest.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            int width = ClientSize.Width;
            int height = titlePanelBegin.Height;
            titlePanelBegin.Location = Point.Empty;
            titlePanelMiddle.SetBounds(titlePanelBegin.Width, 0, width - titlePanelBegin.Width - titlePanelEnd.Width, height);
            titlePanelEnd.SetBounds(width - titlePanelEnd.Width, 0, titlePanelEnd.Width, height);
            bgPanel.SetBounds(0, height, width, ClientSize.Height - height);
            base.OnLayout(e);
        }

        /// <summary>
        /// Stops skin changes reaching a disposed pane.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners -= this.SkinnifyMe;
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
