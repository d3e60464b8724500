using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Common;
using Engine;
using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI
{
    /// <summary>
    /// Used to show details about purchasing contents
    /// </summary>
    /// <remarks>
    /// With the multistep process of purchasing contents we utilized this UI form to
    /// show information about what the user is purchasing in what step in the purchasing
    /// flow. This is also a place where we show to the user information about errors
    /// </remarks>
    public partial class PurchaseForm : SubWindow
    {
        #region Public members
        public MainForm.ClickEvent ClickBack;
        public MainForm.ClickEvent ClickAction;
        public MainForm.ClickEvent ClickCancel;
        #endregion Public members

        #region Private members
        private object m_Handle;
        private object m_BackHandle;
        private object m_CancelHandle;
        private bool m_AskNotToDisconnect;
        #endregion Private members

        #region Constructors and destructors
        public PurchaseForm()
        {
            InitializeComponent();
            if (Singletons.LangObj != null)
            {
                m_backButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Back"));
                m_cancelButton.SetText(Singletons.LangObj.GetString("Global.Button.Cancel"));
                m_actionButton.SetText(Singletons.LangObj.GetString("CatalogsPanel.Button.Next"));
            }
        }
        #endregion Constructors and destructors

        /// <summary>
        /// Asks from skin backgrounds image resources
        /// </summary>
        public override void SkinnifyMe()
        {
            base.SkinnifyMe();
            m_progressStart.BackgroundImage = SkinGetter.GetBitmap("PNG9044");
            m_progressBarBack.BackgroundImage = SkinGetter.GetBitmap("PNG9045");
            m_progressEnd.BackgroundImage = SkinGetter.GetBitmap("PNG9046");
            // Assigning the property to itself reruns SetAskNotToDisconnect, so the notice icon
            // and text are fetched from the newly loaded skin while the current mode is kept.
            AskNotToDisconnect = AskNotToDisconnect; // this adjusts images and text
        }

        /// <summary>
        /// Sets the progress of the purchase steps.
        /// </summary>
        /// <param name="step"></param>
        /// <param name="total"></param>
        public void SetStep(int step, int total)
        {
            // Step zero hides the whole step indicator and returns before the label text and
            // images are touched. Any other value, including a negative one, shows the indicator.
            if (step == 0)
            {
                m_stepLabel.Visible = false;
                m_progressBar.Visible = false;
                m_progressEnd.Visible = false;
                m_progressStart.Visible = false;
                m_progressBarBack.Visible = false;
                return;
            }
            else
            {
                m_stepLabel.Visible = true;
                m_progressBar.Visible = true;
                m_progressEnd.Visible = true;
                m_progressStart.Visible = true;
                m_progressBarBack.Visible = true;
            }
            // The "Purchase.Step" string receives step as argument 0 and total as argument 1.
            // Unlike the constructor and property setters, this line reads LangObj without a null
            // check.
            m_stepLabel.Text = String.Format(Singletons.LangObj.GetString("Purchase.Step"), step.ToString(), total.ToString());

            // The filled bar and the start cap images are set on every visible step rather than in
            // SkinnifyMe. SkinnifyMe puts the empty start cap back until the next step is set.
            m_progressBar.BackgroundImage = SkinGetter.GetBitmap("PNG9048");
            m_progressStart.BackgroundImage = SkinGetter.GetBitmap("PNG9047");
            // Width scales linearly with step/total against the backing track. With the 83-pixel
            // track, step 2 of 3 gives 2/3 × 83 = 55.33, truncated to 55. A total of zero is not
            // guarded: the double division yields infinity or NaN before the int cast.
            double progressLength = ((double)step / total) * m_progressBarBack.Size.Width;
            m_progressBar.Size = new Size((int)progressLength, m_progressBar.Size.Height);
            // The end cap gets the filled image only when the bar exactly matches the track, which
            // happens only when step equals total. The height is never changed, so only the width
            // decides. A smaller step puts the empty end cap back.
            if (m_progressBar.Size == m_progressBarBack.Size)
            {
                m_progressEnd.BackgroundImage = SkinGetter.GetBitmap("PNG9049");
            }
            else
            {
                m_progressEnd.BackgroundImage = SkinGetter.GetBitmap("PNG9046");
            }
        }

        /// <summary>
        /// Change the text down to warn the user on a connection disconnect
        /// </summary>
        /// <param name="warn">if true, warn the user against a connection disconnect</param>
        public void WarnNotConnected(bool warn)
        {
            if (warn)
            {
                m_AssureText.Text = Singletons.LangObj.GetString("ErrorMsg.Failed.DeviceNotConnected");
                m_AssureIcon.Image = SkinGetter.GetBitmap("PNG10012");
            }
            else
            {
                // Clearing the warning does not keep a state of its own. It restores whichever
                // notice the AskNotToDisconnect flag currently selects.
                AskNotToDisconnect = AskNotToDisconnect;
            }
        }

        /// <summary>
        /// Gets a value indicating if we want to remind the user to not disconnect
        /// while we are downloading something
        /// </summary>
        public bool AskNotToDisconnect { get { return m_AskNotToDisconnect; } set { m_AskNotToDisconnect = value; SetAskNotToDisconnect(m_AskNotToDisconnect);} }

        /// <summary>
        /// Switches the icon and text between the don't dc! reminder and the secure connection note.
        /// </summary>
        /// <param name="ask"></param>
        private void SetAskNotToDisconnect(bool ask)
        {
            // Without language strings the notice is left untouched. The flag is still stored by
            // the property, so a later self-assignment can apply it once strings are available.
            if (Singletons.LangObj == null) return;

            if (ask)
            {
                m_AssureText.Text = Singletons.LangObj.GetString("Purchase.DoNotDisconnect");
                m_AssureIcon.Image = SkinGetter.GetBitmap("PNG10003");
            }
            else
            {
                m_AssureText.Text = Singletons.LangObj.GetString("Purchase.SSLConnection");
                m_AssureIcon.Image = SkinGetter.GetBitmap("PNG10002");
            }
        }

        #region Public methods
        /// <summary>
        /// Add a control that is unique per step to our dynamic panel
        /// </summary>
        /// <param name="control"></param>
        /// <param name="handle"></param>
        public void AddToPanel(Control control, object handle)
        {
            // Each added control docks to the top, and BringToFront moves it to the front of the
            // docking order. With top docking this places later controls below earlier ones, so
            // controls stack in the order added.
            control.Dock = DockStyle.Top;
            // The handle travels in Tag so callers can find their step controls again through
            // PanelControls.
            control.Tag = handle;

            m_DynamicPanel.Controls.Add(control);
            control.BringToFront();
        }

        /// <summary>
        /// Clear all controls from the dynamic panel
        /// </summary>
        public void ClearPanel()
        {
            // Clear removes the controls from the panel but does not dispose them.
            m_DynamicPanel.Controls.Clear();
        }

        /// <summary>
        /// Exposes controls on the dynamic panel
        /// </summary>
        public Control.ControlCollection PanelControls
        {
            get
            {
                return m_DynamicPanel.Controls;
            }
        }

        /// <summary>
        /// Set an icon up on the upper left corner
        /// </summary>
        /// <param name="icon"></param>
        public void SetIcon(Bitmap icon)
        {
            m_IconBox.Image = icon;
        }

        /// <summary>
        /// Set a handle for the Next button
        /// </summary>
        /// <param name="handle"></param>
        public void SetHandle(object handle)
        {
            m_Handle = handle;
        }

        /// <summary>
        /// Set a handle for the Back button
        /// </summary>
        /// <param name="handle"></param>
        public void SetBackHandle(object handle)
        {
            m_BackHandle = handle;
        }

        /// <summary>
        /// Set a handle for the Cancel button
        /// </summary>
        /// <param name="handle"></param>
        public void SetCancelHandle(object handle)
        {
            m_CancelHandle = handle;
        }

        /// <summary>
        /// Makes the Back button visible or not
        /// </summary>
        /// <param name="visible"></param>
        /// <param name="dimmed"></param>
        public void SetBackButtonState(bool visible, bool dimmed)
        {
            m_backButton.SetVisible(visible);
            m_backButton.SetDimmed(dimmed);
        }

        /// <summary>
        /// Makes the Next button visible or not
        /// </summary>
        /// <param name="visible"></param>
        /// <param name="dimmed"></param>
        public void SetActionButtonState(bool visible, bool dimmed)
        {
            m_actionButton.SetVisible(visible);
            m_actionButton.SetDimmed(dimmed);
        }

        /// <summary>
        /// Makes the Cancel button visible or not
        /// </summary>
        /// <param name="visible"></param>
        /// <param name="dimmed"></param>
        public void SetCancelButtonState(bool visible, bool dimmed)
        {
            m_cancelButton.SetVisible(visible);
            m_cancelButton.SetDimmed(dimmed);
        }

        /// <summary>
        /// Set the text to the action button
        /// </summary>
        public string ActionButtonText { set { m_actionButton.SetText(value); } }

        /// <summary>
        /// Set the text to the cancel button
        /// </summary>
        public string CancelButtonText { set { m_cancelButton.SetText(value); } }

        /// <summary>
        /// Set the version text
        /// </summary>
        public string Version
        {
            get { return m_Version.Text; }
            set
            {
                // When there are no language strings, the prefix is dropped but the colon
                // separator stays. For example, "1.0" becomes ": 1.0".
                if (Singletons.LangObj != null)
                    m_Version.Text = Singletons.LangObj.GetString("About.Version") + ": " + value;
                else
                    m_Version.Text = ": " + value;
            }
        }

        /// <summary>
        /// Set the type text
        /// </summary>
        public string ContentType
        {
            get { return m_ContentType.Text; }
            set
            {
                // This follows the same rule as Version: without language strings only ": " plus
                // the value is shown.
                if (Singletons.LangObj != null)
                    m_ContentType.Text = Singletons.LangObj.GetString("Column.ContentType") + ": " + value;
                else
                    m_ContentType.Text = ": " + value;
            }
        }
        
        /// <summary>
        /// Set the Name of this item that we are handling
        /// </summary>
        public string Name { get { return m_NameLabel.Text; } set { m_NameLabel.Text = value; } }

        /// <summary>
        /// Set the price of this item that we are handling
        /// </summary>
        public string Price
        {
            get { return m_PriceLabel.Text; }
            set
            {
                m_PriceLabel.Text = value;
                // Every assignment creates a new Font object for the label, and the earlier one is
                // not disposed here.
                m_PriceLabel.Font = new System.Drawing.Font("Nokia Sans", 10, System.Drawing.FontStyle.Bold);
            }
        }

        #endregion Public methods

        #region Control events

        /// <summary>
        /// Relay clicking the back button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickBack(object sender, EventArgs e)
        {
            // Nothing happens when no listener is attached. Each button passes back its own
            // handle, set through SetHandle, SetBackHandle or SetCancelHandle, together with this
            // form.
            if (ClickBack == null) return;

            ClickBack(m_BackHandle, this);
        }

        /// <summary>
        /// Relay clicking the action (next) button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickAction(object sender, EventArgs e)
        {
            if (ClickAction == null) return;

            ClickAction(m_Handle, this);
        }

        /// <summary>
        /// Relay clicking the cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickCancel(object sender, EventArgs e)
        {
            if (ClickCancel == null) return;

            ClickCancel(m_CancelHandle, this);
        }

        #endregion Control events
    }
}
