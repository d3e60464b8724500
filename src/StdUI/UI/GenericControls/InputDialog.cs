using System;
using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI.UI.GenericControls
{
    /// <summary>
    /// Asks the user for one line of text. OK is enabled only while the text is not blank. The
    /// same instance may be shown again (the favourite name is asked until it is new); the main
    /// window is dimmed while the dialog is visible.
    /// </summary>
    public class InputDialog : Form
    {
        #region Variables

        private System.ComponentModel.IContainer components = null;
        private Label myPromptLabel;
        private TextBox myTextBox;
        private AldavoButton myOKButton;
        private AldavoButton myCancelButton;

        private MainForm m_parent;

        #endregion // Variables

        #region Constructor

        /// <summary>
        /// Builds the dialog.
        /// </summary>
        /// <param name="owner">Main form; gives the icon and caption and is dimmed while the dialog shows.</param>
        /// <param name="prompt">Text shown above the edit box.</param>
        /// <param name="initialText">Text the edit box starts with.</param>
        public InputDialog(MainForm owner, string prompt, string initialText)
        {
            InitializeComponent();
            m_parent = owner;
            Icon = owner.Icon;
            Text = owner.Text;
            myPromptLabel.Text = prompt;
            myTextBox.Text = initialText;
            myOKButton.Text = Singletons.LangObj.GetString("Global.Button.Ok");
            myCancelButton.Text = Singletons.LangObj.GetString("Global.Button.Cancel");
            // Setting Text to the value it already has raises no TextChanged. Without this call, a
            // blank initialText would leave OK enabled.
            OnTextChanged(this, EventArgs.Empty);
            BackgroundImage = SkinGetter.GetColorSlide("COLOR4002", "COLOR4003", true);
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// The text entered, without surrounding spaces.
        /// </summary>
        public string EditText
        {
            // Trimmed, so text of only spaces counts as blank. For example, "  " gives an empty
            // string and OK stays disabled.
            get { return myTextBox.Text.Trim(); }
        }

        #endregion // Properties

        #region Event handlers

        private void OnTextChanged(object sender, EventArgs e)
        {
            myOKButton.Enabled = EditText.Length > 0;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // Dims while the dialog is shown and restores on hide, so each showing of the same
            // instance dims and undims the main window once.
            m_parent.DimUI(Visible);
            if (Visible)
            {
                // Selecting everything lets the user type over the previous entry when the
                // instance is shown again.
                myTextBox.SelectAll();
                myTextBox.Focus();
            }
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
            this.myPromptLabel = new System.Windows.Forms.Label();
            this.myTextBox = new System.Windows.Forms.TextBox();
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
            this.myPromptLabel.Text = "Prompt";
            // 
            // myTextBox
            // 
            this.myTextBox.Location = new System.Drawing.Point(15, 48);
            this.myTextBox.Name = "myTextBox";
            this.myTextBox.Size = new System.Drawing.Size(297, 20);
            this.myTextBox.TabIndex = 0;
            this.myTextBox.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // myOKButton
            // 
            this.myOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myOKButton.AutoSize = true;
            this.myOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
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
            // InputDialog
            // 
            this.AcceptButton = this.myOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.myCancelButton;
            this.ClientSize = new System.Drawing.Size(324, 116);
            this.Controls.Add(this.myPromptLabel);
            this.Controls.Add(this.myTextBox);
            this.Controls.Add(this.myOKButton);
            this.Controls.Add(this.myCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "InputDialog";
            this.TopMost = true;
            this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer
    }
}
