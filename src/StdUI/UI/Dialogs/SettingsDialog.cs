/*
 * A small dialog that edits the proxy address and the direct-copy flag in the shared settings
 * object. The constructor builds the controls, joins the main form's skinning listeners and paints
 * the skin at once. It then localizes the texts when a language object exists, loads the current
 * values and dims the main window. OK writes the edited values back and queues a write-settings
 * command, while Cancel leaves the settings alone. Closing by either route undims the main window
 * and leaves the skinning list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Aldavo.StdUI.SkinLoading;

namespace Aldavo.StdUI.UI.Dialogs
{
    public class SettingsDialog : Form, ISkinImplementer
    {
        #region Instance variables

        private System.ComponentModel.IContainer components;
        private AldavoButton myOKButton;
        private AldavoButton myCancelButton;
        private System.Windows.Forms.Label myProxyAddressLabel;
        private System.Windows.Forms.TextBox myProxyAddressTextBox;
        private System.Windows.Forms.CheckBox myCopyDownloadsToPhoneCheckBox;

        #endregion

        #region Constructor

        public SettingsDialog()
        {
            InitializeComponent();

            AddMeToSkinningListener();

           // Without a language object the icon, title and button texts keep their designer
           // values.
           if (Singletons.LangObj != null)
            {
                Icon = Singletons.MainFormObj.Icon;
                Text = Singletons.MainFormObj.Text;
                myOKButton.Text = Singletons.LangObj.GetString("Global.Button.Ok");
                myOKButton.Font = new System.Drawing.Font("Nokia Sans", 8.25f, FontStyle.Regular);

                myCancelButton.Text = Singletons.LangObj.GetString("Global.Button.Cancel");
                myCancelButton.Font = new System.Drawing.Font("Nokia Sans", 8.25f, FontStyle.Regular);

                myProxyAddressLabel.Text = Singletons.LangObj.GetString("Settings.General.ProxyAddress");
                myProxyAddressLabel.Font = new System.Drawing.Font("Nokia Sans", 10F, FontStyle.Regular);
            }


            InitializeSettings();

            // The main window stays dimmed while the dialog is open, and OnClose undoes this.
            MainForm.mainForm.DimUI(true);
        }
     

        #endregion
        #region Instance methods

        public void SkinnifyMe()
        {

            // The background slide is rebuilt on every skin change as well as once at start.
            BackgroundImage = SkinGetter.GetColorSlide(@"COLOR4002", @"COLOR4003", true);
            
        }
        public void AddMeToSkinningListener()
        {
            // Without a main form, the dialog neither subscribes nor paints its skin.
            if (MainForm.mainForm != null)
            {
                MainForm.mainForm.SkinningListeners += SkinnifyMe;
                SkinnifyMe();
            }
        } 


        private void InitializeSettings()
        {
            if (Singletons.SettingsObj == null)
                return;

            // A null proxy leaves the text box empty.
            if (Singletons.SettingsObj.ProxyAddress != null)
            {
                myProxyAddressTextBox.Text = Singletons.SettingsObj.ProxyAddress;
                myProxyAddressTextBox.Font = new System.Drawing.Font("Nokia Sans", 10F, FontStyle.Regular);
            }

            myCopyDownloadsToPhoneCheckBox.Checked = Singletons.SettingsObj.DirectCopy;
        }

        private void PopulateSettings()
        {
            if (Singletons.SettingsObj == null)
                return;

            // The text is trimmed, so an empty box stores an empty string, not null.
            Singletons.SettingsObj.ProxyAddress = myProxyAddressTextBox.Text.Trim();
            Singletons.SettingsObj.DirectCopy = myCopyDownloadsToPhoneCheckBox.Checked;
        }
        #endregion
        #region Message handlers

        /// <summary>
        /// The button's DialogResult closes the form after this handler runs.
        /// </summary>
        private void myOKButton_Click(object sender, EventArgs e)
        {
            // The in-memory settings are updated first, so the queued command writes the new
            // values. Without an engine, the change stays in memory only.
            PopulateSettings();

            if (Singletons.EngineObj != null)
            {
                Singletons.EngineObj.EnqueueCommand(new global::Common.CommandItem(Aldavo.Common.Queueing.ECommandNumber.ExecWriteSettings));
            }
        }

        private void OnClose(object sender, FormClosedEventArgs e)
        {
            MainForm.mainForm.DimUI(false);
            // A closed dialog is not shown again, so it takes no more skin changes.
            MainForm.mainForm.SkinningListeners -= SkinnifyMe;
        }

        #endregion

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
            this.myOKButton = new AldavoButton();
            this.myCancelButton = new AldavoButton();
            this.myProxyAddressLabel = new System.Windows.Forms.Label();
            this.myProxyAddressTextBox = new System.Windows.Forms.TextBox();
            this.myCopyDownloadsToPhoneCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // myOKButton
            // 
            this.myOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myOKButton.AutoSize = true;
            this.myOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.myOKButton.Location = new System.Drawing.Point(83, 73);
            this.myOKButton.Name = "myOKButton";
            this.myOKButton.Size = new System.Drawing.Size(90, 24);
            this.myOKButton.TabIndex = 0;
            this.myOKButton.Click += new System.EventHandler(this.myOKButton_Click);
            // 
            // myCancelButton
            // 
            this.myCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.myCancelButton.AutoSize = true;
            this.myCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.myCancelButton.Location = new System.Drawing.Point(190, 73);
            this.myCancelButton.Name = "myCancelButton";
            this.myCancelButton.Size = new System.Drawing.Size(90, 24);
            this.myCancelButton.TabIndex = 1;
            // 
            // myProxyAddressLabel
            // 
            this.myProxyAddressLabel.AutoSize = true;
            this.myProxyAddressLabel.BackColor = System.Drawing.Color.Transparent;
            this.myProxyAddressLabel.Location = new System.Drawing.Point(14, 51);
            this.myProxyAddressLabel.Name = "myProxyAddressLabel";
            this.myProxyAddressLabel.Size = new System.Drawing.Size(73, 13);
            this.myProxyAddressLabel.TabIndex = 2;
            this.myProxyAddressLabel.Text = "Proxy address";
            // 
            // myProxyAddressTextBox
            // 
            this.myProxyAddressTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.myProxyAddressTextBox.Location = new System.Drawing.Point(113, 51);
            this.myProxyAddressTextBox.Name = "myProxyAddressTextBox";
            this.myProxyAddressTextBox.Size = new System.Drawing.Size(167, 20);
            this.myProxyAddressTextBox.TabIndex = 4;
            // 
            // myCopyDownloadsToPhoneCheckBox
            // 
            this.myCopyDownloadsToPhoneCheckBox.AutoSize = true;
            this.myCopyDownloadsToPhoneCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.myCopyDownloadsToPhoneCheckBox.Location = new System.Drawing.Point(17, 22);
            this.myCopyDownloadsToPhoneCheckBox.Name = "myCopyDownloadsToPhoneCheckBox";
            this.myCopyDownloadsToPhoneCheckBox.Size = new System.Drawing.Size(238, 17);
            this.myCopyDownloadsToPhoneCheckBox.TabIndex = 5;
            this.myCopyDownloadsToPhoneCheckBox.Text = "Copy downloads directly to the mobile device";
            this.myCopyDownloadsToPhoneCheckBox.UseVisualStyleBackColor = false;
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.myOKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CancelButton = this.myCancelButton;
            this.ClientSize = new System.Drawing.Size(292, 105);
            this.Controls.Add(this.myCopyDownloadsToPhoneCheckBox);
            this.Controls.Add(this.myProxyAddressLabel);
            this.Controls.Add(this.myProxyAddressTextBox);
            this.Controls.Add(this.myCancelButton);
            this.Controls.Add(this.myOKButton);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(300, 139);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 139);
            this.Name = "SettingsDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Nokia Download!";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnClose);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
