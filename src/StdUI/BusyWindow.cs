using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Pane shown while the catalogue page waits: the message as title, an animation below.
    /// </summary>
    public class BusyWindow : SubWindow
    {
        #region members
        private BusyIndicator m_indicator;
        #endregion

        /// <summary>
        /// Builds the pane with the animation stopped.
        /// </summary>
        public BusyWindow()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.m_indicator = new Aldavo.StdUI.BusyIndicator();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.m_indicator);
            // 
            // m_indicator
            // 
            this.m_indicator.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.m_indicator.Location = new System.Drawing.Point(184, 106);
            this.m_indicator.Name = "m_indicator";
            this.m_indicator.Size = new System.Drawing.Size(32, 32);
            // 
            // BusyWindow
            // 
            this.Name = "BusyWindow";
            this.Size = new System.Drawing.Size(400, 300);
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Starts or stops the animation.
        /// </summary>
        public void Animate(bool busy)
        {
            m_indicator.Animate(busy);
        }
    }

    /// <summary>
    /// Busy animation drawn from the skin strip PNG9009: square frames side by side, as many as
    /// the strip is wide divided by its height, stepped every 100 ms while animating.
    /// </summary>
    internal class BusyIndicator : Control
    {
        #region members
        private Timer m_timer;
        private int m_frame;
        #endregion

        /// <summary>
        /// Transparent, double-buffered and stopped.
        /// </summary>
        public BusyIndicator()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
            m_timer = new Timer();
            m_timer.Interval = 100;
            m_timer.Tick += (sender, e) => { m_frame++; Invalidate(); };
        }

        /// <summary>
        /// Shows and runs the animation, or stops and hides it.
        /// </summary>
        public void Animate(bool busy)
        {
            m_timer.Enabled = busy;
            Visible = busy;
        }

        /// <summary>
        /// Draws the current frame stretched to the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap strip = SkinGetter.GetBitmap("PNG9009");
            if (strip != null)
            {
                int size = strip.Height;
                int frames = System.Math.Max(1, strip.Width / size);
                e.Graphics.DrawImage(strip, ClientRectangle, new Rectangle(m_frame % frames * size, 0, size, size), GraphicsUnit.Pixel);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Stops the timer with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
