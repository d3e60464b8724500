using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;
using Aldavo.StdUI.Utils;

namespace Aldavo.StdUI.UI.GenericControls
{
    #region Dialog box

    /// <summary>
    /// One fixed-size form holds a header, an icon, a message and accept/cancel buttons. The static
    /// Show* methods set it up and show it modally. Building it dims the main form, and closing it
    /// restores it.
    /// </summary>
    public class BaseDialog : Form , ISkinImplementer
    {
        #region Variables

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The designer gives these buttons DialogResult OK and Cancel, and ShowDialog returns that
        /// value. Closing with the close box returns Cancel.
        /// </summary>
        private AldavoButton MyAcceptButton;
        private AldavoButton MyCancelButton;
        private Label MyHeaderLabel;
        private System.Windows.Forms.PictureBox MyPictureBox;
        private System.Windows.Forms.Label MyMessageArea;

        public MainForm m_parent;
        
        #endregion // Variables

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing && MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners -= SkinnifyMe;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.MyHeaderLabel = new System.Windows.Forms.Label();
            this.MyPictureBox = new System.Windows.Forms.PictureBox();
            this.MyMessageArea = new System.Windows.Forms.Label();
            this.MyCancelButton = new AldavoButton();
            this.MyAcceptButton = new AldavoButton();
            ((System.ComponentModel.ISupportInitialize)(this.MyPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // MyHeaderLabel
            // 
            this.MyHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.MyHeaderLabel.Location = new System.Drawing.Point(8, 8);
            this.MyHeaderLabel.MaximumSize = new System.Drawing.Size(500, 50);
            this.MyHeaderLabel.Name = "MyHeaderLabel";
            this.MyHeaderLabel.Size = new System.Drawing.Size(315, 50);
            this.MyHeaderLabel.TabIndex = 2;
            this.MyHeaderLabel.Text = "Header";
            // 
            // MyPictureBox
            // 
            this.MyPictureBox.BackColor = System.Drawing.Color.Transparent;
            this.MyPictureBox.Location = new System.Drawing.Point(8, 44);
            this.MyPictureBox.Name = "MyPictureBox";
            this.MyPictureBox.Size = new System.Drawing.Size(52, 52);
            this.MyPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.MyPictureBox.TabIndex = 4;
            this.MyPictureBox.TabStop = false;
            // 
            // MyMessageArea
            // 
            this.MyMessageArea.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.MyMessageArea.BackColor = System.Drawing.Color.Transparent;
            this.MyMessageArea.Location = new System.Drawing.Point(80, 37);
            this.MyMessageArea.Name = "MyMessageArea";
            this.MyMessageArea.Size = new System.Drawing.Size(236, 22);
            this.MyMessageArea.TabIndex = 5;
            this.MyMessageArea.Text = "message";
            this.MyMessageArea.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MyCancelButton
            // 
            this.MyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.MyCancelButton.AutoSize = true;
            this.MyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.MyCancelButton.Location = new System.Drawing.Point(199, 72);
            this.MyCancelButton.Name = "MyCancelButton";
            this.MyCancelButton.Size = new System.Drawing.Size(120, 24);
            this.MyCancelButton.TabIndex = 1;
            // 
            // MyAcceptButton
            // 
            this.MyAcceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.MyAcceptButton.AutoSize = true;
            this.MyAcceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.MyAcceptButton.Location = new System.Drawing.Point(73, 72);
            this.MyAcceptButton.Name = "MyAcceptButton";
            this.MyAcceptButton.Size = new System.Drawing.Size(120, 24);
            this.MyAcceptButton.TabIndex = 0;
            // 
            // BaseDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 102);
            this.Controls.Add(this.MyMessageArea);
            this.Controls.Add(this.MyPictureBox);
            this.Controls.Add(this.MyHeaderLabel);
            this.Controls.Add(this.MyCancelButton);
            this.Controls.Add(this.MyAcceptButton);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(336, 136);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(336, 136);
            this.Name = "BaseDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BaseDialog";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            ((System.ComponentModel.ISupportInitialize)(this.MyPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer

        #region Functions

        /// <summary>
        /// Returns the result of a message dialog with a single close button.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="message">Message shown in the dialog.</param>
        /// <returns>DialogResult of the dialog</returns>
        public static DialogResult ShowMessageDialog(MainForm mainForm, String title, String message)
        {
            // The constructor takes title, header, message in that order. The text therefore lands
            // in the header label, and the message area stays empty.
            BaseDialog messageDialog = new BaseDialog( mainForm, title, message, "" );

            messageDialog.MyAcceptButton.Text = Singletons.LangObj.GetString("Global.Button.Close");
            messageDialog.MyAcceptButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            messageDialog.MyAcceptButton.Width = 100;
            // This centres the button on the form. The form is fixed at 336 wide, so 336 / 2 - 100
            // / 2 = 118.
            messageDialog.MyAcceptButton.Location = new Point(messageDialog.Width / 2 - messageDialog.MyAcceptButton.Width / 2, messageDialog.MyAcceptButton.Location.Y);
            // Only the accept button remains, and the form has no CancelButton, so Escape does not
            // close the dialog.
            messageDialog.Controls.Remove(messageDialog.MyCancelButton);
            using (messageDialog)
            {
                return messageDialog.ShowDialog();
            }
        } // ShowMessageDialog
        
        /// <summary>
        /// Returns the result of a confirmation dialog with accept and decline buttons.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="message">Message shown in the dialog.</param>
        /// <param name="header">Header shown in the dialog.</param>
        /// <param name="acceptText">Text of the accept button, default text if empty.</param>
        /// <param name="cancelText">Text of the cancel button, default text if empty.</param>
        /// <returns>DialogResult.OK or DialogResult.Cancel</returns>
        public static DialogResult ShowConfirmationDialog(MainForm mainForm, String title, String message, String header, String acceptText, String cancelText)
        {
            BaseDialog confirmationDialog = new BaseDialog( mainForm, title, header, message );

            // An empty string selects the localized default. A null acceptText or cancelText
            // throws NullReferenceException.
            confirmationDialog.MyAcceptButton.Text = acceptText.Equals(string.Empty) ? Singletons.LangObj.GetString("Disclaimer.Button.Accept") : acceptText;
            confirmationDialog.MyAcceptButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            confirmationDialog.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            confirmationDialog.MyCancelButton.Text = cancelText.Equals(string.Empty) ? Singletons.LangObj.GetString("Disclaimer.Button.Decline") : cancelText;
            confirmationDialog.MyCancelButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            using (confirmationDialog)
            {
                return confirmationDialog.ShowDialog();
            }
        }

        /// <summary>
        /// Returns the result of a confirmation dialog with Yes and No options.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="message">Message shown in the dialog.</param>
        /// <param name="header">Header shown in the dialog.</param>
        /// <param name="acceptText">Text of the yes button, default text if empty.</param>
        /// <param name="cancelText">Text of the no button, default text if empty.</param>
        /// <returns>DialogResult.OK or DialogResult.Cancel</returns>
        public static DialogResult ShowYesNoDialog(MainForm mainForm, String title, String message, String header, String acceptText, String cancelText)
        {
            BaseDialog confirmationDialog = new BaseDialog( mainForm, title, header, message );

            confirmationDialog.MyAcceptButton.Text = acceptText.Equals(string.Empty) ? Singletons.LangObj.GetString("Global.Button.Yes") : acceptText;
            confirmationDialog.MyAcceptButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            confirmationDialog.MyAcceptButton.Width = 80;
            // Example: accept moves from 73 to 143 and is 80 wide, ending at 223. Cancel moves
            // from 199 to 239, which leaves a 16 pixel gap.
            confirmationDialog.MyAcceptButton.Location = new Point(confirmationDialog.MyAcceptButton.Location.X + 70, confirmationDialog.MyAcceptButton.Location.Y);
            confirmationDialog.MyCancelButton.Text = cancelText.Equals(string.Empty) ? Singletons.LangObj.GetString("Global.Button.No") : cancelText;
            confirmationDialog.MyCancelButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            confirmationDialog.MyCancelButton.Width = 80;
            confirmationDialog.MyCancelButton.Location = new Point(confirmationDialog.MyCancelButton.Location.X + 40, confirmationDialog.MyCancelButton.Location.Y);
            using (confirmationDialog)
            {
                return confirmationDialog.ShowDialog();
            }
        } // ShowYesNoDialog

        /// <summary>
        /// Returns the result of an error dialog with a single close button.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="message">Language key of the message.</param>
        /// <param name="header">Language key of the header.</param>
        /// <returns>DialogResult of the dialog</returns>
        public static DialogResult ShowErrorDialog(MainForm mainForm, String message, String header)
        {
            // message and header are language keys, not text. A missing key becomes an empty
            // string.
            string headerText = Singletons.LangObj.GetString(header) ?? "";
            string messageText = Singletons.LangObj.GetString(message) ?? "";
            BaseDialog errorDialog = new BaseDialog( mainForm, "Nokia Download!", headerText, messageText );

            errorDialog.MyAcceptButton.Text = Singletons.LangObj.GetString("Global.Button.Close");
            errorDialog.MyAcceptButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            // Width is not set here, so the designer width of 120 gives 336 / 2 - 60 = 108, unless
            // AutoSize has changed the width after Text was set.
            errorDialog.MyAcceptButton.Location = new Point(errorDialog.Width / 2 - errorDialog.MyAcceptButton.Width / 2, errorDialog.MyAcceptButton.Location.Y);
            errorDialog.Controls.Remove(errorDialog.MyCancelButton);
            using (errorDialog)
            {
                return errorDialog.ShowDialog();
            }
        } // ShowErrorDialog

        /// <summary>
        /// Returns the result of a disclaimer dialog showing the icon of the given entity.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="entity">Entity whose icon is shown.</param>
        /// <param name="catalog">Catalog of the entity.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="header">Header shown in the dialog.</param>
        /// <param name="message">Message shown in the dialog.</param>
        /// <returns>DialogResult.OK or DialogResult.Cancel</returns>
        public static DialogResult ShowDisclaimerDialog(MainForm mainForm, Aldavo.Common.DataTypes.Preminet20.DataEntity entity, Aldavo.Common.DataTypes.Preminet20.Catalog20 catalog, String title, String header, String message)
        {
            BaseDialog disclaimerDialog = new BaseDialog( mainForm, title, header, message );

            string iconName = entity.Name;
            // The icon is either returned now or delivered later through the SetIcon callback.
            // Both paths end in SetIcon.
            Bitmap icon = Singletons.ControllerObj.IconManager.ResolveIcon(entity, catalog, ref iconName, new IconManager.IconSetter(disclaimerDialog.SetIcon));
            if (icon != null)
            {
                disclaimerDialog.SetIcon(icon);
            }

            disclaimerDialog.MyAcceptButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Accept");
            disclaimerDialog.MyAcceptButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            disclaimerDialog.MyCancelButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Decline");
            disclaimerDialog.MyCancelButton.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            using (disclaimerDialog)
            {
                return disclaimerDialog.ShowDialog();
            }
        } // ShowDisclaimerDialog
        #endregion

        #region Constructor

        /// <summary>
        /// BaseDialog Constructor. Creates new BaseDialog with given message and header.
        /// </summary>
        /// <param name="mainForm">Parent main form.</param>
        /// <param name="title">Title of the dialog.</param>
        /// <param name="header">Header shown in the dialog.</param>
        /// <param name="message">Message shown in the dialog.</param>
        protected BaseDialog(MainForm mainForm, String title, String header, String message)
        {
            InitializeComponent();
            // A null or empty title falls back to the default caption.
            this.Text = ( title == string.Empty || title == null ? "Nokia Download!" : title );
            this.m_parent = mainForm;
            // mainForm must not be null, because its Icon is read here, before the check below.
            this.Icon = m_parent.Icon;
            this.StartPosition = FormStartPosition.CenterParent;

            this.MyHeaderLabel.Text = header;
            this.MyHeaderLabel.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            this.MyMessageArea.Text = message;
            this.MyMessageArea.Font = new Font("Nokia Sans", 8.25f, FontStyle.Regular);
            // The dialog is skinned once, here. The constructor does not call
            // AddMeToSkinningListener, so later skin changes do not reach it.
            this.SkinnifyMe();
            if (m_parent != null && !m_parent.IsDisposed)
            {
                // Only OnClose undoes the dimming. A dialog that is constructed must also be shown
                // and closed, or the main form stays dimmed.
                m_parent.DimUI(true);
            }
        }
        #endregion // Constructor

        #region ISkinImplementer Members
        /// <summary>
        /// The bitmap goes to BackgroundImage, not Image, so the AutoSize size mode does not resize
        /// the box to fit the bitmap.
        /// </summary>
        public void SetIcon(Bitmap bitmap)
        {
            MyPictureBox.BackgroundImage = bitmap;
        }

        public void AddMeToSkinningListener()
        {
            if (Singletons.MainFormObj != null)
            {
                MainForm.mainForm.SkinningListeners += SkinnifyMe;
            }
        }

        /// <summary>
        /// Virtual, so derived dialogs can replace the background.
        /// </summary>
        public virtual void SkinnifyMe()
        {
            this.BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            this.BackgroundImageLayout = ImageLayout.Stretch;
        }

        #endregion

        #region Event handlers

        private void OnClose(object sender, FormClosedEventArgs e)
        {
            // This pairs with DimUI(true) in the constructor and runs for every way the form
            // closes.
            m_parent.DimUI(false);
        }

        #endregion // Event handlers
    }

    #endregion // BaseDialog
}
