using System;
using System.Windows.Forms;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Flat push button drawn with the skin's button art: normal, hover and dimmed. The text
    /// colour is left to the user of the button.
    /// </summary>
    public class AldavoButton : Button, ISkinImplementer
    {
        #region members
        private bool m_hover;
        #endregion

        /// <summary>
        /// Makes a flat, transparent button and takes the current skin.
        /// </summary>
        public AldavoButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            BackColor = System.Drawing.Color.Transparent;
            BackgroundImageLayout = ImageLayout.Stretch;
            UseVisualStyleBackColor = false;
            AddMeToSkinningListener();
        }

        #region public interface
        /// <summary>
        /// Sets the button text.
        /// </summary>
        public void SetText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Shows or hides the button.
        /// </summary>
        public void SetVisible(bool visible)
        {
            Visible = visible;
        }

        /// <summary>
        /// A dimmed button is disabled and drawn with the dimmed art.
        /// </summary>
        public void SetDimmed(bool dimmed)
        {
            Enabled = !dimmed;
        }

        /// <summary>
        /// Picks the art for the current state from the skin.
        /// </summary>
        public void SkinnifyMe()
        {
            BackgroundImage = SkinGetter.GetBitmap(!Enabled ? "PNG9004" : m_hover ? "PNG9003" : "PNG9002");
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
        /// <summary>Dimmed art follows Enabled.</summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            SkinnifyMe();
            base.OnEnabledChanged(e);
        }

        /// <summary>Hover art on.</summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            m_hover = true;
            SkinnifyMe();
            base.OnMouseEnter(e);
        }

        /// <summary>Hover art off.</summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            m_hover = false;
            SkinnifyMe();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Stops skin changes reaching a disposed button.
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
