using System;
using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI.UI.Dialogs
{
    /// <summary>
    /// Lets the user pick the phone to delete. The names are added in the order of the main
    /// window's phone list, so the selected index is the phone's index there. The deletion
    /// itself (with its own confirmation) is PhoneHandler's.
    /// </summary>
    public class DeletePhone : Form
    {
        #region Variables

        private System.ComponentModel.IContainer components = null;
        private Label myPromptLabel;
        private ComboBox myPhoneCombo;
        private AldavoButton myOKButton;
        private AldavoButton myCancelButton;

        #endregion // Variables

        #region Constructor

        /// <summary>
        /// Builds an empty dialog; fill it with AddPhone.
        /// </summary>
        public DeletePhone()
        {
            InitializeComponent();
            Icon = MainForm.mainForm.Icon;
            Text = MainForm.mainForm.Text;
            myPromptLabel.Text = Singletons.LangObj.GetString("Dialog.DeleteDevice.Text");
            myOKButton.Text = Singletons.LangObj.GetString("Global.Button.Ok");
            myCancelButton.Text = Singletons.LangObj.GetString("Global.Button.Cancel");
            BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            // Only OnClose undoes this; a dialog that is built but never shown and closed leaves
            // the main window dimmed.
            MainForm.mainForm.DimUI(true);
        }

        #endregion // Constructor

        #region Functions

        /// <summary>
        /// Adds a phone name to the end of the list; the first one added is selected and enables OK.
        /// </summary>
        public void AddPhone(string name)
        {
            myPhoneCombo.Items.Add(name);
            // This is true only on the first call, since the user cannot clear a DropDownList
            // selection. OK starts disabled, so a dialog with no phones can only be cancelled.
            if (myPhoneCombo.SelectedIndex < 0)
            {
                myPhoneCombo.SelectedIndex = 0;
                myOKButton.Enabled = true;
            }
        }

        /// <summary>
        /// Index of the chosen phone in the order the names were added; -1 when there is none.
        /// </summary>
        public int GetSelectedIndex()
        {
            // Cancel leaves the selection in place, so check DialogResult before using this.
            return myPhoneCombo.SelectedIndex;
        }

        #endregion // Functions

        #region Event handlers

        private void OnClose(object sender, FormClosedEventArgs e)
        {
            MainForm.mainForm.DimUI(false);
        }

        #endregion // Event handlers

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so only base.Dispose does any
            // work.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.myPromptLabel = new System.Windows.Forms.Label();
            this.myPhoneCombo = new System.Windows.Forms.ComboBox();
            this.myOKButton = new AldavoButton();
            this.myCancelButton = new AldavoButton();
            this.SuspendLayout();
            // 
            // myPromptLabel
            // 
            this.myPromptLabel.BackColor = System.Drawing.Color.Transparent;
            this.myPromptLabel.Location = new System.Drawing.Point(12, 12);
            this.myPromptLabel.Name = "myPromptLabel";
            this.myPromptLabel.Size = new System.Drawing.Size(300, 32);
            this.myPromptLabel.TabIndex = 3;
            this.myPromptLabel.Text = "Phone";
            // 
            // myPhoneCombo
            // 
            this.myPhoneCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.myPhoneCombo.Location = new System.Drawing.Point(15, 48);
            this.myPhoneCombo.Name = "myPhoneCombo";
            this.myPhoneCombo.Size = new System.Drawing.Size(297, 21);
            this.myPhoneCombo.TabIndex = 0;
            // 
            // myOKButton
            // 
            this.myOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myOKButton.AutoSize = true;
            this.myOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.myOKButton.Enabled = false;
            this.myOKButton.Location = new System.Drawing.Point(126, 80);
            this.myOKButton.Name = "myOKButton";
            this.myOKButton.Size = new System.Drawing.Size(90, 24);
            this.myOKButton.TabIndex = 1;
            // 
            // myCancelButton
            // 
            this.myCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myCancelButton.AutoSize = true;
            this.myCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.myCancelButton.Location = new System.Drawing.Point(222, 80);
            this.myCancelButton.Name = "myCancelButton";
            this.myCancelButton.Size = new System.Drawing.Size(90, 24);
            this.myCancelButton.TabIndex = 2;
            // 
            // DeletePhone
            // 
            this.AcceptButton = this.myOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.myCancelButton;
            this.ClientSize = new System.Drawing.Size(324, 116);
            this.Controls.Add(this.myPromptLabel);
            this.Controls.Add(this.myPhoneCombo);
            this.Controls.Add(this.myOKButton);
            this.Controls.Add(this.myCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeletePhone";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DeletePhone";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer
    }
}
