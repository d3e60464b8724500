using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Vertical bar of the used phone memory: the skin's track colour filled from the bottom
    /// with the fill colour up to the percentage, with a tool tip for the figures.
    /// </summary>
    public class PhoneMemoryBar : Control, ISkinImplementer
    {
        #region members
        private ToolTip m_toolTip;
        private int m_percent;
        private Color m_trackColor;
        private Color m_fillColor;
        #endregion

        /// <summary>
        /// Empty bar in the current skin's colours.
        /// </summary>
        public PhoneMemoryBar()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            m_toolTip = new ToolTip();
            Size = new Size(10, 100);
            AddMeToSkinningListener();
        }

        #region public interface
        /// <summary>
        /// Sets the used share, 0 to 100.
        /// </summary>
        public void SetPercent(int percent)
        {
            m_percent = percent;
            Invalidate();
        }

        /// <summary>
        /// Sets the text shown when the mouse rests on the bar.
        /// </summary>
        public void SetToolTip(string text)
        {
            m_toolTip.SetToolTip(this, text);
        }

        /// <summary>
        /// Takes the track and fill colours from the skin.
        /// </summary>
        public void SkinnifyMe()
        {
            m_trackColor = SkinGetter.GetColor("COLOR2001");
            m_fillColor = SkinGetter.GetColor("COLOR2002");
            Invalidate();
        }

        /// <summary>
        /// Subscribes to the main window's skin changes and takes the current skin; nothing
        /// happens when the main window does not exist yet.
        /// </summary>
        public void AddMeToSkinningListener()
        {
            if (MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners += this.SkinnifyMe;
                SkinnifyMe();
            }
        }
        #endregion

        #region overrides
        /// <summary>
        /// Track over the whole bar, fill over the bottom share.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int filled = ClientSize.Height * m_percent / 100;
            using (SolidBrush track = new SolidBrush(m_trackColor), fill = new SolidBrush(m_fillColor))
            {
                e.Graphics.FillRectangle(track, 0, 0, ClientSize.Width, ClientSize.Height - filled);
                e.Graphics.FillRectangle(fill, 0, ClientSize.Height - filled, ClientSize.Width, filled);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Releases the tool tip and leaves the skin listeners.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_toolTip.Dispose();
                if (MainForm.mainForm != null)
                {
                    MainForm.mainForm.SkinningListeners -= this.SkinnifyMe;
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
