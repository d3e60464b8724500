using System;
using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI.UI.Dialogs
{
    /// <summary>
    /// The service disclaimer shown on the first run. Accept returns DialogResult.OK; Decline or
    /// the close box returns Cancel, and the caller then ends the program. The catalogue
    /// disclaimer before a purchase is a different thing: the DisclaimerWindow pane.
    /// </summary>
    public class DisclaimerDialog : Form
    {
        #region Variables

        private System.ComponentModel.IContainer components = null;
        private Label myHeaderLabel;
        private TextBox myTextBox;
        private AldavoButton myAcceptButton;
        private AldavoButton myDeclineButton;

        #endregion // Variables

        #region Constructor

        /// <summary>
        /// Builds the dialog with the localized header, text and buttons, on the skin's dialog
        /// background, and dims the main window until it closes.
        /// </summary>
        public DisclaimerDialog()
        {
            InitializeComponent();
            // Icon, caption and dimming all come from MainForm.mainForm, so the main form must
            // exist before this dialog is built.
            Icon = MainForm.mainForm.Icon;
            Text = MainForm.mainForm.Text;
            myHeaderLabel.Text = Singletons.LangObj.GetString("Disclaimer.Header");
            myTextBox.Text = Singletons.LangObj.GetString("Disclaimer.Service.Text");
            myAcceptButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Accept");
            myDeclineButton.Text = Singletons.LangObj.GetString("Disclaimer.Button.Decline");
            BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
            // The dimming is undone only in OnClose, so every way of closing this form, including
            // the close box, brings the main window back.
            MainForm.mainForm.DimUI(true);
        }

        #endregion // Constructor

        #region Event handlers

        /// <summary>
        /// FormClosed fires once for every close reason, whether Accept, Decline, Escape or the
        /// close box.
        /// </summary>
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.myHeaderLabel = new System.Windows.Forms.Label();
            this.myTextBox = new System.Windows.Forms.TextBox();
            this.myAcceptButton = new AldavoButton();
            this.myDeclineButton = new AldavoButton();
            this.SuspendLayout();
            // 
            // myHeaderLabel
            // 
            this.myHeaderLabel.AutoSize = true;
            this.myHeaderLabel.BackColor = System.Drawing.Color.Transparent;
            this.myHeaderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.myHeaderLabel.Location = new System.Drawing.Point(12, 12);
            this.myHeaderLabel.Name = "myHeaderLabel";
            this.myHeaderLabel.Size = new System.Drawing.Size(90, 20);
            this.myHeaderLabel.TabIndex = 3;
            this.myHeaderLabel.Text = "Disclaimer";
            // 
            // myTextBox
            // 
            this.myTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.myTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.myTextBox.Location = new System.Drawing.Point(15, 44);
            this.myTextBox.Multiline = true;
            this.myTextBox.Name = "myTextBox";
            this.myTextBox.ReadOnly = true;
            this.myTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.myTextBox.Size = new System.Drawing.Size(410, 200);
            this.myTextBox.TabIndex = 2;
            this.myTextBox.TabStop = false;
            // 
            // myAcceptButton
            // 
            this.myAcceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myAcceptButton.AutoSize = true;
            this.myAcceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.myAcceptButton.Location = new System.Drawing.Point(239, 256);
            this.myAcceptButton.Name = "myAcceptButton";
            this.myAcceptButton.Size = new System.Drawing.Size(90, 24);
            this.myAcceptButton.TabIndex = 0;
            // 
            // myDeclineButton
            // 
            this.myDeclineButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myDeclineButton.AutoSize = true;
            this.myDeclineButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.myDeclineButton.Location = new System.Drawing.Point(335, 256);
            this.myDeclineButton.Name = "myDeclineButton";
            this.myDeclineButton.Size = new System.Drawing.Size(90, 24);
            this.myDeclineButton.TabIndex = 1;
            // 
            // DisclaimerDialog
            // 
            this.AcceptButton = this.myAcceptButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.myDeclineButton;
            this.ClientSize = new System.Drawing.Size(440, 292);
            this.Controls.Add(this.myHeaderLabel);
            this.Controls.Add(this.myTextBox);
            this.Controls.Add(this.myAcceptButton);
            this.Controls.Add(this.myDeclineButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DisclaimerDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DisclaimerDialog";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer
    }
}
