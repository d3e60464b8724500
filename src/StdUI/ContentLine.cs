using System.Drawing;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Base of the catalogue and browse lines: the content icon with a "new" badge and a badge
    /// for PC or phone content at its right corners. Subclass designers place the three boxes.
    /// </summary>
    public class ContentLine : Control
    {
        #region members
        /// <summary>The content icon.</summary>
        protected PictureBox m_iconBox;
        /// <summary>"New" badge at the icon's top right corner.</summary>
        protected PictureBox m_newBadge;
        /// <summary>PC or phone badge at the icon's bottom right corner.</summary>
        protected PictureBox m_kindBadge;
        #endregion

        /// <summary>
        /// Makes the three boxes, badges hidden, badges in front of the icon. Layout waits for
        /// the subclass, whose OnLayout may use its own controls.
        /// </summary>
        public ContentLine()
        {
            SuspendLayout();
            m_newBadge = new PictureBox();
            m_newBadge.Size = new Size(16, 16);
            m_newBadge.Visible = false;
            m_kindBadge = new PictureBox();
            m_kindBadge.Size = new Size(16, 16);
            m_kindBadge.Visible = false;
            m_iconBox = new PictureBox();
            m_iconBox.Cursor = Cursors.Hand;
            m_iconBox.SizeMode = PictureBoxSizeMode.Zoom;
            Controls.Add(m_newBadge);
            Controls.Add(m_kindBadge);
            Controls.Add(m_iconBox);
            ResumeLayout(false);
        }

        #region public interface
        /// <summary>Sets the content icon.</summary>
        public void SetIcon(Bitmap icon)
        {
            m_iconBox.Image = icon;
        }

        /// <summary>Shows or hides the "new" badge.</summary>
        public void SetNewIndicator(bool isNew)
        {
            m_newBadge.Image = SkinGetter.GetBitmap("PNG9005");
            m_newBadge.Visible = isNew;
        }

        /// <summary>Marks the content as meant for the PC.</summary>
        public void SetPCContentIcon()
        {
            SetKindBadge("PNG9006");
        }

        /// <summary>Marks the content as meant for the phone.</summary>
        public void SetMobileContentIcon()
        {
            SetKindBadge("PNG9007");
        }
        #endregion

        private void SetKindBadge(string id)
        {
            m_kindBadge.Image = SkinGetter.GetBitmap(id);
            m_kindBadge.Visible = true;
        }
    }
}
